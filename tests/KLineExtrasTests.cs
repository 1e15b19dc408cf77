/*
 * Tests the K-line view's extra features: ex-rights adjustment and its markers, news mines,
 * strategy signals, overlays, the basis pane of an index future, range statistics and the
 * indicator labels. The helpers reach private state by reflection. They find a bar's x with
 * XYUtility from the chart's XYStatus and bounds, so pixel checks land on the bar under test.
 * Pixel checks count colours within a margin, because drawing is smoothed. Settings changed by a
 * test, such as renames, switches or saved files, are put back in finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BRITEZA.CoreManagement;
using BRITEZA.IndexCenterCore.Common;
using BRITEZA.RENRILIN.AddIns;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.Entity;
using ToolCenter.Common;
using Xunit;

namespace Tests
{
    public class KLineExtrasTests
    {
        /// <summary>
        /// Taken from KLineTests so both test classes compare against the same Style.
        /// </summary>
        static readonly Style S = KLineTests.S;
        /// <summary>
        /// The Temp folder beside the program. The indicator tests delete the files they write
        /// under it.
        /// </summary>
        static readonly string Temp = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");

        /// <summary>A field or property of any access, looked up from the object's type down to its bases.</summary>
        static object Get(object o, string name)
        {
            // DeclaredOnly limits each lookup to one type. The loop therefore finds the most
            // derived member first, and it still reaches private members of base classes, which a
            // lookup on the derived type does not return.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo f = t.GetField(name, any);
                if (f != null)
                    return f.GetValue(o);
                PropertyInfo p = t.GetProperty(name, any);
                if (p != null)
                    return p.GetValue(o, null);
            }
            // Reached only when no type in the chain has the member. The exception names the
            // runtime type.
            throw new MissingMemberException(o.GetType().Name, name);
        }

        static object Diagram(KLineView v) { return Get(v, "diagram"); }
        /// <summary>
        /// PeriodData holds the bars the diagram draws after any adjustment. Comparing it before
        /// and after a menu choice shows the adjustment.
        /// </summary>
        static KLineData[] Bars(KLineView v) { return (KLineData[])Get(Diagram(v), "PeriodData"); }

        /// <summary>The x of the bar of that date on the chart now.</summary>
        static int X(KLineView v, int date)
        {
            XYStatus xy = KLineTests.Status(v);
            // The bar's index in PeriodData, the visible count N, the first visible index Offset
            // and the diagram bounds together give the bar's x.
            return XYUtility.GetX(Array.FindIndex(Bars(v), k => k.TradeDate == date), xy.N, xy.Offset, (RectangleF)Get(Diagram(v), "Bounds"));
        }

        /// <summary>The chart's image with its active objects (cursor, tips, boxes) painted over it.</summary>
        static Bitmap Active(KLineView v)
        {
            Bitmap bmp = KLineTests.Image(v);
            using (Graphics g = Graphics.FromImage(bmp))
                typeof(KLineView).GetMethod("OnDrawActiveObjects", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, new object[] { g, new Action<Rectangle>(r => { }) });
            return bmp;
        }

        /// <summary>The pixels in r near the colour (text is drawn smoothed).</summary>
        static int Like(Bitmap bmp, Rectangle r, Color c)
        {
            int n = 0;
            for (int y = r.Top; y < r.Bottom; y++)
                for (int x = r.Left; x < r.Right; x++)
                {
                    Color p = bmp.GetPixel(x, y);
                    // Each channel must be within 60 of the target. For pure red, a pixel (230,
                    // 40, 40) counts, but (180, 0, 0) does not, since 255 − 180 = 75.
                    if (Math.Abs(p.R - c.R) < 60 && Math.Abs(p.G - c.G) < 60 && Math.Abs(p.B - c.B) < 60)
                        n++;
                }
            return n;
        }

        static void Until(Func<bool> done)
        {
            // Polls up to 250 times with 20 ms sleeps, about five seconds. It returns without
            // failing, so callers assert afterwards.
            for (int i = 0; i < 250 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        static void Click(Control c)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });
            // Pumping after the click lets the messages the handlers post run before the test
            // checks.
            Application.DoEvents();
        }

        [Fact]
        public void TheExRightsMenuAdjustsTheBarsAndColoursTheMarkersWhoseHoverClaimsTheTip()
        {
            using (TestHost t = new TestHost())
            {
                try
                {
                    KLineView v = t.Open<KLineView>("K线图 StockCode=SH:600000");
                    KLineData[] raw = Bars(v);
                    // ex is the index of the bar on the last ex-date, and x is its column.
                    int ex = Array.FindIndex(raw, k => k.TradeDate == 20261015), x = X(v, 20261015);
                    int bottom = (int)KLineTests.Portion(v, 0).Portion.Bounds.Bottom;
                    // A box 25 wide centred on the bar, 12 high, resting on the bottom of the main
                    // pane.
                    Rectangle marker = new Rectangle(x - 12, bottom - 12, 25, 12);
                    // Unadjusted, the marker is grey.
                    Assert.True(KLineTests.Count(KLineTests.Image(v), marker, Color.Gray) > 30);

                    KLineTests.Menu(v, "复权处理", "前复权");
                    KLineData[] forward = Bars(v);
                    // Forward adjustment divides the bar before the ex-date by 1.2 and leaves the
                    // ex-date bar itself as it was.
                    Assert.Equal(raw[ex - 1].LastPx / 1.2f, forward[ex - 1].LastPx, 4);
                    Assert.Equal(raw[ex].LastPx, forward[ex].LastPx);
                    Bitmap bmp = KLineTests.Image(v);
                    Assert.Equal(0, KLineTests.Count(bmp, marker, Color.Gray));
                    // Once forward-adjusted, the marker is red instead of grey.
                    Assert.True(KLineTests.Count(bmp, marker, Color.Red) > 30);
                    // The move is sent twice to the same point before the status is read.
                    KLineTests.Mouse(v, "MouseMove", MouseButtons.None, x + 3, bottom - 8);
                    KLineTests.Mouse(v, "MouseMove", MouseButtons.None, x + 3, bottom - 8);
                    Assert.Equal(ActionStatus.BonusPointHover, v.ActionStatus);

                    KLineTests.Menu(v, "复权处理", "后复权");
                    KLineData[] backward = Bars(v);
                    // Bars from the last ex-date on go back through it, then through the one before.
                    Assert.Equal(raw[ex].LastPx * 1.2f + 0.32f, backward[ex].LastPx, 4);
                    // Bar ex−1 lies after only the earlier ex-date, so it gets just the +0.32. A
                    // raw close of 10 becomes 10.32 there, and 10 × 1.2 + 0.32 = 12.32 at bar ex.
                    Assert.Equal(raw[ex - 1].LastPx + 0.32f, backward[ex - 1].LastPx, 4);
                    // The left 14 pixels of the marker box are green under backward adjustment.
                    Assert.True(KLineTests.Count(KLineTests.Image(v), new Rectangle(x - 12, bottom - 12, 14, 12), Color.Green) > 30);
                }
                finally
                {
                    // Resets BonusStatus to 0 so later charts open unadjusted.
                    DataConfig.SetValue("BonusStatus", "0");
                }
            }
        }

        static KLineData Day(int date)
        {
            // Flat bars at 10 with volume 100 make each adjustment show as a plain number.
            return new KLineData { TradeDate = date, OpenPx = 10, HighPx = 10, LowPx = 10, LastPx = 10, TradeQty = 100 };
        }

        [Fact]
        public void ForwardAdjustmentTakesEarlierBarsThroughEachExDateInTurnAndBackwardUndoesTheLatestFirst()
        {
            // The second ex-date is a Saturday: it applies from the Monday on.
            KLineData[] kd = new[] { 20260105, 20260106, 20260107, 20260108, 20260109, 20260112 }.Select(Day).ToArray();
            StockBonus sb = new StockBonus();
            sb.Items.Add(new StockBonusItem { ExDate = 20260106, Bonus = 0.5f, HandselRatio = 3, ConvertRatio = 2 });
            sb.Items.Add(new StockBonusItem { ExDate = 20260110, MixPrice = 5, MixRatio = 2 });
            Func<KLineData[], float[]> last = bars => bars.Select(k => k.LastPx).ToArray();

            // A mode of 0 returns the very same array, not a copy.
            Assert.Same(kd, KLineDataUtility.GetKLineData(kd, sb, 0));
            KLineData[] forward = KLineDataUtility.GetKLineData(kd, sb, int.MaxValue);
            // Bar 0 goes through the first item, (10 − 0.5) / 1.5 = 6.333, then through the
            // second, (6.333 + 5 × 0.2) / 1.2 = 6.111. Bars 1 to 4 go through the second only, 11
            // / 1.2 = 9.167. The Monday bar stays at 10.
            Assert.Equal(new[] { ((10 - 0.5f) / 1.5f + 1) / 1.2f, 11 / 1.2f, 11 / 1.2f, 11 / 1.2f, 11 / 1.2f, 10 }, last(forward), new Near());
            // Volume is scaled the opposite way by the same factors: 100 × 1.5 × 1.2 = 180.
            Assert.Equal(180, forward[0].TradeQty, 3);
            // Anchored at the first marker (bar 1): only that item.
            Assert.Equal(new[] { (10 - 0.5f) / 1.5f, 10, 10, 10, 10, 10 }, last(KLineDataUtility.GetKLineData(kd, sb, 2)), new Near());

            // Negative values adjust backward. The Monday bar undoes the second item, 10 × 1.2 − 1
            // = 11, then the first, 11 × 1.5 + 0.5 = 17. Bars 1 to 4 undo only the first, 10 × 1.5
            // + 0.5 = 15.5.
            Assert.Equal(new[] { 10, 15.5f, 15.5f, 15.5f, 15.5f, (10 * 1.2f - 1) * 1.5f + 0.5f }, last(KLineDataUtility.GetKLineData(kd, sb, -1)), new Near());
            // Anchored at the second marker (bar 4, the last bar before the Saturday): only that item.
            Assert.Equal(new[] { 10, 10, 10, 10, 10, 10 * 1.2f - 1 }, last(KLineDataUtility.GetKLineData(kd, sb, -5)), new Near());

            // An ex-date after the last bar adjusts no bar.
            sb.Items.Add(new StockBonusItem { ExDate = 20260120, Bonus = 1 });
            // Compared against the forward result computed before the item was added.
            Assert.Equal(last(forward), last(KLineDataUtility.GetKLineData(kd, sb, int.MaxValue)), new Near());
        }

        /// <summary>
        /// Treats floats within 0.001 as equal, which absorbs rounding in the chained divisions.
        /// GetHashCode returns 0 for every value, so equal-but-different floats always reach
        /// Equals.
        /// </summary>
        class Near : IEqualityComparer<float>
        {
            public bool Equals(float a, float b) { return Math.Abs(a - b) < 1e-3; }
            public int GetHashCode(float f) { return 0; }
        }

        [Fact]
        public void NewsMinesMarkTheDaysOfTheItemsListTheirTitlesOpenTheReaderAndFollowItsSwitches()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = t.Open<KLineView>("K线图 StockCode=SH:600000");
                // diagramList holds the chart's diagrams. The news mine is picked out by its
                // runtime type name.
                object mine = ((IEnumerable)Get(Diagram(v), "diagramList")).Cast<object>().First(d => d.GetType().Name == "NewsMineDiagram");
                Assert.True(((System.Windows.Forms.Timer)Get(mine, "timer")).Enabled);
                // A diamond is counted as red pixels in a 9×9 square around the bar's x, 36 pixels
                // from the top.
                Func<int, int> diamond = date => KLineTests.Count(KLineTests.Image(v), new Rectangle(X(v, date) - 4, 36, 9, 9), Color.Red);
                Until(() => diamond(20261118) > 20);
                Assert.True(diamond(20261118) > 20 && diamond(20261030) > 20 && diamond(20261202) > 20);
                // The item of Saturday 20261017 has no bar.
                Assert.Equal(0, diamond(20261016));

                int x = X(v, 20261118);
                KLineTests.Mouse(v, "MouseMove", MouseButtons.None, x, 40);
                // The tip is 250 wide at y 60. It sits right of the cursor in the left half of the
                // chart and left of it in the right half, and must be mostly white.
                Rectangle tip = new Rectangle(x < v.Width / 2 ? x + 10 : x - 260, 60, 250, 15);
                Assert.True(KLineTests.Count(Active(v), tip, Color.White) > 1000);
                // The double-click opens exactly one reader window with that day's item selected
                // in its list.
                KLineTests.Mouse(v, "MouseDoubleClick", MouseButtons.Left, x, 40);
                using (NewsMineView reader = Application.OpenForms.OfType<NewsMineView>().Single())
                {
                    Assert.EndsWith("董事会决议公告", (string)reader.Controls.OfType<ListBox>().Single().SelectedItem);
                    try
                    {
                        // Unchecking the box titled 新闻 removes that category's diamond from its
                        // day, while another day keeps its own.
                        reader.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<CheckBox>().Single(c => c.Text == "新闻").Checked = false;
                        Until(() => diamond(20261118) == 0);
                        Assert.Equal(0, diamond(20261118));
                        Assert.True(diamond(20261030) > 20);
                    }
                    finally
                    {
                        // The switch is turned back on whether or not the checks pass.
                        ClassicNewsMineManage.Switch(ClassicNewsMineType.XinWen, true);
                    }
                }

                // Zoomed out, a diamond reaches over the bar before, which has no item: a double-click there opens nothing.
                Until(() => diamond(20261118) > 20);
                FinancialInfoTests.Key(v, Keys.Down);
                FinancialInfoTests.Key(v, Keys.Down);
                // After two Down keys zoom out, 3 pixels left of the marked bar lies over the bar
                // before it, yet still inside the diamond.
                x = X(v, 20261118) - 3;
                KLineTests.Mouse(v, "MouseMove", MouseButtons.None, x, 40);
                Active(v);
                KLineTests.Mouse(v, "MouseDoubleClick", MouseButtons.Left, x, 40);
                Assert.Empty(Application.OpenForms.OfType<NewsMineView>());

                // A security the client doesn't know yet, from a linked view, has no items.
                PriceDetailView prices = t.Open<PriceDetailView>("价量明细 StockCode=SH:600000");
                // The chart follows the linked code, and the whole mine row, 9 high at y 36, must
                // have no red.
                prices.StockCode = new StockCode(ExchangeType.SZ, "300999");
                Application.DoEvents();
                Assert.Equal(prices.StockCode, v.StockCode);
                Assert.Equal(0, KLineTests.Count(KLineTests.Image(v), new Rectangle(0, 36, v.Width, 9), Color.Red));
            }
        }

        [Fact]
        public void TheStrategyMenuPutsTheSignalsInViewOnTheMainPaneAndAStrategyUpdateRecomputesIt()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = t.Open<KLineView>("K线图 StockCode=SH:600000");
                KLinePortion main = KLineTests.Portion(v, 0);
                // The menu item toggles the strategy: it is added here and removed by the same
                // item at the end.
                KLineTests.Menu(v, "策略", "均线金叉");
                KLineTests.Image(v);
                object entity = ((IEnumerable)Get(main, "strategy")).Cast<object>().Single();
                StrategyResult result = (StrategyResult)Get(entity, "Result");
                // Every buyer date together with its dependent seller dates, flattened into one
                // list of long date-times.
                List<long> dates = result.SelectedDates.BuyerDates.SelectMany(b => new[] { b.BuyerDate }.Concat(b.DependentSellerDates.Select(s => s.date))).ToList();
                KLineData[] kd = Bars(v);
                XYStatus xy = KLineTests.Status(v);
                RectangleF bounds = (RectangleF)Get(Diagram(v), "Bounds");
                float w = bounds.Width / xy.N;
                // Indices of the visible bars, Offset to End inclusive, whose date is a signal. At
                // least one signal must be in view, but not all of them.
                int[] shown = Enumerable.Range(xy.Offset, xy.End - xy.Offset + 1).Where(i => dates.Contains(kd[i].GetLongDateTime())).ToArray();
                Assert.True(shown.Length > 0 && shown.Length < dates.Count);
                PointF[] icons = ((GraphicsPath)Get(entity, "Path")).PathPoints;
                // Path holds four points per icon. The first point of each icon is at the bar's x,
                // less a third of the bar width, plus one. With bars 9 wide at x 100 that is 100 −
                // 3 + 1 = 98.
                Assert.Equal(shown.Select(i => XYUtility.GetX(i, xy.N, xy.Offset, bounds) - w / 3 + 1), Enumerable.Range(0, icons.Length / 4).Select(r => icons[4 * r].X), new Near());
                Assert.False(((RectangleF)Get(entity, "TitleBounds")).IsEmpty);

                try
                {
                    // Renaming in Logic renames the strategy in the pane and keeps a result. The
                    // finally renames it back so the menu item matches again.
                    Logic.Rename(GroupType.Strategy, "均线金叉", "金叉买入");
                    Assert.True(main.ContainStrategy("金叉买入") && !main.ContainStrategy("均线金叉"));
                    Assert.NotNull(Get(((IEnumerable)Get(main, "strategy")).Cast<object>().Single(), "Result"));
                }
                finally
                {
                    Logic.Rename(GroupType.Strategy, "金叉买入", "均线金叉");
                }
                KLineTests.Menu(v, "策略", "均线金叉");
                Assert.False(main.ContainStrategy("均线金叉"));
            }
        }

        [Fact]
        public void TheIndexAndAnotherSecurityAreOverlaidFromTheFirstOpenInViewOnAPercentAxisAndRemoved()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = t.Open<KLineView>("K线图 StockCode=SH:600000");
                object addons = Get(Diagram(v), "Addons");
                // The left half of the top 20 rows holds the overlay legends. Before any overlay,
                // nothing there is near the second custom colour.
                Rectangle header = new Rectangle(0, 0, v.Width / 2, 20);
                Assert.Equal(0, Like(KLineTests.Image(v), header, S.DefineColors[1]));
                // Each overlay item toggles: these clicks add the index and a second security, and
                // the same two clicks later remove them.
                KLineTests.Menu(v, "叠加", "大盘指数");
                KLineTests.Menu(v, "叠加", "招商银行");
                Bitmap bmp = KLineTests.Image(v);
                Assert.Equal(2, Get(addons, "Count"));
                // Overlays switch the axis to percentages.
                Assert.Equal(CoordinateType.Percent, Get(Diagram(v), "CoordinateType"));
                Assert.True(Like(bmp, header, S.DefineColors[1]) > 20 && Like(bmp, header, S.DefineColors[2]) > 20);

                // The index is drawn from the chart's first open in view, moving by its own percentages.
                KLineData[] kd = Bars(v), index = StockDA.Load<KLineData>(new StockCode(ExchangeType.SH, "000001"));
                // j is the index bar on the date of the chart's first visible bar.
                int offset = KLineTests.Status(v).Offset, j = Array.FindIndex(index, k => k.TradeDate == kd[offset].TradeDate);
                List<KLineData> drawn = (List<KLineData>)Get(addons, "idxData");
                Assert.Equal(kd[offset].OpenPx, drawn[0].OpenPx, 3);
                // The overlay starts at the chart's first visible open, then follows its own
                // ratios. If the index opens at 3000 and closes at 3030 ten bars later, a chart
                // open of 10 puts bar 10 at 10.1.
                Assert.Equal(index[j + 10].LastPx / index[j].OpenPx * kd[offset].OpenPx, drawn[10].LastPx, 3);

                KLineTests.Menu(v, "叠加", "大盘指数");
                KLineTests.Menu(v, "叠加", "招商银行");
                Assert.Equal(0, Get(addons, "Count"));
            }
        }

        [Fact]
        public void TheBasisPaneOfAnIndexFutureShowsFuturesLessTheCsi300AndZoomsWithTheChart()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = t.Open<KLineView>("K线图 StockCode=GZQH:IF2612");
                KLineTests.Image(v);
                // The basis pane is a child control of the chart, shown for an index future and
                // placed below the fourth portion.
                PriceDifference pane = v.Controls.OfType<PriceDifference>().Single();
                Assert.True(pane.Visible);
                Assert.True(KLineTests.Portion(v, 3).Portion.Bounds.Bottom <= pane.Top + 1);

                XYStatus xy = (XYStatus)Get(pane, "xyStatus");
                KLineData[] future = StockDA.Load<KLineData>(v.StockCode), index = StockDA.Load<KLineData>(new StockCode(ExchangeType.SZ, "399300"));
                // The futures bars and the SZ 399300 index bars are aligned by date from the
                // pane's first visible bar.
                int loc = Array.FindIndex(index, k => k.TradeDate == future[xy.Offset].TradeDate);
                float[] basis = Enumerable.Range(0, xy.N).Select(i => future[xy.Offset + i].LastPx - index[loc + i].LastPx).ToArray();
                Bitmap bmp = (Bitmap)Get(pane, "cacheImage");
                // Each bar is (Width − 60) / N wide, and a gap is checked at its bar's centre, (i
                // + 0.5) × unit.
                float unit = (pane.Width - 60f) / xy.N;
                // full is 80% of half the height. A height of 200 gives centre 100 and full 80, so
                // the largest gap reaches y 20 and the smallest y 180.
                int centre = pane.Height / 2, full = pane.Height * 80 / 100 / 2;
                // The widest gaps each way reach 80% of the half height: up for futures over the index, down below it.
                int up = (int)((Array.IndexOf(basis, basis.Max()) + 0.5f) * unit), down = (int)((Array.IndexOf(basis, basis.Min()) + 0.5f) * unit);
                // Gaps with the futures above the index are drawn up in DownColor, and gaps below
                // it down in UpColor. The row 3 pixels past the reach must stay empty.
                Assert.True(Like(bmp, new Rectangle(up - 1, centre - full + 2, 3, 1), S.DownColor) > 0);
                Assert.Equal(0, Like(bmp, new Rectangle(up - 1, centre - full - 3, 3, 1), S.DownColor));
                Assert.True(Like(bmp, new Rectangle(down - 1, centre + full - 2, 3, 1), S.UpColor) > 0);

                // The pane takes no focus from the chart, whose keys zoom both.
                v.Focus();
                Application.DoEvents();
                Assert.True(v.Focused);
                // Up on the focused chart zooms the pane too, and both end at an N of 80.
                FinancialInfoTests.Key(v, Keys.Up);
                Assert.Equal(KLineTests.Status(v).N, xy.N);
                Assert.Equal(80, xy.N);

                // A plain stock hides the pane.
                v.StockCode = new StockCode(ExchangeType.SH, "600000");
                KLineTests.Image(v);
                Assert.False(pane.Visible);
            }
        }

        [Fact]
        public void ARangeDraggedAfterTheMenuShowsItsStatisticsBox()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = t.Open<KLineView>("K线图 StockCode=SH:600000");
                XYStatus xy = KLineTests.Status(v);
                RectangleF bounds = (RectangleF)Get(Diagram(v), "Bounds");
                // x1 and x2 are the 11th and 31st visible bars.
                int x1 = XYUtility.GetX(xy.Offset + 10, xy.N, xy.Offset, bounds), x2 = XYUtility.GetX(xy.Offset + 30, xy.N, xy.Offset, bounds);
                // The menu only arms range mode. The drag that follows sets the range and returns
                // the status to None.
                KLineTests.Menu(v, "区间统计");
                Assert.Equal(ActionStatus.ZoneStat, v.ActionStatus);
                KLineTests.Mouse(v, "MouseDown", MouseButtons.Left, x1, 200);
                KLineTests.Mouse(v, "MouseMove", MouseButtons.None, x2, 200);
                KLineTests.Mouse(v, "MouseUp", MouseButtons.Left, x2, 200);
                Assert.Equal(ActionStatus.None, v.ActionStatus);
                object zone = ((IEnumerable)Get(Diagram(v), "activeDiagramList")).Cast<object>().First(d => d.GetType().Name == "ZoneStatDiagram");
                Assert.Equal(new[] { xy.Offset + 10, xy.Offset + 30 }, new[] { (int)Get(zone, "start"), (int)Get(zone, "end") });
                // The box sits half a bar plus 4 pixels right of the end bar and two rows below
                // the top of the bounds. It is 200 wide and 7 rows high, one row per line of
                // statistics.
                Rectangle box = new Rectangle(x2 + (int)(bounds.Width / xy.N / 2) + 4, (int)bounds.Y + 2 * S.RowHeight, 200, 7 * S.RowHeight);
                Assert.True(Like(Active(v), box, S.TitleColor) > 300);
            }
        }

        [Fact]
        public void RangeStatisticsTakeThePreviousCloseAsTheBaseOrTheFirstOpenAtTheStart()
        {
            KLineData[] kd =
            {
                new KLineData { TradeDate = 20260105, OpenPx = 10, HighPx = 12, LowPx = 9, LastPx = 11, TradeQty = 100, TradeValue = 1000 },
                new KLineData { TradeDate = 20260106, OpenPx = 11, HighPx = 15, LowPx = 10.5f, LastPx = 14, TradeQty = 200, TradeValue = 3000 },
                new KLineData { TradeDate = 20260107, OpenPx = 14, HighPx = 14.5f, LowPx = 8, LastPx = 12.6f, TradeQty = 300, TradeValue = 3600 },
            };
            // Statistics is a private static method taking the bars and an inclusive start and end
            // index.
            MethodInfo statistics = typeof(KLineView).Assembly.GetType("BRITEZA.RENRILIN.AddIns.ZoneStatDiagram").GetMethod("Statistics", BindingFlags.Static | BindingFlags.NonPublic);
            // Bars 1 to 2: open 11, close 12.6. The base is the previous close of 11, giving a
            // change of 1.6, or 14.55%. The amplitude is (15 − 8) / 11 = 63.64%. Volume is 200 +
            // 300 = 500, and value 3000 + 3600 = 6600, shown as 0.66万.
            Assert.Equal(new[] { "2026-01-06～2026-01-07(2)", "开盘 11.00  收盘 12.60", "最高 15.00  最低 8.00", "涨跌 1.60  涨幅 14.55%", "振幅 63.64%", "成交量 500", "成交额 0.66万" },
                (string[])statistics.Invoke(null, new object[] { kd, 1, 2 }));
            // Bar 0 has no previous close, so its own open of 10 is the base: change 11 − 10 = 1,
            // 10%, and amplitude (12 − 9) / 10 = 30%.
            string[] first = (string[])statistics.Invoke(null, new object[] { kd, 0, 0 });
            Assert.Equal(new[] { "涨跌 1.00  涨幅 10.00%", "振幅 30.00%" }, first.Skip(3).Take(2));
        }

        [Fact]
        public void TheIndicatorLabelsSetTheSelectedPanesIndicatorAndTheNextChartStartsWithThePanes()
        {
            // The panes' indicators are saved here. The file is deleted in the finally so later
            // charts start from the defaults.
            string saved = Path.Combine(Temp, "DefaultIndex", "CurrentIndex.xml");
            using (TestHost t = new TestHost())
            {
                try
                {
                    KLineView v = t.Open<KLineView>("K线图 StockCode=SH:600000");
                    // The visible labels, ordered left to right.
                    Label[] labels = v.Controls.OfType<Label>().Where(l => l.Visible).OrderBy(l => l.Left).ToArray();
                    Assert.Equal(new[] { "MA", "VOL", "MACD", "决策生命线" }, labels.Select(l => l.Text));
                    // A click 30 pixels into the fourth pane selects it. The label click then sets
                    // that pane's indicator and turns the label white.
                    KLineTests.Mouse(v, "MouseClick", MouseButtons.Left, 5, KLineTests.Pane(v, 3).Top + 30);
                    Click(labels[2]);
                    Assert.Equal("MACD", KLineTests.Portion(v, 3).IdxName);
                    Assert.Equal("DIF", ((IndexResultSet)Get(KLineTests.Portion(v, 3), "result")).Lines[0].Name);
                    Assert.Equal(Color.White, labels[2].ForeColor);
                    // The main pane takes only indicators drawn with the candles.
                    KLineTests.Mouse(v, "MouseClick", MouseButtons.Left, 5, KLineTests.Pane(v, 0).Top + 30);
                    Click(labels[1]);
                    // VOL is not taken by the main pane, which keeps MA.
                    Assert.Equal("MA", KLineTests.Portion(v, 0).IdxName);

                    KLineView next = t.Open<KLineView>("K线图 StockCode=SH:600036");
                    // The next chart starts with the saved panes, the fourth now MACD.
                    Assert.Equal(new[] { "MA", "VOL", "MACD", "MACD" }, Enumerable.Range(0, 4).Select(i => KLineTests.Portion(next, i).IdxName));
                }
                finally
                {
                    File.Delete(saved);
                }
            }
        }

        [Fact]
        public void AnIndicatorUpdateRenamesAndRecomputesThePanesUsingItAndTheirLabel()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = t.Open<KLineView>("K线图 StockCode=SH:600000");
                // The third portion shows MACD.
                KLinePortion macd = KLineTests.Portion(v, 2);
                object before = Get(macd, "result");
                try
                {
                    Logic.Rename(GroupType.KLine, "MACD", "MACD2");
                    Assert.Equal("MACD2", macd.IdxName);
                    // The rename replaces the result with a new object, and the result's first
                    // line keeps its name.
                    Assert.NotSame(before, Get(macd, "result"));
                    Assert.Equal("DIF", ((IndexResultSet)Get(macd, "result")).Lines[0].Name);
                    Assert.Contains("MACD2", v.Controls.OfType<Label>().Select(l => l.Text));
                }
                finally
                {
                    Logic.Rename(GroupType.KLine, "MACD2", "MACD");
                    // Besides renaming back, the MACD2.xml left under IndexConfig is deleted.
                    File.Delete(Path.Combine(Temp, "IndexConfig", "MACD2.xml"));
                }
                Assert.Equal("MACD", macd.IdxName);
            }
        }
    }
}
