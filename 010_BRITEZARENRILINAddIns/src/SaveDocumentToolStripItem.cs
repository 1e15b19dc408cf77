/*
 * A toolbar button that asks the injected add-in container to save the document when clicked; the
 * container must be set before a click.
 */
using System;
using System.Windows.Forms;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.AddIn;
using System.ComponentModel;
using BRITEZA.RENRILIN.Controls;
namespace BRITEZA.RENRILIN.AddIns
{
	[AddInToolStripItem("SaveDocument")]
	public class SaveDocumentToolStripItem : ToolStripButton
    {
        private IContainer components = null;
	    private IAddInContainer addInContainer;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Icon and tooltip come from the resources embedded for this class, loaded once when the
        /// constructor runs.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SaveDocumentToolStripItem));
            this.Image = ((System.Drawing.Image)(resources.GetObject("$this.Image")));
            this.ToolTipText = "保存布局";
        }
		public SaveDocumentToolStripItem()
		{
            InitializeComponent();
		}
        [Dependency]
        public IAddInContainer AddInContainer
        {
            set { this.addInContainer = value; }
        }
	    protected override void OnClick(EventArgs e)
	    {
	        base.OnClick(e);
	        addInContainer.SaveDocument();
	    }
	}
}
