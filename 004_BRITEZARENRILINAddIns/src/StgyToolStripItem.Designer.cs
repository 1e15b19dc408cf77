namespace BRITEZA.RENRILIN.AddIns
{
    partial class StgyToolStripItem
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StgyToolStripItem));
            this.Image = ((System.Drawing.Image)(resources.GetObject("$this.Image")));
        }
    }
}
