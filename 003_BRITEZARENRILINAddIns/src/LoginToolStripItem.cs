/*
 * A menu item that asks business to log in on each click and is disabled while stockQuote reports
 * authenticated. Draw recomputes Enabled on the Authenicated and Disconnected topics and whenever
 * the item's owner changes, so stockQuote must be injected before the item is placed on a strip.
 */
using System;
using System.Windows.Forms;

using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Entity.Interface;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.MVC.EventBroker;
using BRITEZA.RENRILIN.Client.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    [AddInToolStripItem("Login")]
    public class LoginToolStripItem : ToolStripMenuItem
    {
        private IStockQuote stockQuote;
        private IBusiness business;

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

        protected override void OnOwnerChanged(EventArgs e)
        {
            base.OnOwnerChanged(e);
            Draw();
        }
        /// <summary>
        /// Equivalent to Enabled = !IsAuthenicated; for example, after an Authenicated event the
        /// item becomes disabled.
        /// </summary>
        private void Draw()
        {
            if ((stockQuote.IsAuthenicated))
            {
                this.Enabled = false;
            }
            else
            {
                this.Enabled = true;
            }

        }

        protected override void OnClick(EventArgs e)
        {
            // The click does not recheck the flag itself and relies on Enabled having been kept
            // current by Draw.
            base.OnClick(e);
            this.business.Login();
        }
    }
}
