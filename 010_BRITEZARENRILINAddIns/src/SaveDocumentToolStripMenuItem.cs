/*
 * A menu item counterpart of the save button: a click calls SaveDocument on the injected add-in
 * container, which must already be set.
 */
using System;
using System.Windows.Forms;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.AddIn;
namespace BRITEZA.RENRILIN.AddIns
{
    [AddInToolStripItem("SaveDocument")]
	public class SaveDocumentToolStripMenuItem : ToolStripMenuItem
	{
        private IAddInContainer addInContainer;
        [Dependency]
        public IAddInContainer AddInContainer
        {
            set { this.addInContainer = value; }
        }
		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			addInContainer.SaveDocument();
		}
	}
}
