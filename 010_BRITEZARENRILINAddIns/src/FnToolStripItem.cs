/*
 * A toolbar button set up through add-in parameters: FunctionId says what to open, ImageId picks
 * an icon and Text sets the label. The container arrives through the setter-only AddInContainer
 * property and must be set before a click. On click the comma-separated FunctionId is reshaped
 * into one request string and handed to the container's LoadDocument.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Entity;
using System.Drawing;
namespace BRITEZA.RENRILIN.AddIns
{
    [AddInToolStripItem("FnToolStripItem")]
    public class FnToolStripItem : ToolStripButton
    {
        private IContainer components = null;
        private string functionId = string.Empty;
        private string imageId = string.Empty;
        private IAddInContainer addInContainer;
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FnToolStripItem));
        }

        public FnToolStripItem()
        {
            InitializeComponent();
        }
        [Dependency]
        public IAddInContainer AddInContainer
        {
            set { this.addInContainer = value; }
        }
        [AddInParameter]
        [Browsable(false)]
        public string FunctionId
        {
            get { return functionId; }
            set { functionId = value; }
        }
        [AddInParameter]
        [Browsable(false)]
        public string ImageId
        {
            get { return imageId; }
            set
            {
                imageId = value;
                // The id is stored first, and Image is replaced only when the lookup yields an
                // Icon; otherwise the current image stays.
                Icon img = VersionUtility.GetObject<Icon>(value);
                if (img != null)
                {
                    this.Image = img.ToBitmap();
                }
            }
        }
        [AddInParameter]
        [Browsable(false)]
        public new string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // An empty or unset FunctionId makes a click do nothing beyond the base handling.
            if (!string.IsNullOrEmpty(functionId))
            {
                // Splitting on commas gives the pieces, so "Orders,Id,5" becomes "Orders Id=5" and
                // five pieces "A,b,c,d,e" become "A b=c;d=e". Any other count, such as 2 or 4,
                // loads nothing.
                string[] args = functionId.Split(',');
                switch (args.Length)
                {
                    case 1:
                        addInContainer.LoadDocument(args[0]);
                        break;
                    case 3:
                        addInContainer.LoadDocument(string.Format("{0} {1}={2}", args[0], args[1], args[2]));
                        break;
                    case 5:
                        addInContainer.LoadDocument(string.Format("{0} {1}={2};{3}={4}", args[0], args[1], args[2], args[3], args[4]));
                        break;
                }
            }
        }
    }
}
