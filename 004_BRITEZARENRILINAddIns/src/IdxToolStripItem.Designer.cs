namespace BRITEZA.RENRILIN.AddIns
{
    partial class IdxToolStripItem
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IdxToolStripItem));
            this.Image = ((System.Drawing.Image)(resources.GetObject("$this.Image")));
        }
    }
}
