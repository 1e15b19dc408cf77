/*
 * A drop-down button that shows the connection state as an image and tooltip. It also carries a
 * menu for login, logout, communication settings and choosing a quote server. Draw reads
 * stockQuote.IsAuthenicated to set which of login and logout is visible, the image and the
 * tooltip. It runs when the item gets an owner and on the Authenicated and Disconnected topics.
 * The Disconnected2 topic instead starts a new login through business. The server submenu is
 * filled on its first paint, and its check mark is kept in step with
 * XTrendConfig.StockQuoteServerName, which a check writes back in the same "Name(Host:Port)" form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Entity.Interface;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.MVC.EventBroker;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.AddIns.Properties;

namespace BRITEZA.RENRILIN.AddIns
{
    [AddInToolStripItem("连接状态")]
    public class ConnectionStatusToolStripItem : ToolStripDropDownButton
    {
        private IStockQuote stockQuote;
        private ContextMenuStrip mnuConnection;
        private System.ComponentModel.IContainer components = null;
        private ToolStripMenuItem miLogin;
        private ToolStripMenuItem miLogout;
        private ToolStripMenuItem miCommunicationSetting;
        private ToolStripSeparator toolStripSeparator;
        private ToolStripMenuItem miStockQuoteServerList;
        private IBusiness business;

        public ConnectionStatusToolStripItem()
            : base()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The context menu is created with the components container, so disposing the container
        /// disposes the menu. The button shows only its image and no drop-down arrow.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mnuConnection = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miLogin = new System.Windows.Forms.ToolStripMenuItem();
            this.miLogout = new System.Windows.Forms.ToolStripMenuItem();
            this.miCommunicationSetting = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.miStockQuoteServerList = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuConnection.SuspendLayout();
            // 
            // mnuConnection
            // 
            this.mnuConnection.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miLogin,
            this.miLogout,
            this.miCommunicationSetting,
            this.toolStripSeparator,
            this.miStockQuoteServerList});
            this.mnuConnection.Name = "mnuConnection";
            this.mnuConnection.Size = new System.Drawing.Size(119, 98);
            // 
            // miLogin
            // 
            this.miLogin.Name = "miLogin";
            this.miLogin.Size = new System.Drawing.Size(118, 22);
            this.miLogin.Text = "登录";
            this.miLogin.Click += new System.EventHandler(this.miLogin_Click);
            // 
            // miLogout
            // 
            this.miLogout.Name = "miLogout";
            this.miLogout.Size = new System.Drawing.Size(118, 22);
            this.miLogout.Text = "登出";
            this.miLogout.Click += new System.EventHandler(this.miLogout_Click);
            // 
            // miCommunicationSetting
            // 
            this.miCommunicationSetting.Name = "miCommunicationSetting";
            this.miCommunicationSetting.Size = new System.Drawing.Size(118, 22);
            this.miCommunicationSetting.Text = "通讯设置";
            this.miCommunicationSetting.Click += new System.EventHandler(this.miCommunicationSetting_Click);
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            this.toolStripSeparator.Size = new System.Drawing.Size(115, 6);
            // 
            // miStockQuoteServerList
            // 
            this.miStockQuoteServerList.Name = "miStockQuoteServerList";
            this.miStockQuoteServerList.Size = new System.Drawing.Size(118, 22);
            this.miStockQuoteServerList.Text = "服务器";
            this.miStockQuoteServerList.Paint += new System.Windows.Forms.PaintEventHandler(this.miStockQuoteServerList_Paint);
            // 
            // ConnectionStatusToolStripItem
            // 
            this.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.DropDown = this.mnuConnection;
            this.ShowDropDownArrow = false;
            this.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.mnuConnection.ResumeLayout(false);

        }
        /// <summary>
        /// Must be set before the item gets an owner, because OnOwnerChanged calls Draw, which
        /// reads stockQuote.
        /// </summary>
        [Dependency]
        public IStockQuote StockQuote
        {
            set
            {
                this.stockQuote = value;
            }
        }

        [Dependency]
        public IBusiness Business
        {
            set
            {
                this.business = value;
            }
        }

        [EventSubscription("topic://BRITEZA.RENRILIN.Interface/StockQuote/Authenicated")]
        public void OnAuthenicated(object sender, EventArgs e)
        {
            Draw();
        }

        [EventSubscription("topic://BRITEZA.RENRILIN.Interface/StockQuote/Disconnected")]
        public void OnDisconnected(object sender, EventArgs e)
        {
            Draw();
        }

        /// <summary>
        /// Unlike the other two topics, this one does not redraw; it only calls business.Login.
        /// </summary>
        [EventSubscription("topic://BRITEZA.RENRILIN.Interface/StockQuote/Disconnected2")]
        public void OnDisconnected2(object sender, EventArgs e)
        {
            business.Login();
        }

        protected override void OnOwnerChanged(EventArgs e)
        {
            base.OnOwnerChanged(e);
            Draw();
        }

        private void Draw()
        {
            // Exactly one of the login and logout entries is visible at any time.
            miLogin.Visible = !stockQuote.IsAuthenicated;
            miLogout.Visible = stockQuote.IsAuthenicated;
            this.Image = stockQuote.IsAuthenicated ? Resources.online : Resources.offline;
            this.ToolTipText = stockQuote.IsAuthenicated ? "已连接" : "已断开";
        }
        private void miLogin_Click(object sender, EventArgs e)
        {
            // Guards against a second login while already authenticated; the logout handler has no
            // matching guard.
            if (!stockQuote.IsAuthenicated)
            {
                business.Login();
            }
        }

        private void miLogout_Click(object sender, EventArgs e)
        {
            stockQuote.Disconnect();
        }

        private void miCommunicationSetting_Click(object sender, EventArgs e)
        {
            business.CommunicationSetting();
        }

        private void miStockQuoteServerList_Paint(object sender, PaintEventArgs e)
        {
            // The submenu is built only while it is empty, so the server list is read once. For
            // Name "A", Host "h", Port 7, the entry is named "A(h:7)".
            if (0 == miStockQuoteServerList.DropDownItems.Count)
            {
                foreach (StockQuoteServerItem item in BRITEZA.RENRILIN.Client.Common.StockQuote.Server.Item)
                {
                    ToolStripMenuItem mi = new ToolStripMenuItem(item.Name);
                    mi.Name = string.Format("{0}({1}:{2})", item.Name, item.Host, item.Port);
                    mi.Tag = item;
                    mi.CheckOnClick = true;
                    mi.CheckedChanged += new EventHandler(mi_CheckedChanged);
                    miStockQuoteServerList.DropDownItems.Add(mi);
                }
            }

            // Every entry is unchecked and then only the one whose name equals the configured name
            // is rechecked; with no match, none stays checked. Unchecking does nothing in
            // mi_CheckedChanged, and rechecking writes back the same name.
            ToolStripMenuItem miChecked = null;
            foreach (ToolStripMenuItem item in miStockQuoteServerList.DropDownItems)
            {
                item.Checked = false;
                if (item.Name == XTrendConfig.StockQuoteServerName)
                {
                    miChecked = item;
                }
            }

            if (miChecked != null)
            {
                miChecked.Checked = true;
            }
        }
        private void mi_CheckedChanged(object sender, EventArgs e)
        {
            // Tag holds the StockQuoteServerItem set when the submenu was built. Only a change to
            // checked updates the config. Other entries are not unchecked here; the next paint of
            // the submenu leaves a single check.
            ToolStripMenuItem mi = sender as ToolStripMenuItem;
            if (mi.Checked)
            {
                StockQuoteServerItem item = mi.Tag as StockQuoteServerItem;
                XTrendConfig.StockQuoteServerName = string.Format("{0}({1}:{2})", item.Name, item.Host, item.Port);
            }
        }
    }
}
