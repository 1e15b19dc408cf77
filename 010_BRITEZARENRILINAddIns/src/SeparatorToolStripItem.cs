/*
 * A plain separator offered to the add-in toolbars under its own key.
 */
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIn;

namespace BRITEZA.RENRILIN.AddIns
{
    [AddInToolStripItem("SeparatorToolStripItem")]
    public class SeparatorToolStripItem : ToolStripSeparator
    {
    }
}
