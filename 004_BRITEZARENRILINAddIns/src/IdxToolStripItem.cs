/*
 * Toolbar button registered as the add-in item "IdxToolStripItem". When clicked, it initialises
 * Logic and opens the index tool center as a modal dialog with the application logo as its icon.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Client.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 指数工具箱ToolStrip
    /// </summary>
    [BRITEZA.RENRILIN.AddIn.AddInToolStripItem("IdxToolStripItem")]
    public partial class IdxToolStripItem : ToolStripButton
    {
        public IdxToolStripItem()
        {
            InitializeComponent();
            this.BackColor = System.Drawing.Color.Transparent;
        }

        /// <summary>
        /// Hides the inherited Text so the add-in parameter attribute can sit on it; reads and
        /// writes still pass straight through to the base property.
        /// </summary>
        [BRITEZA.RENRILIN.AddIn.AddInParameter()]
        [Browsable(false)]
        public new string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            Logic.Init();
            ToolCenter.IdxManageCenter.IdxToolCenterForm form = new ToolCenter.IdxManageCenter.IdxToolCenterForm();
            form.Icon = BRITEZA.RENRILIN.Entity.VersionUtility.GetObject<System.Drawing.Icon>("logo");
            // ShowDialog blocks until the form closes, and a modally shown form is not disposed on
            // close, so it is released on the next line.
            form.ShowDialog();
            form.Dispose();
        }
    }
}
