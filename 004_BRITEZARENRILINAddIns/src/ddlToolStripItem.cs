/*
 * Toolbar button that opens the data-loading form DataLoad.Form1 as a modal dialog with the
 * application logo icon, then disposes it once closed.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Client.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 数据加载ToolStrip
    /// </summary>
    [BRITEZA.RENRILIN.AddIn.AddInToolStripItem("ddlToolStripItem")]
    public partial class ddlToolStripItem : ToolStripButton
    {
        public ddlToolStripItem()
        {
            // The designer part only creates an empty components container, so unlike the other
            // buttons this one gets no resource image.
            InitializeComponent();
            this.BackColor = System.Drawing.Color.Transparent;
        }


        [BRITEZA.RENRILIN.AddIn.AddInParameter()]
        [Browsable(false)]
        public new string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        protected override void OnClick(EventArgs e)
        {
            // Unlike the index and strategy entries, no Logic.Init call comes before the form
            // opens.
            base.OnClick(e);
            DataLoad.Form1 form = new DataLoad.Form1();
            form.Icon = BRITEZA.RENRILIN.Entity.VersionUtility.GetObject<System.Drawing.Icon>("logo");
            form.ShowDialog();
            form.Dispose();
        }
    }
}
