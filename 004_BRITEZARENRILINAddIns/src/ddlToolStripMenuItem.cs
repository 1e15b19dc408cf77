/*
 * Menu counterpart of ddlToolStripItem: a click opens DataLoad.Form1 modally with the logo icon
 * and disposes it afterwards.
 */
using System;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.MVC.ToolBroker;
using BRITEZA.RENRILIN.IoC;

using ToolCenter.StgyManageCenter;


using BRITEZA.IndexCenterCore.Common;
using BRITEZA.RENRILIN.Client.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 数据加载MenuStrip
    /// </summary>
    [BRITEZA.RENRILIN.AddIn.AddInToolStripItem("ddlToolStripMenuItem")]
    public class ddlToolStripMenuItem : ToolStripMenuItem
    {
        /// <summary>
        /// Unlike the other menu entries, there is no event-topic subscription here.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            DataLoad.Form1 form = new DataLoad.Form1();
            form.Icon = BRITEZA.RENRILIN.Entity.VersionUtility.GetObject<System.Drawing.Icon>("logo");
            form.ShowDialog();
            form.Dispose();
        }

    }
}
