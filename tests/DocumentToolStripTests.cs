/*
 * Checks the toolbar items that act on documents, each made by class name and parameter string
 * through CreateToolStripItem. It covers opening functions, saving the open documents to
 * DocumentsFile and closing one, quitting from the button and the menu, and the spring item that
 * takes the free width.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIns;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.MVC.AddIn;
using Xunit;

namespace Tests
{
    public class DocumentToolStripTests
    {
        /// <summary>
        /// Gives the key of the last document after the click, or null when none is open; a click
        /// that opens nothing still returns the earlier last key.
        /// </summary>
        static string Click(AddInHost host, string className, string parameters)
        {
            host.CreateToolStripItem(className, parameters).PerformClick();
            return host.Documents.Count == 0 ? null : host.Documents.Last().Key;
        }

        [Fact]
        public void FnOpensTheFunctionOfOneThreeOrFiveParts()
        {
            using (TestHost t = new TestHost())
            {
                // The expected keys show the parameter forms: the id alone, the id with one name
                // and value, and the id with two pairs joined by a semicolon. Two parts or an
                // empty id open nothing, which leaves three documents.
                Assert.Equal("财务信息", Click(t.Host, "FnToolStripItem", "FunctionId=财务信息"));
                Assert.Equal("财务信息 StockCode=SZ:000001", Click(t.Host, "FnToolStripItem", "FunctionId=财务信息,StockCode,SZ:000001"));
                Assert.Equal(new StockCode(ExchangeType.SZ, "000001"), ((FinancialInfoView)t.Host.Documents.Last().Value).StockCode);
                Assert.Equal("x a=1;b=2", Click(t.Host, "FnToolStripItem", "FunctionId=x,a,1,b,2"));
                Click(t.Host, "FnToolStripItem", "FunctionId=x,a");
                Click(t.Host, "FnToolStripItem", "FunctionId=");
                Assert.Equal(3, t.Host.Documents.Count);
            }
        }

        [Fact]
        public void SaveWritesTheOpenDocumentsAndCloseClosesOne()
        {
            // DocumentsFile is static and points to a fresh temporary file, so the lines read back
            // come only from these saves.
            AddInHost.DocumentsFile = Path.GetTempFileName();
            using (TestHost t = new TestHost())
            {
                FinancialInfoView view = t.Open<FinancialInfoView>("财务信息 StockCode=SH:600000");
                t.Open<Label>("板块 Stocks=SHSE,600000");
                // PageDown on the financial view is expected to move to the next stock, so the
                // saved key shows 600036 instead of 600000.
                FinancialInfoTests.Key(view, Keys.PageDown);
                t.Host.CreateToolStripItem("SaveDocumentToolStripItem", "").PerformClick();
                Assert.Equal(new[] { "财务信息 StockCode=SH:600036", "板块 Stocks=SHSE,600000" }, File.ReadAllLines(AddInHost.DocumentsFile));

                // Close is expected to close the last opened document, the Label, which leaves
                // only the financial view to save.
                t.Host.CreateToolStripItem("CloseDocumentToolStripMenuItem", "").PerformClick();
                Assert.Equal(new[] { view }, t.Host.Documents.Select(d => d.Value));
                t.Host.CreateToolStripItem("SaveDocumentToolStripMenuItem", "").PerformClick();
                Assert.Equal(new[] { "财务信息 StockCode=SH:600036" }, File.ReadAllLines(AddInHost.DocumentsFile));
            }
        }

        [Fact]
        public void ExitClosesTheWindowFromTheButtonAndTheMenu()
        {
            foreach (string item in new[] { "QuitToolStripItem", "QuitToolStripMenuItem" })
            {
                using (TestHost t = new TestHost())
                {
                    t.Host.CreateToolStripItem(item, "").PerformClick();
                    Application.DoEvents();
                    Assert.False(t.Window.Visible);
                }
            }
        }

        [Fact]
        public void SpringFillsTheFreeWidthOfTheToolStrip()
        {
            using (TestHost t = new TestHost())
            {
                SpringToolStripItem spring = t.Item<SpringToolStripItem>();
                ToolStrip tools = spring.Owner;
                int others = tools.Items.Cast<ToolStripItem>().Where(i => i != spring).Sum(i => i.Width);
                // The spring is expected to take the strip's width, less 13 and less the widths of
                // all other items.
                Assert.Equal(tools.Width - 13 - others, spring.Width);
                Assert.True(spring.Width > 0);
            }
        }
    }
}
