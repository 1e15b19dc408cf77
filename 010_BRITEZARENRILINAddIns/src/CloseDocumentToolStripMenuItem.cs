/*
 * A menu item that, when clicked, asks the injected add-in container to close the document; the
 * container must be set before any click.
 */
using System;
using System.Windows.Forms;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.AddIn;
namespace BRITEZA.RENRILIN.AddIns
{
    [AddInToolStripItem("CloseDocument")]
	public class CloseDocumentToolStripMenuItem : ToolStripMenuItem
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
			addInContainer.CloseDocument();
		}
	}
}
