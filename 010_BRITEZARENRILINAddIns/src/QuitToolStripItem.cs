/*
 * A toolbar button that exits the application when clicked; its icon and tooltip come from the
 * class's embedded resources in InitializeComponent, which the constructor runs.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.AddIn;
namespace BRITEZA.RENRILIN.AddIns
{
    [AddInToolStripItem("Exit")]
    public class QuitToolStripItem : ToolStripButton
    {
        private IContainer components = null;
        public QuitToolStripItem()
        {
            InitializeComponent();
        }
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Application.Exit tells every message loop to end and closes all open forms.
            Application.Exit();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(QuitToolStripItem));
            this.Image = ((System.Drawing.Image)(resources.GetObject("$this.Image")));
            this.ToolTipText = "退出";
        }
    }
}
