/*
 * The counterpart of the login item: it is enabled only while stockQuote reports authenticated,
 * and a click disconnects. Draw refreshes Enabled on the Authenicated and Disconnected topics and
 * when the owner changes, so stockQuote must be injected first.
 */
using System;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Entity.Interface;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.MVC.EventBroker;

namespace BRITEZA.RENRILIN.AddIns
{
    [AddInToolStripItem("Logout")]
    public class LogoutToolStripItem:ToolStripMenuItem
    {
        private IStockQuote stockQuote;

        [Dependency]
        public IStockQuote StockQuote
        {
            set
            {
                this.stockQuote = value;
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

        protected override void OnOwnerChanged(EventArgs e)
        {
            base.OnOwnerChanged(e);
            Draw();
        }
        /// <summary>
        /// Equivalent to Enabled = IsAuthenicated; after a Disconnected event the item becomes
        /// disabled.
        /// </summary>
        private void Draw()
        {
            if ((stockQuote.IsAuthenicated))
            {
                this.Enabled = true;
            }
            else
            {
                this.Enabled = false;
            }

        }

        protected override void OnClick(EventArgs e)
        {
            // Disconnect is called without checking the flag, relying on the item being disabled
            // while not authenticated.
            base.OnClick(e);
            this.stockQuote.Disconnect();
        }
    }
}
