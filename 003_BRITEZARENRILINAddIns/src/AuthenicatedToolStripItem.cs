/*
 * A menu item that toggles the quote connection with one click: if stockQuote reports
 * authenticated, a click disconnects it; otherwise the click asks business to log in. Its caption
 * is recomputed from the same flag on every paint, so it needs no event subscription. It shows the
 * first literal while authenticated and the second otherwise. Both collaborators arrive through
 * setter-only properties and must be assigned before the item is first painted or clicked, since
 * Draw and OnClick dereference them.
 */
using System;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Entity.Interface;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.Client.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    [AddInToolStripItem("AuthenicatedToolStripItem")]
    public class AuthenicatedToolStripItem : ToolStripMenuItem
    {
        private IStockQuote stockQuote;
        private IBusiness business;
        private System.ComponentModel.IContainer components = null;

        public AuthenicatedToolStripItem()
            : base()
        {
            InitializeComponent();
        }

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

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The caption follows the connection state only as of the latest paint, so a change
            // shows up when the item is next repainted.
            this.Draw();
        }
        private void Draw()
        {
            this.Text = (stockQuote.IsAuthenicated) ? "登出" : "登录";
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // The branch reads the live flag at click time rather than trusting the caption.
            if (stockQuote.IsAuthenicated)
            {
                stockQuote.Disconnect();
            }
            else
            {
                this.business.Login();
            }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthenicatedToolStripItem));
        }

    }
}
