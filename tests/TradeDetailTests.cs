/*
 * Tests the trade-detail view end to end inside a `TestHost`: views are opened by document key
 * strings, their rows are read through `PriceDetailTests.Data` and checked against the stub tick
 * data, and drawn rows are counted on a rendered image. Paging and double-clicks go through
 * helpers that act like the user. The view's private timer is read by reflection. `Pump` runs the
 * message loop so the timer can fire, and an `Answers` subscriber on the broker records the
 * published responses. The environment variable `STUB_USER` and `StubData.Dir` are shared process
 * state, and each test restores them in a `finally` block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIns;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Entity.Interface;
using BRITEZA.RENRILIN.MVC.EventBroker;
using Xunit;

namespace Tests
{
    public class TradeDetailTests
    {
        /// <summary>The commands of the answers published while it is registered.</summary>
        public class Answers
        {
            /// <summary>
            /// Grows with every response until cleared, so a test clears it between phases.
            /// </summary>
            public readonly List<int> Commands = new List<int>();

            /// <summary>
            /// Nothing filters by stock or view, so answers from any open view are recorded.
            /// </summary>
            [EventSubscription(StockQuoteTopicNames.Responsed)]
            public void OnResponsed(object sender, ResponseEventArgs<ResponseData> e) { Commands.Add(e.Data.Command); }
        }

        static int Interval(TradeDetailView view)
        {
            // Reads the private field `timer` as a Windows Forms `Timer`; if that field is
            // renamed, `GetField` returns null and this line throws.
            return ((Timer)typeof(TradeDetailView).GetField("timer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view)).Interval;
        }

        static void Pump(int milliseconds)
        {
            // The elapsed time is checked before each `DoEvents`, so zero milliseconds pumps
            // nothing; the 10 ms sleep keeps the loop from spinning.
            Stopwatch w = Stopwatch.StartNew();
            while (w.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        [Fact]
        public void ShowsTheLastTradesOfAStockTheTypesOfABondFutureAndTheMinutesOfAnIndex()
        {
            using (TestHost t = new TestHost())
            {
                TradeDetailView stock = t.Open<TradeDetailView>("成交明细 StockCode=SH:600000");
                TradeDetailView future = t.Open<TradeDetailView>("成交明细 StockCode=GZQH:TF2612");
                TradeDetailView index = t.Open<TradeDetailView>("成交明细 StockCode=SH:000001");
                Style style = new Style();
                // Integer division drops a partly visible row: for example, a height of 410 with a
                // row height of 20 gives 20 rows.
                int shown = stock.ClientSize.Height / style.RowHeight;

                // The newest trade first (drawn at the bottom): time, price, quantity, bought ↑.
                string[] last = PriceDetailTests.Ticks("SH600000").Last();
                // `rows[0]` is the newest trade, which is why it is compared with the last tick.
                TradeDetailItem[] rows = (TradeDetailItem[])PriceDetailTests.Data(stock);
                Assert.Equal(int.Parse(last[0]), rows[0].TradeTime);
                Assert.Equal(PriceDetailTests.F(last[1]), rows[0].TradePrice);
                Assert.Equal(PriceDetailTests.F(last[2]), rows[0].TradeQty);
                // Only "B" maps to 1; any other side maps to -1.
                Assert.Equal(last[3] == "B" ? 1 : -1, rows[0].TradeType);
                Assert.Equal(Math.Min(shown, rows.Length), PriceDetailTests.Lines(TestHost.Image(stock), 2, 40));

                // The bond future's last eleven trades (15:00 back to 14:50) and their labels.
                TradeDetailItem_GZQH[] trades = (TradeDetailItem_GZQH[])PriceDetailTests.Data(future);
                // The rows come newest first, so this array lists the types from 15:00 backwards.
                Assert.Equal(new[] { 3, 5, 4, 4, 5, 8, 6, 7, 2, 1, 5 }, trades.Take(11).Select(r => r.TradeType));
                Assert.Equal(2f, trades[0].NewQty);
                Assert.Equal(Math.Min(shown, trades.Length), PriceDetailTests.Lines(TestHost.Image(future), 175, 40));

                // The index: its minutes, the last at the bottom.
                MinuteDataItem[] minutes = StockDA.Get(index.StockCode).Get<MinuteDataItem[]>();
                Assert.Equal(1500, minutes.Last().TimeStamp);
                Assert.Equal(Math.Min(shown, minutes.Length), PriceDetailTests.Lines(TestHost.Image(index), 2, 40));
            }
        }

        [Fact]
        public void PageUpWalksTheStockListTheLinkedViewFollowsAndADoubleClickOpensF1()
        {
            using (TestHost t = new TestHost())
            {
                TradeDetailView trades = t.Open<TradeDetailView>("成交明细 StockCode=SH:600036");
                PriceDetailView prices = t.Open<PriceDetailView>("价量明细 StockCode=SH:600036");
                // PageUp steps from 600036 back to 600000 in the stock list; the linked price view
                // must change with it.
                FinancialInfoTests.Key(trades, Keys.PageUp);
                StockCode before = new StockCode(ExchangeType.SH, "600000");
                Assert.Equal(before, trades.StockCode);
                Assert.Equal(before, prices.StockCode);
                // The trade rows are reloaded for the new code, not kept from 600036.
                Assert.Equal(PriceDetailTests.F(PriceDetailTests.Ticks("SH600000").Last()[1]), ((TradeDetailItem[])PriceDetailTests.Data(trades))[0].TradePrice);

                PriceDetailTests.DoubleClick(trades);
                // The double-click opens a new document, whose key becomes the last one in the
                // host's list.
                Assert.Equal("F1价量明细", t.Host.Documents.Last().Key);
            }
        }

        [Fact]
        public void ACodeThatTheDataLacksLeavesBothViewsEmpty()
        {
            using (TestHost t = new TestHost())
            {
                TradeDetailView trades = t.Open<TradeDetailView>("成交明细 StockCode=SH:999999");
                PriceDetailView prices = t.Open<PriceDetailView>("价量明细 StockCode=SH:999999");
                // A code with no data draws no rows at all.
                Assert.Equal(0, PriceDetailTests.Lines(TestHost.Image(trades), 1, 200));
                Assert.Equal(0, PriceDetailTests.Lines(TestHost.Image(prices), 1, 200));

                // Its answer is unusable: a view of a held code keeps its rows.
                TradeDetailView shown = t.Open<TradeDetailView>("成交明细 StockCode=SH:600000");
                // A 21-byte body: the exchange in byte 0, the code's 12 bytes at offset 1, and two
                // 4-byte integers at offsets 13 and 17.
                byte[] body = new byte[21];
                body[0] = (byte)ExchangeType.SH;
                UnicodeUtility.GetBytes("999999", 12).CopyTo(body, 1);
                BitConverter.GetBytes(-1).CopyTo(body, 13);
                BitConverter.GetBytes(10).CopyTo(body, 17);
                // The answer to this request concerns 999999, so it must not clear the rows of the
                // view that shows 600000.
                t.Host.StockQuote.Request(9, body);
                Assert.NotEmpty((TradeDetailItem[])PriceDetailTests.Data(shown));
            }
        }

        [Fact]
        public void PollsEvery500MsForABondFutureAnd3000OtherwiseAndALevel1UserFromLoad()
        {
            using (TestHost t = new TestHost())
            {
                TradeDetailView view = t.Open<TradeDetailView>("成交明细");
                // With no stock code given, the timer interval stays at 1000.
                Assert.Equal(1000, Interval(view));
                view.StockCode = new StockCode(ExchangeType.GZQH, "TF2612");
                Assert.Equal(500, Interval(view));
                view.StockCode = new StockCode(ExchangeType.SZ, "000001");
                Assert.Equal(3000, Interval(view));
            }
            // With `STUB_USER` set to "0" before the host exists, the view starts at 3000; setting
            // it to null removes it, so later tests see no such variable.
            Environment.SetEnvironmentVariable("STUB_USER", "0");
            try
            {
                using (TestHost t = new TestHost())
                    Assert.Equal(3000, Interval(t.Open<TradeDetailView>("成交明细")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("STUB_USER", null);
            }
        }

        [Fact]
        public void TheTimerAsksAgainButNotWhileTheShanghaiMarketIsClosed()
        {
            using (TestHost t = new TestHost())
            {
                t.Open<TradeDetailView>("成交明细 StockCode=GZQH:TF2612");
                Answers answers = new Answers();
                t.Host.Broker.Register(answers);
                // 1200 ms is longer than the 500 ms bond-future interval, so the timer gets a
                // chance to fire and request again.
                Pump(1200);
                Assert.Contains(21006, answers.Commands);

                string dir = StubData.Dir, closed = Path.Combine(Path.GetTempPath(), "closed-market");
                Directory.CreateDirectory(closed);
                // Writes a tab-separated market file with an SH entry; pointing `StubData.Dir` at
                // this directory makes the Shanghai market read as closed.
                File.WriteAllText(Path.Combine(closed, "markets.txt"), "SH\t20261211\t1\n");
                StubData.Dir = closed;
                try
                {
                    // Clearing drops the answers from the first phase, so only requests made while
                    // the market is closed would show up.
                    answers.Commands.Clear();
                    Pump(1200);
                    Assert.Empty(answers.Commands);
                }
                finally
                {
                    // Restores the normal stub directory for later tests; the temporary directory
                    // is left on disk.
                    StubData.Dir = dir;
                }
            }
        }
    }
}
