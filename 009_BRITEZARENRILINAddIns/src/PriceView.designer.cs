using DevExpress.LookAndFeel;
using System.Windows.Forms;
using BRITEZA.RENRILIN.Controls;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.AddIns
{
    partial class PriceView
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.defaultLookAndFeel1 = new DefaultLookAndFeel(this.components);
            this.vScrollBarPrice = new DevExpress.XtraEditors.VScrollBar();
            this.tradeSummaryView = new TradeSummaryView();
            this.SuspendLayout();
            //样式
            this.defaultLookAndFeel1.LookAndFeel.SkinName = "Black";
            //垂直滚动条
            this.vScrollBarPrice.Dock = DockStyle.None;
            this.vScrollBarPrice.Location = new System.Drawing.Point(283, 0);
            this.vScrollBarPrice.Name = "vScrollBarPrice";
            this.vScrollBarPrice.Size = new System.Drawing.Size(17, 300);
            this.vScrollBarPrice.TabIndex = 3;
            this.vScrollBarPrice.LargeChange = 1;
            this.vScrollBarPrice.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBarPrice_Scroll);
            //鼠标滚动事件
            this.MouseWheel += new MouseEventHandler(panel1_MouseWheel);
            this.MouseClick += new MouseEventHandler(panel1_MouseClick);

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackgroundImageLayout = ImageLayout.None;
            this.Controls.Add(this.vScrollBarPrice);
            this.Name = "PriceView";
            this.Size = new System.Drawing.Size(300, 500);
            this.ResumeLayout(false);
        }
        #endregion
        private DefaultLookAndFeel defaultLookAndFeel1;
        private DevExpress.XtraEditors.VScrollBar vScrollBarPrice;
        private TradeSummaryView tradeSummaryView;
    }
}
