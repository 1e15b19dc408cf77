/*
 * A menu item that ends the application through Application.Exit when clicked, needing no
 * container or settings.
 */
using System;
using System.Windows.Forms;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Client.Common;
namespace BRITEZA.RENRILIN.AddIns
{
    [AddInToolStripItem("Exit")]
    public class QuitToolStripMenuItem : ToolStripMenuItem
    {
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            Application.Exit();
        }
    }
}
