/*
 * Drives the connection items of the toolbar through a TestHost. The login and logout buttons and
 * the status item are expected to follow the quote connection. Choosing another server in the
 * status item's list is expected to store its name and log in again. Progress published on the
 * load topic is expected to show in a label, with the wait cursor, until the last step.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.AddIns;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.MVC.AddIn;
using BRITEZA.RENRILIN.MVC.EventBroker;
using Xunit;

namespace Tests
{
    public class ConnectionTests
    {
        /// <summary>
        /// Once registered with the broker, counts each event on the authentication topic.
        /// </summary>
        public class Counter
        {
            public int Authenicated;
            [EventSubscription("topic://BRITEZA.RENRILIN.Interface/StockQuote/Authenicated")]
            public void OnAuthenicated(object sender, EventArgs e) { Authenicated++; }
        }

        [Fact]
        public void LoginAndLogoutFollowTheConnection()
        {
            using (TestHost t = new TestHost())
            {
                LoginToolStripItem login = t.Item<LoginToolStripItem>();
                LogoutToolStripItem logout = t.Item<LogoutToolStripItem>();
                ConnectionStatusToolStripItem status = t.Item<ConnectionStatusToolStripItem>();
                Assert.True(login.Enabled);
                Assert.Equal("已断开", status.ToolTipText);

                login.PerformClick();
                Assert.True(t.Host.StockQuote.IsAuthenicated);
                Assert.False(login.Enabled);
                Assert.True(logout.Enabled);
                Assert.Equal("已连接", status.ToolTipText);

                // Clicked while logged in, the authentication item is expected to disconnect.
                t.Item<AuthenicatedToolStripItem>().PerformClick();
                Assert.False(t.Host.StockQuote.IsAuthenicated);
                Assert.Equal("已断开", status.ToolTipText);
                Assert.True(login.Enabled);
            }
        }

        [Fact]
        public void CheckingAServerWritesItsNameAndLogsInToIt()
        {
            // The server name is a static setting that outlives the host, so it is saved here and
            // put back afterwards.
            string saved = XTrendConfig.StockQuoteServerName;
            using (TestHost t = new TestHost())
            {
                Counter counter = new Counter();
                t.Host.Broker.Register(counter);
                t.Item<LoginToolStripItem>().PerformClick();
                ConnectionStatusToolStripItem status = t.Item<ConnectionStatusToolStripItem>();
                // The server list is built by a private paint handler, called here by reflection
                // with null sender and arguments so the list exists without painting.
                typeof(ConnectionStatusToolStripItem).GetMethod("miStockQuoteServerList_Paint", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(status, new object[] { null, null });
                // Item 4 of the status drop-down is taken to be the server list, so this breaks if
                // those items are reordered.
                ToolStripMenuItem list = (ToolStripMenuItem)status.DropDownItems[4];
                Assert.Equal(2, list.DropDownItems.Count);
                Assert.True(((ToolStripMenuItem)list.DropDownItems[0]).Checked);

                ((ToolStripMenuItem)list.DropDownItems[1]).Checked = true;
                Assert.Equal("联通主站(localhost:7710)", XTrendConfig.StockQuoteServerName);
                Assert.True(t.Host.StockQuote.IsAuthenicated);
                // Two events: one from the first login and one from logging in again after the
                // server change.
                Assert.Equal(2, counter.Authenicated);
            }
            XTrendConfig.StockQuoteServerName = saved;
        }

        [Fact]
        public void LoadSchemeStatusShowsProgressWithTheWaitCursorUntilTheLast()
        {
            using (TestHost t = new TestHost())
            {
                LoadSchemeStatusToolStripItem label = t.Item<LoadSchemeStatusToolStripItem>();
                // Step 0 of 2 is not the last, so the label shows its text and the window takes
                // the wait cursor.
                t.Host.Broker.Publish(AddInHost.OnLoadTopic, t.Host, new DataEventArgs<ProgressData>(new ProgressData(0, 2, "正在加载")));
                Assert.Equal("正在加载", label.Text);
                Assert.True(label.Available);
                Assert.Equal(Cursors.WaitCursor, t.Window.Cursor);

                // Loading documents is expected to publish the last step, after which the label
                // shows the finished text and the cursor returns to default.
                t.Host.LoadDocuments(new[] { "财务信息" });
                Assert.Equal("功能方案加载完成", label.Text);
                Assert.True(label.Available);
                Assert.Equal(Cursors.Default, t.Window.Cursor);

                // Progress from another thread reaches the window on its own.
                Assert.Null(TestHost.OnAnotherThread(() => t.Host.Broker.Publish(AddInHost.OnLoadTopic, t.Host, new DataEventArgs<ProgressData>(new ProgressData(1, 3, "后台加载")))));
                Assert.Equal("后台加载", label.Text);
                Assert.Equal(Cursors.WaitCursor, t.Window.Cursor);
            }
        }
    }
}
