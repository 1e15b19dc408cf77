/*
 * Tests that a toolbar button, a menu item and a broker topic each open their form. Modal hooks
 * Application.Idle, which fires while a modal form's loop is idle. It hands the first form of the
 * requested type to an action, closes it, and so lets the blocking open call return. Send ticks
 * stock entries in the strategy form and presses its button. The documents that opens are checked
 * by their keys.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIns;
using DataLoad;
using ToolCenter.IdxManageCenter;
using ToolCenter.StgyManageCenter;
using Xunit;

namespace Tests
{
    public class LaunchersTests
    {
        /// <summary>Runs open, and once a modal form of type T is up hands it to act and closes it; returns that form.</summary>
        static T Modal<T>(System.Action open, Action<T> act = null) where T : Form
        {
            // shown makes only the first form found get handled. Idle events after that do
            // nothing.
            T shown = null;
            EventHandler idle = (s, e) =>
            {
                T f = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (f == null || shown != null)
                    return;
                shown = f;
                if (act != null)
                    act(f);
                f.Close();
            };
            Application.Idle += idle;
            // The handler is removed even if open throws. shown stays null if no form of type T
            // appeared, which the NotNull checks catch.
            try { open(); }
            finally { Application.Idle -= idle; }
            return shown;
        }

        [Fact]
        public void TheIndexToolboxOpensFromButtonMenuAndTopicWithTheLogo()
        {
            using (TestHost t = new TestHost())
            {
                Assert.NotNull(Modal<IdxToolCenterForm>(() => t.Item<IdxToolStripItem>().PerformClick()).Icon);
                Assert.NotNull(Modal<IdxToolCenterForm>(() => t.Item<IdxToolStripMenuItem>().PerformClick()));
                Assert.NotNull(Modal<IdxToolCenterForm>(() => t.Host.Broker.Publish("topic://IdxToolStripItem", t, EventArgs.Empty)));
            }
        }

        [Fact]
        public void TheDataLoadFormOpensFromButtonAndMenuWithTheLogo()
        {
            using (TestHost t = new TestHost())
            {
                Assert.NotNull(Modal<Form1>(() => t.Item<ddlToolStripItem>().PerformClick()).Icon);
                Assert.NotNull(Modal<Form1>(() => t.Item<ddlToolStripMenuItem>().PerformClick()));
            }
        }

        static void Send(StgyToolCenterForm f, params string[] picks)
        {
            CheckedListBox list = f.Controls.OfType<CheckedListBox>().Single();
            for (int i = 0; i < list.Items.Count; i++)
                list.SetItemChecked(i, picks.Any(p => ((string)list.Items[i]).StartsWith(p)));
            f.Controls.OfType<Button>().Single().PerformClick();
        }

        [Fact]
        public void PickedStocksSentToABoardOpenTheBoardDocumentFromButtonMenuAndTopic()
        {
            using (TestHost t = new TestHost())
            {
                Modal<StgyToolCenterForm>(() => t.Item<StgyToolStripItem>().PerformClick(), f => Send(f, "SHSE 600000", "SZSE 000001"));
                Modal<StgyToolCenterForm>(() => t.Item<StgyToolStripMenuItem>().PerformClick(), f => Send(f, "SZSE 000002"));
                Modal<StgyToolCenterForm>(() => t.Host.Broker.Publish("topic://StgyToolStripItem", t, EventArgs.Empty), f => Send(f));
                // The picked codes are joined pairwise into the board key, for example
                // "SHSE,600000,SZSE,000001". Sending nothing still opens a board, with an empty
                // list.
                Assert.Equal(new[] { "板块 Stocks=SHSE,600000,SZSE,000001", "板块 Stocks=SZSE,000002", "板块 Stocks=" }, t.Host.Documents.Select(d => d.Key));
            }
        }

        [Fact]
        public void AFunctionIdWithoutExactlyThreePartsLoadsNothing()
        {
            using (TestHost t = new TestHost())
            {
                StgyToolStripItem item = t.Item<StgyToolStripItem>();
                // These IDs split on commas into 1, 2 and 4 parts. The form opens for each, but no
                // document is added.
                foreach (string id in new[] { "", "板块,Stocks", "板块,Stocks,{0},x" })
                {
                    item.FunctionId = id;
                    Assert.NotNull(Modal<StgyToolCenterForm>(() => item.PerformClick(), f => Send(f, "SHSE 600000")));
                }
                Assert.Empty(t.Host.Documents);
            }
        }
    }
}
