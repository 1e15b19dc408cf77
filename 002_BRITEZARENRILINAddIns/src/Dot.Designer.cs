namespace BRITEZA.RENRILIN.AddIns
{
    partial class Dot
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Dot
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Red;
            this.Name = "Dot";
            this.Size = new System.Drawing.Size(269, 292);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Dot_Paint);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
