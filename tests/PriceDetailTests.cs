/*
 * Tests the price-volume detail view and its linked trade view. Reflection reads, or nulls, the
 * Data held by a view's private diagram, so rows can be checked against the stub tick files or
 * shown to be reloaded. Lines counts drawn rows as bands of non-background pixel rows inside a
 * column strip of the rendered image. The last test follows the stock list with PageDown and opens
 * a related document with a double click.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIns;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Entity.Interface;
using Xunit;

namespace Tests
{
    public class PriceDetailTests
    {
        /// <summary>The records that a view's diagram holds.</summary>
        internal static object Data(Control view)
        {
            object diagram = view.GetType().GetField("diagram", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
            return diagram.GetType().GetProperty("Data").GetValue(diagram, null);
        }

        static void ClearData(Control view)
        {
            object diagram = view.GetType().GetField("diagram", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
            diagram.GetType().GetProperty("Data").SetValue(diagram, null, null);
        }

        /// <summary>The day's ticks of stubs/data: time, price, volume, B/S, open-interest change.</summary>
        internal static List<string[]> Ticks(string file)
        {
            return StubData.Rows("ticks/" + file + ".txt").ToList();
        }

        /// <summary>The lines drawn (bands of pixel rows less than 6 apart) between x and x + width, inside the frame.</summary>
        internal static int Lines(Bitmap bmp, int x, int width)
        {
            int back = new Style().BackColor.ToArgb();
            // The 1 px frame is excluded by starting at y = 1 and dropping 2 rows. The width is
            // clamped so the strip stops before the right frame: with x = 1 and a 150 px bitmap, a
            // width of 200 becomes 148.
            return TestHost.CountBands(bmp, new Rectangle(x, 1, Math.Min(width, bmp.Width - 1 - x), bmp.Height - 2), c => c.ToArgb() != back);
        }

        /// <summary>
        /// The invariant culture makes "10.5" parse the same under every locale.
        /// </summary>
        internal static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        internal static void DoubleClick(Control view)
        {
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void ShowsThePricesOfAStockTheBarsOfABondFutureAndOnlyTheFrameOfAnIndex()
        {
            using (TestHost t = new TestHost())
            {
                // The index's minute data is cleared first, so the NotNull check below shows the
                // opened view loaded it again.
                StockDA.Get(new StockCode(ExchangeType.SZ, "399300")).Set<MinuteDataItem[]>(null);
                PriceDetailView stock = t.Open<PriceDetailView>("价量明细 StockCode=SH:600000");
                PriceDetailView future = t.Open<PriceDetailView>("价量明细 StockCode=GZQH:TF2612");
                PriceDetailView index = t.Open<PriceDetailView>("价量明细 StockCode=SZ:399300");
                Style style = new Style();

                // One row a price of the day's ticks, the last traded last, the volume split into sold and bought.
                List<string[]> ticks = Ticks("SH600000");
                PriceDetailItem[] rows = (PriceDetailItem[])Data(stock);
                // One row per distinct price string. The total volume, and the outer volume summed
                // from the "B" ticks, must match the ticks.
                Assert.Equal(ticks.Select(r => r[1]).Distinct().Count(), rows.Length);
                Assert.Equal(F(ticks.Last()[1]), rows.Last().Price);
                Assert.Equal(ticks.Sum(r => F(r[2])), rows.Sum(r => r.Volumn));
                Assert.Equal(ticks.Where(r => r[3] == "B").Sum(r => F(r[2])), rows.Sum(r => r.OuterVolume));
                // Only as many rows are drawn as fit: a 300 px tall view with 20 px rows shows at
                // most 15.
                Assert.Equal(Math.Min(rows.Length, stock.ClientSize.Height / style.RowHeight), Lines(TestHost.Image(stock), 2, 40));

                // The bond future's inner and outer bars, one a row, right of the price and volume columns.
                int shown = Math.Min(((PriceDetailItem_GZQH[])Data(future)).Length, future.ClientSize.Height / style.RowHeight);
                Assert.Equal(shown, Lines(TestHost.Image(future), 170, 80));

                // The index: minute data asked for, only the frame drawn.
                Assert.NotNull(StockDA.Get(index.StockCode).Get<MinuteDataItem[]>());
                Bitmap frame = TestHost.Image(index);
                Assert.Equal(0, Lines(frame, 1, 200));
                // The index view draws only its frame: no lines inside it, and ForeColor on the
                // left edge.
                Assert.Equal(style.ForeColor.ToArgb(), frame.GetPixel(0, frame.Height / 2).ToArgb());

                // Connecting again refreshes the rows.
                ClearData(stock);
                ((IBusiness)t.Host.Services[typeof(IBusiness)]).Login();
                Assert.Equal(rows.Length, ((PriceDetailItem[])Data(stock)).Length);
            }
        }

        [Fact]
        public void PageDownWalksTheStockListTheLinkedViewFollowsAndADoubleClickOpensF1()
        {
            using (TestHost t = new TestHost())
            {
                PriceDetailView prices = t.Open<PriceDetailView>("价量明细 StockCode=SH:600000");
                TradeDetailView trades = t.Open<TradeDetailView>("成交明细 StockCode=SH:600000");
                FinancialInfoTests.Key(prices, Keys.PageDown);
                StockCode next = new StockCode(ExchangeType.SH, "600036");
                Assert.Equal(next, prices.StockCode);
                Assert.Equal(next, trades.StockCode);
                Assert.Equal(F(Ticks("SH600036").Last()[1]), ((PriceDetailItem[])Data(prices)).Last().Price);
                // The trade view lists that last tick first.
                Assert.Equal(F(Ticks("SH600036").Last()[1]), ((TradeDetailItem[])Data(trades))[0].TradePrice);

                DoubleClick(prices);
                // The double click adds the F1 document for this view as the host's last document.
                Assert.Equal("F1价量明细", t.Host.Documents.Last().Key);
            }
        }
    }
}
