/*
 * Tests a candlestick chart view, its period aggregation and its indicator panes. Most tests open
 * the view in a TestHost and drive it the way a user would: keys, mouse events raised by calling
 * Control's protected On* methods through reflection, and clicks on context-menu items. They then
 * read private state (the diagram, its XYStatus, a pane's result) through reflection, or count
 * pixels of Style colours inside pane rectangles that Pane derives from the client size. Indicator
 * parameters are stored through the static IDXUtility calls and are shared between tests, so any
 * test that changes them restores them in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BRITEZA.CoreManagement;
using BRITEZA.IRealTimeDataMgr;
using BRITEZA.IndexCenterCore.Common;
using BRITEZA.RENRILIN.AddIns;
using BRITEZA.RENRILIN.Entity;
using Xunit;

namespace Tests
{
    public class KLineTests
    {
        /// <summary>
        /// The rendered pixels are compared against the colours and row height of this fresh Style.
        /// </summary>
        internal static readonly Style S = new Style();

        /// <summary>
        /// Reaches the private "diagram" field and then its XYStatus property. Callers keep the
        /// returned object and read it again after later keys, so they depend on the diagram
        /// updating that same instance.
        /// </summary>
        internal static XYStatus Status(KLineView v)
        {
            object diagram = typeof(KLineView).GetField("diagram", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(v);
            return (XYStatus)diagram.GetType().GetProperty("XYStatus").GetValue(diagram, null);
        }

        internal static void Mouse(Control v, string what, MouseButtons button, int x, int y)
        {
            // The method name is built from what, so "MouseMove" invokes OnMouseMove directly,
            // with no window message involved. The click count is 2 only for "MouseDoubleClick"
            // and 1 for every other event, and the wheel delta is always 0.
            typeof(Control).GetMethod("On" + what, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, new object[] { new MouseEventArgs(button, what == "MouseDoubleClick" ? 2 : 1, x, y, 0) });
        }

        /// <summary>Opens the chart's menu and clicks the item at the path.</summary>
        internal static void Menu(KLineView v, params string[] path)
        {
            // Showing the strip first raises its opening events before the items are searched.
            v.ContextMenuStrip.Show(v, 10, 100);
            ToolStripItemCollection items = v.ContextMenuStrip.Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                // Each path step matches a menu item by exact text and then descends into its
                // drop-down. First throws if a step has no match, and an empty path leaves item
                // null, so the click below would throw.
                item = items.OfType<ToolStripMenuItem>().First(i => i.Text == text);
                items = item.DropDownItems;
            }
            // The menu is closed before the click is performed. DoEvents then runs the messages
            // the click queued, such as repaints.
            v.ContextMenuStrip.Close();
            item.PerformClick();
            Application.DoEvents();
        }

        /// <summary>Pane i of the chart: 2 shares for the first, 1 for each of the other three, between the header and the time ruler.</summary>
        internal static Rectangle Pane(Control v, int i)
        {
            // The 40 px taken off are the 20 px header and the 20 px time ruler, and 60 px on the
            // right are left for the price axis. For a 600×540 client area, h = 100: pane 0 is y
            // 20 with height 200, pane 1 is y 220 with height 100, pane 2 is y 320, and pane 3 is
            // y 420.
            float h = (v.ClientSize.Height - 40) / 5f;
            return Rectangle.Truncate(new RectangleF(0, 20 + (i == 0 ? 0 : (i + 1) * h), v.ClientSize.Width - 60, i == 0 ? 2 * h : h));
        }

        internal static int Count(Bitmap bmp, Rectangle r, Color color)
        {
            // Only exact ARGB matches count, and the rectangle must lie inside the bitmap or
            // GetPixel throws.
            int n = 0;
            for (int y = r.Top; y < r.Bottom; y++)
                for (int x = r.Left; x < r.Right; x++)
                    if (bmp.GetPixel(x, y).ToArgb() == color.ToArgb())
                        n++;
            return n;
        }

        internal static Bitmap Image(Control v)
        {
            // The image is cloned, so two snapshots taken before and after a change (common and
            // percent below) are separate bitmaps.
            return (Bitmap)TestHost.Image(v).Clone();
        }

        [Fact]
        public void ShowsCandlesWithMaLinesOverTheVolMacdAndLifelinePanes()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = t.Open<KLineView>("K线图 StockCode=SH:600000");
                Bitmap bmp = Image(v);
                // The thresholds are pixel counts. Pane 0 must hold both up and down candles plus
                // the yellow MA lines, pane 1 the volume bars, pane 2 the MACD bars in both
                // colours, and pane 3 the magenta line.
                Assert.True(Count(bmp, Pane(v, 0), S.UpColor) > 100 && Count(bmp, Pane(v, 0), S.KDownColor) > 100);
                Assert.True(Count(bmp, Pane(v, 0), Color.Yellow) > 50);
                Assert.True(Count(bmp, Pane(v, 1), S.KDownColor) > 100);
                Assert.True(Count(bmp, Pane(v, 2), S.DownColor) > 50 && Count(bmp, Pane(v, 2), S.UpColor) > 50);
                Assert.True(Count(bmp, Pane(v, 3), Color.Magenta) > 50);
            }
        }

        [Fact]
        public void PageKeysAndTheMenuChangeTheSecurityPeriodAxisAndOnlyKLine()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = t.Open<KLineView>("K线图 StockCode=SH:600000");
                ChipView chip = t.Open<ChipView>("筹码分布");
                KLineEntity last = null;
                // last keeps the data of the most recent XYStatusChanged, so the checks below also
                // require that changing the stock or the period raises that event.
                v.XYStatusChanged += (s, e) => last = e.Data;
                FinancialInfoTests.Key(v, Keys.PageDown);
                Assert.Equal(new StockCode(ExchangeType.SH, "600036"), v.StockCode);
                Assert.Equal(v.StockCode, chip.StockCode);
                Assert.Equal(v.StockCode, last.Data.StockCode);
                // PageDown on the linked chip view moves the chart as well, one stock further down
                // the list.
                FinancialInfoTests.Key(chip, Keys.PageDown);
                Assert.Equal(new StockCode(ExchangeType.SH, "601318"), v.StockCode);

                Menu(v, "周期", "周");
                // The same daily data gives 50 weekly bars, 4 sixty-minute bars and 250 daily
                // bars.
                Assert.Equal(50, last.Data.Data.Length);
                Menu(v, "周期", "60分钟");
                Assert.Equal(new[] { 1030, 1130, 1400, 1500 }, last.Data.Data.Select(k => k.TradeTime));
                Menu(v, "周期", "日");
                Assert.Equal(250, last.Data.Data.Length);

                // This is the 60 px price-axis strip to the right of pane 0, from the header down
                // to the bottom of pane 0.
                Rectangle axis = new Rectangle(v.ClientSize.Width - 60, 20, 60, Pane(v, 0).Height);
                Bitmap common = Image(v);
                Menu(v, "坐标", "百分比");
                Bitmap percent = Image(v);
                Assert.True(Enumerable.Range(axis.Top, axis.Height).Any(y => Enumerable.Range(axis.Left, axis.Width).Any(x => common.GetPixel(x, y) != percent.GetPixel(x, y))));

                // Trimming 20 px from the top and bottom of pane 0 keeps the title row and the
                // pane edges out of the colour counts.
                Rectangle body = Rectangle.Inflate(Pane(v, 0), 0, -20);
                Assert.True(Count(percent, body, Color.Yellow) > 50);
                Menu(v, "只显示K线");
                Bitmap only = Image(v);
                Assert.Equal(0, Count(only, body, Color.Yellow));
                Assert.True(Count(only, body, S.UpColor) > 100);
            }
        }

        [Fact]
        public void ADoubleClickOrAnArrowShowsTheCursorAndFloatingWindowUpDownZoomHomeEndMoveEscHides()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = t.Open<KLineView>("K线图 StockCode=SH:600000");
                XYStatus xy = Status(v);
                // No events are let through before the last check: the real pointer over the chart moves
                // the cursor too.
                Mouse(v, "MouseMove", MouseButtons.None, 60, 200);
                // 120 and 130 are the bar count and offset this chart shows here: 130 + 120 covers
                // the 250 daily bars, so the last visible index is 249.
                Assert.Equal(XYUtility.GetIndex(60, 120, 130, Pane(v, 0)), xy.Current);
                Mouse(v, "MouseDoubleClick", MouseButtons.Left, 60, 200);
                KLineFloat fly = Application.OpenForms.OfType<KLineFloat>().Single();
                Assert.True(fly.Visible);
                FinancialInfoTests.Key(v, Keys.Escape);
                Assert.False(fly.Visible);
                FinancialInfoTests.Key(v, Keys.Right);
                Assert.True(fly.Visible);
                // After Esc, Right shows the cursor again on the last bar, 249.
                Assert.Equal(249, xy.Current);
                // The floating window shown leaves the keys with the chart.
                Application.DoEvents();
                Assert.True(v.Focused);
                FinancialInfoTests.Key(v, Keys.Left);
                Assert.Equal(248, xy.Current);
                FinancialInfoTests.Key(v, Keys.Up);
                // Up zooms in from 120 to 80 bars while End stays at 249, so the view now starts
                // at 249 − 80 + 1 = 170, which Home selects.
                Assert.Equal(80, xy.N);
                Assert.Equal(249, xy.End);
                FinancialInfoTests.Key(v, Keys.Home);
                Assert.Equal(170, xy.Current);
                FinancialInfoTests.Key(v, Keys.End);
                Assert.Equal(249, xy.Current);
                FinancialInfoTests.Key(v, Keys.Down);
                Assert.Equal(120, xy.N);
                Application.DoEvents();
                // The floating window is sized to whole rows: 10 for a stock bar here, and 11 for
                // the futures bar further down.
                Assert.Equal(10 * S.RowHeight, fly.ClientSize.Height);
                FinancialInfoTests.Key(v, Keys.Escape);
                Assert.False(fly.Visible);

                // A futures bar has a holding row more.
                v.StockCode = new StockCode(ExchangeType.GZQH, "IF2612");
                FinancialInfoTests.Key(v, Keys.Right);
                Application.DoEvents();
                Assert.Equal(11 * S.RowHeight, fly.ClientSize.Height);
            }
        }

        [Fact]
        public void DraggingABorderResizesThePanesAndATitleDoubleClickSetsAndRecomputesTheParameters()
        {
            using (TestHost t = new TestHost())
            using (Timer ok = new Timer { Interval = 200 })
            {
                KLineView v = t.Open<KLineView>("K线图 StockCode=SH:600000");
                Rectangle macd = Pane(v, 2);
                KLinePortion portion = Portion(v, 2);
                FieldInfo result = typeof(KLinePortion).GetField("result", BindingFlags.Instance | BindingFlags.NonPublic);
                float dif = ((IndexResultSet)result.GetValue(portion)).Lines[0].CurrentValues[249];
                ok.Tick += (s, e) =>
                {
                    Form dialog = Application.OpenForms.OfType<IDXParmsSetting>().FirstOrDefault();
                    if (dialog == null)
                        return;
                    ok.Stop();
                    // Take(1) sets only the first numeric input. A dialog with no inputs is just
                    // confirmed.
                    foreach (NumericUpDown first in Controls(dialog).OfType<NumericUpDown>().Take(1))
                        first.Value = 5;
                    Controls(dialog).OfType<Button>().First(b => b.Text == "确定").PerformClick();
                };
                ok.Start();
                try
                {
                    Mouse(v, "MouseClick", MouseButtons.Left, 5, macd.Top + 5);
                    Mouse(v, "MouseDoubleClick", MouseButtons.Left, 5, macd.Top + 5);
                    Assert.Equal(new float[] { 5, 26, 9 }, IDXUtility.GetParms("MACD"));
                    // With the first MACD parameter set to 5, the DIF value at bar 249 must have
                    // been recomputed.
                    Assert.NotEqual(dif, ((IndexResultSet)result.GetValue(portion)).Lines[0].CurrentValues[249]);

                    // An indicator whose parameters are described has no inputs: OK keeps its parameters.
                    ((IndexInfo)typeof(KLinePortion).GetField("info", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(portion)).ParasDescription = "短期、长期、平滑";
                    ok.Start();
                    Mouse(v, "MouseDoubleClick", MouseButtons.Left, 5, macd.Top + 5);
                    Assert.Equal(new float[] { 5, 26, 9 }, IDXUtility.GetParms("MACD"));
                }
                finally
                {
                    // MACD goes back to 12, 26, 9 even when an assertion fails, because other
                    // tests compute MACD from the stored parameters.
                    IDXUtility.SetParms("MACD", new List<float> { 12, 26, 9 });
                }

                // Hovering the title shows the indicator's comment just below it.
                RectangleF title = (RectangleF)typeof(KLinePortion).GetField("titleBounds", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(portion);
                Mouse(v, "MouseMove", MouseButtons.None, (int)title.X + 5, (int)title.Y + 5);
                ToolTip tip = (ToolTip)typeof(KLinePortion).GetField("toolTip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(portion);
                Control shown = (Control)typeof(ToolTip).GetField("tooltip_window", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tip);
                // The tooltip's private window field gives where it was placed: 20 px right of and
                // 30 px below the title's origin, in screen coordinates.
                Assert.Equal(v.PointToScreen(new Point((int)title.X + 20, (int)title.Y + 30)), shown.Location);

                // The border between pane 0 and pane 1. Hovering it gives SplitHover, and dragging
                // it up 40 px moves the separator line.
                int y = Pane(v, 1).Top;
                Mouse(v, "MouseMove", MouseButtons.None, 100, y);
                Assert.Equal(ActionStatus.SplitHover, v.ActionStatus);
                Mouse(v, "MouseDown", MouseButtons.Left, 100, y);
                Mouse(v, "MouseMove", MouseButtons.None, 100, y - 40);
                Mouse(v, "MouseUp", MouseButtons.Left, 100, y - 40);
                Bitmap bmp = Image(v);
                // For a pane 540 px wide, more than 486 pixels of the new border row must be
                // ForeColor, and fewer than 270 of the old row.
                Assert.True(Count(bmp, new Rectangle(0, y - 40, Pane(v, 0).Width, 1), S.ForeColor) > Pane(v, 0).Width * 9 / 10);
                Assert.True(Count(bmp, new Rectangle(0, y, Pane(v, 0).Width, 1), S.ForeColor) < Pane(v, 0).Width / 2);
            }
        }

        /// <summary>
        /// Index 2 is the MACD pane, the third of the diagram's Portions.
        /// </summary>
        internal static KLinePortion Portion(KLineView v, int i)
        {
            object diagram = typeof(KLineView).GetField("diagram", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(v);
            return ((KLinePortionCollection)diagram.GetType().GetProperty("Portions").GetValue(diagram, null))[i];
        }

        /// <summary>
        /// Walks the tree depth first and yields each parent before its children, so the dialog's
        /// nested inputs and buttons are found.
        /// </summary>
        static IEnumerable<Control> Controls(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control d in Controls(child))
                    yield return d;
            }
        }

        [Fact]
        public void TheCursorStaysOnTheBarsAndMovingPastTheViewScrollsIt()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = t.Open<KLineView>("K线图 StockCode=SH:600000");
                XYStatus xy = Status(v);
                // The view opens scrolled to offset 130. The cursor stays on bar 249 however many
                // times Right is pressed.
                Assert.Equal(130, xy.Offset);
                FinancialInfoTests.Key(v, Keys.Right);
                FinancialInfoTests.Key(v, Keys.Right);
                Assert.Equal(249, xy.Current);
                FinancialInfoTests.Key(v, Keys.Home);
                FinancialInfoTests.Key(v, Keys.Left);
                // Left from the first visible bar scrolls the view back one bar: offset, cursor
                // and End all drop by one.
                Assert.Equal(129, xy.Offset);
                Assert.Equal(129, xy.Current);
                Assert.Equal(248, xy.End);

                v.Periods = KLineDataPeriods.M60;
                // The sixty-minute period has only 4 bars, so the view starts at 0, ends at 3, and
                // Right stops on 3.
                Assert.Equal(0, xy.Offset);
                Assert.Equal(3, xy.End);
                FinancialInfoTests.Key(v, Keys.Right);
                Assert.Equal(3, xy.Current);
            }
        }

        static KLineData Bar(int date, float i)
        {
            // Each price is shifted by i, and the quantity is always 1. For example, i = 2 gives
            // open 12, close 13, high 22 and low 5.
            return new KLineData { TradeDate = date, OpenPx = 10 + i, LastPx = 11 + i, HighPx = 20 + i, LowPx = 5 + i, TradeQty = 1, TradeValue = 10 };
        }

        static void AssertBar(KLineData k, int date, float open, float close, float high, float low, float qty)
        {
            Assert.Equal(new object[] { date, open, close, high, low, qty }, new object[] { k.TradeDate, k.OpenPx, k.LastPx, k.HighPx, k.LowPx, k.TradeQty });
        }

        [Fact]
        public void WeeksMonthsAndSixtyMinutesAreBuiltFromTheirBarsOnly()
        {
            // Thu, Fri; Mon-Fri; Tue-Fri after a Monday holiday.
            int[] dates = { 20260129, 20260130, 20260202, 20260203, 20260204, 20260205, 20260206, 20260210, 20260211, 20260212, 20260213 };
            // Day i is Bar(date, i). Week 2 is days 2–6: open 12 (day 2's open), close 17 (day 6's
            // close), high 26, low 7, quantity 5. Each aggregate bar is dated on its last trading
            // day.
            KLineData[] days = dates.Select((d, i) => Bar(d, i)).ToArray();
            days[1].HighPx = 99;
            days[1].LowPx = 0.5f;

            KLineData[] weeks = KLineDataUtility.GetKLineData(days, KLineDataPeriods.Week);
            Assert.Equal(3, weeks.Length);
            AssertBar(weeks[0], 20260130, 10, 12, 99, 0.5f, 2);
            AssertBar(weeks[1], 20260206, 12, 17, 26, 7, 5);
            AssertBar(weeks[2], 20260213, 17, 21, 30, 12, 4);

            KLineData[] months = KLineDataUtility.GetKLineData(days, KLineDataPeriods.Month);
            Assert.Equal(2, months.Length);
            AssertBar(months[0], 20260130, 10, 12, 99, 0.5f, 2);
            // February is days 2–10: open 12, close 21, high 30, low 7, quantity 9. January's bar
            // keeps day 1's overridden extremes, 99 and 0.5.
            AssertBar(months[1], 20260213, 12, 21, 30, 7, 9);

            KLineData[] fives = Enumerable.Range(0, 48).Select(i =>
            {
                // Forty-eight five-minute bars: 24 ending 9:35 to 11:30 and 24 ending 13:05 to
                // 15:00, with the price equal to i.
                DateTime time = (i < 24 ? new DateTime(2026, 2, 13, 9, 35, 0) : new DateTime(2026, 2, 13, 13, 5, 0)).AddMinutes(5 * (i % 24));
                return new KLineData { TradeDate = 20260213, TradeTime = time.Hour * 100 + time.Minute, OpenPx = i, LastPx = i, HighPx = i + 0.5f, LowPx = i, TradeQty = 1 };
            }).ToArray();
            KLineData[] hours = KLineDataUtility.GetKLineData(fives, KLineDataPeriods.M60);
            Assert.Equal(new[] { 1030, 1130, 1400, 1500 }, hours.Select(k => k.TradeTime));
            // The 11:30 hour holds bars 12 to 23 (ending 10:35 to 11:30): open 12, close 23, high
            // 23.5, low 12, quantity 12.
            Assert.Equal(new object[] { 12f, 23f, 23.5f, 12f, 12f }, new object[] { hours[1].OpenPx, hours[1].LastPx, hours[1].HighPx, hours[1].LowPx, hours[1].TradeQty });
            // A last bar of less than 5 minutes closes the hour pending before it.
            KLineData[] open = fives.Take(47).Concat(new[] { new KLineData { TradeDate = 20260213, TradeTime = 1457, OpenPx = 47, LastPx = 47, HighPx = 47, LowPx = 47, TradeQty = 1 } }).ToArray();
            // The final hour takes the 14:57 time of its last bar instead of 1500.
            Assert.Equal(new[] { 1030, 1130, 1400, 1457 }, KLineDataUtility.GetKLineData(open, KLineDataPeriods.M60).Select(k => k.TradeTime));
        }

        /// <summary>
        /// Serves fixed history data. The other members throw, so a test fails if Calculate uses
        /// them.
        /// </summary>
        class Bars : IRealTimeDataMgr
        {
            public HistoryKData Data;
            public HistoryKData CurrentBaseQuoteData { get { return Data; } }
            public HistoryKData GetCurrentQuoteData() { return Data; }
            public RealTimeData GetCurrentQuoteLatestData() { throw new NotSupportedException(); }
            public HistoryKData GetSpecifiedQuoteData(BRITEZA.IndexCenterCore.Common.StockInfo info) { throw new NotSupportedException(); }
        }

        [Fact]
        public void APaneComputesItsIndicatorWithTheStoredParametersWhenTheyFit()
        {
            // Forty bars whose closes cycle 11 to 17 (i % 7), all with the same date.
            Bars bars = new Bars { Data = new HistoryKData { Data = Enumerable.Range(0, 40).Select(i => Bar(20260101, i % 7)).ToArray() } };
            FieldInfo field = typeof(KLinePortion).GetField("result", BindingFlags.Instance | BindingFlags.NonPublic);
            // This view is created outside the host and serves only as the panes' owner.
            using (KLineView v = new KLineView())
            {
                try
                {
                    KLinePortion ma = new KLinePortion(v) { IdxName = "MA" };
                    IDXUtility.SetParms("MA", new List<float> { 3, 6, 9, 12 });
                    ma.Calculate(bars);
                    OutputLines ma3 = ((IndexResultSet)field.GetValue(ma)).Lines[0];
                    Assert.Equal("MA3", ma3.Name);
                    Assert.True(float.IsNaN(ma3.CurrentValues[1]));
                    // MA3 is NaN until three bars exist. At index 2 it averages the closes 11, 12
                    // and 13, giving 12.
                    Assert.Equal((11 + 12 + 13) / 3f, ma3.CurrentValues[2], 4);

                    KLinePortion other = new KLinePortion(v) { IdxName = "MA" };
                    IDXUtility.SetParms("MA", new List<float> { 3 });
                    other.Calculate(bars);
                    // A single stored value does not fit MA's four lines, so the pane falls back
                    // to MA5.
                    Assert.Equal("MA5", ((IndexResultSet)field.GetValue(other)).Lines[0].Name);

                    KLinePortion macd = new KLinePortion(v) { IdxName = "MACD" };
                    macd.Calculate(bars);
                    List<OutputLines> lines = ((IndexResultSet)field.GetValue(macd)).Lines;
                    Assert.Equal(0, lines[0].CurrentValues[0]);
                    // DIF starts at 0, and the third line at bar 30 is twice DIF minus DEA.
                    Assert.Equal(2 * (lines[0].CurrentValues[30] - lines[1].CurrentValues[30]), lines[2].CurrentValues[30], 5);
                }
                finally
                {
                    IDXUtility.SetParms("MA", new List<float> { 5, 10, 20, 60 });
                }
            }
        }
    }
}
