/*
 * Checks the twelve-list ranking panel against the quote files. The expected lists are recomputed
 * from the day and tick files, while the panel's lists, focus and layout are read by reflection
 * from its private ranks and diagram fields. Cell rebuilds each list's grid cell from the
 * diagram's column width and row height, so Click and Rows follow the layout of the last draw.
 * Enter and double-click replace StockDA's stock list, which later page keys on a price detail
 * view walk, so each test that sends a stock restores that list in finally.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIns;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.Entity;
using Xunit;

namespace Tests
{
    public class RankTests
    {
        static Rank[] Ranks(RankPanel view)
        {
            return (Rank[])typeof(RankPanel).GetField("ranks", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
        }

        static object Diagram(RankPanel view)
        {
            return typeof(RankPanel).GetField("diagram", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
        }

        /// <summary>
        /// Tries a public property and falls back to a private instance field. With neither,
        /// GetField returns null and GetValue throws.
        /// </summary>
        static T Get<T>(object o, string name)
        {
            PropertyInfo p = o.GetType().GetProperty(name);
            return (T)(p != null ? p.GetValue(o, null) : o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o));
        }

        /// <summary>The grid cell of list k (1..12) as the last draw laid it out.</summary>
        static RectangleF Cell(RankPanel view, int k)
        {
            object d = Diagram(view);
            float w = Get<float>(d, "colWidth"), h = Get<float>(d, "rowHeight");
            // Three columns and four rows, offset 2 pixels from the left and 20 from the top: k =
            // 5 is column 1, row 1, at (2 + w, 20 + h).
            return new RectangleF(2 + w * ((k - 1) % 3), 20 + h * ((k - 1) / 3), w, h);
        }

        /// <summary>Clicks row (1..) of list k.</summary>
        static void Click(RankPanel view, int k, int row)
        {
            RectangleF c = Cell(view, k);
            // x is 20 pixels into the cell. y is 3 + 20 * row + 10 below the cell top, the middle
            // of a 20-pixel row when rows begin 23 pixels down: row 1 is at c.Y + 33.
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, (int)(c.X + 20), (int)(c.Y + 3 + 20 * row + 10), 0);
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new object[] { e });
        }

        static void Focus(RankPanel view, int module, int row)
        {
            Assert.Equal(module, Get<int>(Diagram(view), "FocusModule"));
            Assert.Equal(row, Get<int>(Diagram(view), "FocusRow"));
        }

        /// <summary>The rows drawn in list k: lines of code text (VolumeColor) in the first quarter of its cell.</summary>
        static int Rows(RankPanel view, int k)
        {
            RectangleF c = Cell(view, k);
            int colour = new Style().VolumeColor.ToArgb();
            // Only the first quarter of the cell, inset by 2 pixels, is searched, so the list's
            // other columns are left out. Each row's code makes one band.
            return TestHost.CountBands(TestHost.Image(view), Rectangle.FromLTRB((int)c.X + 2, (int)c.Y + 1, (int)Math.Ceiling(c.X + c.Width / 4 - 2), (int)Math.Ceiling(c.Bottom - 1)), p => p.ToArgb() == colour);
        }

        /// <summary>The change of the day's last tick on the previous close, in percent.</summary>
        static float Change(string file)
        {
            List<string[]> days = StubData.Rows("day/" + file + ".txt").ToList();
            // Column 4 of the second-to-last day row is the previous close, and the last tick's
            // price is today's: a close of 10 and a last price of 10.5 give 5.
            float prev = PriceDetailTests.F(days[days.Count - 2][4]);
            return (PriceDetailTests.F(PriceDetailTests.Ticks(file).Last()[1]) - prev) / prev * 100;
        }

        /// <summary>Enter and double-click hand the stock list to StockDA: put the stocks of stubs/data back after.</summary>
        static void RestoreStockList()
        {
            // Each row of stocks.txt holds an exchange and a code, joined as SH:600000 for
            // StockCode.Parse.
            StockDA.ResetStockCodeList(StubData.Rows("stocks.txt").Select(r => StockCode.Parse(r[0] + ":" + r[1])).ToList());
        }

        [Fact]
        public void ShowsTheTwelveListsOfShanghaiComputedFromTheDay()
        {
            using (TestHost t = new TestHost())
            {
                RankPanel view = t.Open<RankPanel>("综合排名 Exchange=SH");
                Rank[] ranks = Ranks(view);
                // Twelve lists, one for each ranking type 1 to 12 in order, so a type's list sits
                // at index type - 1.
                Assert.Equal(Enumerable.Range(1, 12), ranks.Select(r => (int)r.RankingType));

                // 涨幅: the Shanghai securities by their change on the previous close.
                string[] sh = StubData.Rows("stocks.txt").Where(r => r[0] == "SH").Select(r => r[1]).ToArray();
                // Only the Shanghai securities that stocks.txt holds are expected, each ranked by
                // Change.
                string[] byChange = sh.OrderByDescending(id => Change("SH" + id)).ToArray();
                Assert.Equal(byChange, ranks[0].Items.Select(i => i.StockId));
                // The top value is compared to 2 decimal places.
                Assert.Equal(Change("SH" + byChange[0]), ranks[0].Items[0].Value, 2);
                Assert.Equal(PriceDetailTests.F(PriceDetailTests.Ticks("SH" + byChange[0]).Last()[1]), ranks[0].Items[0].LastPx);

                // Each list in the order of its value (the falls lowest first); 换手 without indexes, 成交均价 of indexes only.
                foreach (Rank r in ranks)
                {
                    float[] v = r.Items.Select(i => i.Value).ToArray();
                    bool fall = r.RankingType == RankType.TopFall || r.RankingType == RankType.Top5MinFall;
                    // The two fall lists are checked ascending and the rest descending.
                    Assert.Equal(fall ? v.OrderBy(x => x) : v.OrderByDescending(x => x), v);
                }
                Assert.Equal(new[] { "000001" }, ranks[(int)RankType.TopDealPrice - 1].Items.Select(i => i.StockId));
                Assert.DoesNotContain("000001", ranks[(int)RankType.TopHandRate - 1].Items.Select(i => i.StockId));

                // Every list drawn in its cell of the grid, a row a security.
                int max = Get<int>(Diagram(view), "MaxRowNum");
                for (int k = 1; k <= 12; k++)
                    Assert.Equal(Math.Min(ranks[k - 1].Items.Length, max), Rows(view, k));
            }
        }

        [Fact]
        public void AClickAndTheArrowsMoveTheFocusAndEnterOrADoubleClickSendsTheStockWhoseListPageDownWalks()
        {
            using (TestHost t = new TestHost())
            {
                try
                {
                    RankPanel view = t.Open<RankPanel>("综合排名 Exchange=SH");
                    PriceDetailView prices = t.Open<PriceDetailView>("价量明细 StockCode=SH:600000");
                    Rank[] ranks = Ranks(view);
                    // Focus starts on the first row of list 1.
                    Focus(view, 1, 1);
                    Click(view, 5, 2);
                    Focus(view, 5, 2);
                    FinancialInfoTests.Key(view, Keys.Down);
                    Focus(view, 5, 3);
                    // 换手 has no index, so one row fewer: the focus stays within the list.
                    FinancialInfoTests.Key(view, Keys.Down);
                    // Right keeps the row but ends on list 6's last row.
                    FinancialInfoTests.Key(view, Keys.Right);
                    Focus(view, 6, ranks[5].Items.Length);
                    FinancialInfoTests.Key(view, Keys.Left);
                    FinancialInfoTests.Key(view, Keys.Up);
                    // Left carries the row back to list 5, and Up then lands on row 2.
                    Focus(view, 5, 2);

                    FinancialInfoTests.Key(view, Keys.Enter);
                    // Row 2 of list 5 is its item at index 1.
                    Assert.Equal(new StockCode(ExchangeType.SH, ranks[4].Items[1].StockId), prices.StockCode);
                    // Page down on the price view walks to the next item of the list just sent.
                    FinancialInfoTests.Key(prices, Keys.PageDown);
                    Assert.Equal(new StockCode(ExchangeType.SH, ranks[4].Items[2].StockId), prices.StockCode);

                    Click(view, 1, 2);
                    // A double-click sends the focused row as Enter does, here row 2 of list 1.
                    PriceDetailTests.DoubleClick(view);
                    Assert.Equal(new StockCode(ExchangeType.SH, ranks[0].Items[1].StockId), prices.StockCode);
                    // Page up walks back to the item before.
                    FinancialInfoTests.Key(prices, Keys.PageUp);
                    Assert.Equal(new StockCode(ExchangeType.SH, ranks[0].Items[0].StockId), prices.StockCode);
                }
                finally
                {
                    // The sent list stays in StockDA, so it is put back even when an assert fails.
                    RestoreStockList();
                }
            }
        }

        [Fact]
        public void TheFocusStopsAtTheLastDrawnRowOfAList()
        {
            using (TestHost t = new TestHost())
            {
                try
                {
                    RankPanel sz = t.Open<RankPanel>("综合排名 Exchange=SZ");
                    PriceDetailView prices = t.Open<PriceDetailView>("价量明细 StockCode=SH:600000");
                    Rank rise = Ranks(sz)[0];
                    int rows = Rows(sz, 1);
                    // Clicks the last drawn row, past which Down has nowhere to go.
                    Click(sz, 1, rows);
                    FinancialInfoTests.Key(sz, Keys.Down);
                    Focus(sz, 1, rows);
                    FinancialInfoTests.Key(sz, Keys.Enter);
                    // The last drawn row holds the list's last item.
                    Assert.Equal(new StockCode(ExchangeType.SZ, rise.Items.Last().StockId), prices.StockCode);
                }
                finally
                {
                    RestoreStockList();
                }
            }
        }

        [Fact]
        public void ShenzhenAndNoExchangeTakeTheMarketFromTheFirstDigitAndACodeThatStubsDataDoesNotHoldTakesNoRow()
        {
            using (TestHost t = new TestHost())
            {
                try
                {
                    RankPanel sz = t.Open<RankPanel>("综合排名 Exchange=SZ");
                    RankPanel all = t.Open<RankPanel>("综合排名");
                    PriceDetailView prices = t.Open<PriceDetailView>("价量明细 StockCode=SH:600000");

                    // The quote files hold 300999, listed yesterday and first by its rise; stubs/data's stocks don't.
                    Rank rise = Ranks(sz)[0];
                    Assert.Equal("300999", rise.Items[0].StockId);
                    Assert.Null(StockDA.Get(new StockCode(ExchangeType.SZ, "300999")));
                    // A code StockDA does not know draws no row, so there is one drawn row fewer
                    // than there are items.
                    Assert.Equal(rise.Items.Length - 1, Rows(sz, 1));
                    // The highlighted first row is the next one, and that is the stock sent.
                    FinancialInfoTests.Key(sz, Keys.Enter);
                    Assert.Equal(new StockCode(ExchangeType.SZ, rise.Items[1].StockId), prices.StockCode);

                    // With no exchange: 6… is Shanghai, below 6 Shenzhen.
                    Rank[] ranks = Ranks(all);
                    Assert.Contains(ranks[0].Items, i => i.StockId[0] == '6');
                    Assert.Contains(ranks[0].Items, i => i.StockId[0] < '6');
                    // The unknown code is skipped here too, leaving at most MaxRowNum rows.
                    Assert.Equal(Math.Min(ranks[0].Items.Length - 1, Get<int>(Diagram(all), "MaxRowNum")), Rows(all, 1));
                    for (int row = 1; row <= 2; row++)
                    {
                        // Row r shows item r, one past, because item 0 is the skipped code; the
                        // exchange sent follows the code's first digit.
                        Click(all, 1, row);
                        FinancialInfoTests.Key(all, Keys.Enter);
                        string id = ranks[0].Items[row].StockId;
                        Assert.Equal(new StockCode(id[0] < '6' ? ExchangeType.SZ : ExchangeType.SH, id), prices.StockCode);
                    }
                }
                finally
                {
                    RestoreStockList();
                }
            }
        }
    }
}
