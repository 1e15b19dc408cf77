/*
 * Menu entry that opens the same modal index tool center as IdxToolStripItem, either when clicked
 * or when an event is published on the IdxToolStripItem topic.
 */
using System;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.MVC.EventBroker;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 指数工具箱MenuStrip
    /// </summary>
    [BRITEZA.RENRILIN.AddIn.AddInToolStripItem("IdxToolStripMenuItem")]
    public class IdxToolStripMenuItem : ToolStripMenuItem
    {
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            Logic.Init();
            ToolCenter.IdxManageCenter.IdxToolCenterForm form = new ToolCenter.IdxManageCenter.IdxToolCenterForm();
            form.Icon = BRITEZA.RENRILIN.Entity.VersionUtility.GetObject<System.Drawing.Icon>("logo");
            form.ShowDialog();
            form.Dispose();
        }
        /// <summary>
        /// Forwards to the protected OnClick, so a topic event also raises this item's Click
        /// handlers before the dialog opens.
        /// </summary>
        [EventSubscription("topic://IdxToolStripItem")]
        public void OnClick(object sender, EventArgs e)
        {
            this.OnClick(e);
        }
    }
}
