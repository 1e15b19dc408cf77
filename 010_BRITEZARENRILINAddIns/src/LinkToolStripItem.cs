/*
 * Three link items, each tagged with the same Link add-in key, open a link when clicked.
 * LinkToolStripItem starts the Link string as given. JLinkToolStripItem treats Link as a format
 * string and fills in the current user's ID from the injected remoting service.
 * JLinkToolStripMenuItem picks its path by the current user name. The buttons also take Text,
 * Width, TextColor and ImageName parameters for their look, and an empty Link makes every click do
 * nothing beyond the base handling.
 */
using System;
using System.Windows.Forms;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.AddIn;
using System.ComponentModel;
using System.Diagnostics;
using BRITEZA.RENRILIN.Remoting;
using System.Drawing;
using BRITEZA.RENRILIN.Entity;
using System.Runtime.Remoting;
namespace BRITEZA.RENRILIN.AddIns
{
    [AddInToolStripItem("Link")]
    public class LinkToolStripItem : ToolStripButton
    {
        private IContainer components = null;
        private string link = string.Empty;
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
        }
        public LinkToolStripItem()
        {
            InitializeComponent();
            // A transparent back colour lets the stretched background image or the strip behind
            // show through.
            BackColor = Color.Transparent;
        }
        [Dependency]
        public IAddInContainer AddInContainer
        {
            set { this.addInContainer = value; }
        }
        [AddInParameter]
        [Browsable(false)]
        public new string Text
        {
            get { return base.Text; }
            set {base.Text = value; }
        }
        [AddInParameter]
        [Browsable(false)]
        public int Width
        {
            // AutoSize is turned off first so layout does not resize the button back to fit its
            // text.
            set { AutoSize = false; base.Width = value; }
        }
        [AddInParameter]
        [Browsable(false)]
        public string TextColor
        {
            // Expects a colour name such as "Red", resolved by Color.FromName.
            set {base.ForeColor = Color.FromName(value); }
        }
        
        [AddInParameter]
        [Browsable(false)]
        public string Link
        {
            get { return link; }
            set { link = value; }
        }
        [AddInParameter]
        [Browsable(false)]
        public string ImageName
        {
            set
            {
                // The image is looked up by name and stretched to fill the whole button.
                BackgroundImage = VersionUtility.GetObject<Image>(value);
                BackgroundImageLayout = ImageLayout.Stretch;
            }
        }
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (!string.IsNullOrEmpty(link))
            {
                // Process.Start hands the string to the system shell, so a URL opens in the
                // default browser.
                Process.Start(link);
            }
        }
    }
    [AddInToolStripItem("Link")]
    public class JLinkToolStripItem : ToolStripButton
    {
        private string link = string.Empty;
        private IAddInContainer addInContainer;
        /// <summary>
        /// Supplies the current identity whose user ID is put into the link on click; it must be
        /// set before a click.
        /// </summary>
        private IRemoting remoting;
        public JLinkToolStripItem()
        {
            BackColor = Color.Transparent;
        }
        [Dependency]
        public IAddInContainer AddInContainer
        {
            set { this.addInContainer = value; }
        }
        [Dependency]
        public IRemoting Remoting
        {
            set { this.remoting = value; }
        }
        [AddInParameter]
        [Browsable(false)]
        public new string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }
        [AddInParameter]
        [Browsable(false)]
        public int Width
        {
            // Same sizing rule as LinkToolStripItem: a given width switches off automatic sizing.
            set { AutoSize = false; base.Width = value; }
        }
        [AddInParameter]
        [Browsable(false)]
        public string TextColor
        {
            set { base.ForeColor = Color.FromName(value); }
        }

        [AddInParameter]
        [Browsable(false)]
        public string Link
        {
            get { return link; }
            set { link = value; }
        }
        [AddInParameter]
        [Browsable(false)]
        public string ImageName
        {
            set
            {
                BackgroundImage = VersionUtility.GetObject<Image>(value);
                BackgroundImageLayout = ImageLayout.Stretch;
            }
        }
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (!string.IsNullOrEmpty(link))
            {
                // Link needs a {0} placeholder for the ID to appear; since "=" is put before the
                // ID, Link "page?uid{0}" with user ID 42 gives "page?uid=42".
                string url = string.Format(link, "=" + remoting.Identity.UserID);
                Process.Start(url);
            }
        }
    }
    [AddInToolStripItem("Link")]
    public class JLinkToolStripMenuItem : ToolStripMenuItem
    {
        private string link = string.Empty;
        private IAddInContainer addInContainer;
        private IRemoting remoting;
        [Dependency]
        public IAddInContainer AddInContainer
        {
            set { this.addInContainer = value; }
        }
        [Dependency]
        public IRemoting Remoting
        {
            set { this.remoting = value; }
        }
        [AddInParameter]
        [Browsable(false)]
        public string Link
        {
            get { return link; }
            set { link = value; }
        }
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (!string.IsNullOrEmpty(link))
            {
                // A user whose name matches this fixed account name gets the link opened as given.
                if (remoting.Identity.UserName == "试用账号")
                {
                    Process.Start(link);
                }
                else
                {
                    string sso = VersionUtility.GetObject<string>("SSO");
                    string url = string.Format(sso, link, remoting.Identity.UserID);
                    url = link;
                    Process.Start(url);
                }
            }
        }
    }
}
