/*
 * Drives the price table view through a TestHost: it opens the view from a document string, reads
 * the diagram's row numbers and the scroll bar by reflection, and feeds it keys, wheel turns and
 * clicks through the protected Control handlers. Expected counts and sums come from the tick files
 * that PriceDetailTests reads, with the price in column 1 and the volume in column 2. What is
 * drawn is checked by counting bands of a style colour in the image TestHost draws again.
 * Scrolling sets the window height before opening, because the number of rows the table holds
 * follows the window's height.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.AddIns;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.Entity;
using Xunit;

namespace Tests
{
    public class PriceViewTests
    {
        /// <summary>
        /// Reads a private instance field by reflection. With a wrong name, GetField returns null
        /// and GetValue then throws NullReferenceException.
        /// </summary>
        static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>A row number of the view's diagram: Count, MaxRowNum, StartIndex, EndIndex or CurrentIndex.</summary>
        static int Row(Control view, string name)
        {
            object diagram = Field(view, "diagram");
            return (int)diagram.GetType().GetProperty(name).GetValue(diagram, null);
        }

        static ScrollBar Bar(Control view)
        {
            return (ScrollBar)Field(view, "vScrollBarPrice");
        }

        /// <summary>
        /// Calls the protected OnMouseWheel directly, so no focus or message loop is needed. In
        /// these tests a delta of 120 moves StartIndex up one row and -120 moves it down one.
        /// </summary>
        static void Wheel(Control view, int delta)
        {
            typeof(Control).GetMethod("OnMouseWheel", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new object[] { new MouseEventArgs(MouseButtons.None, 0, 10, 10, delta) });
        }

        /// <summary>
        /// Left click at x 10. In the tests below, y is laid out as a 5-pixel top margin, then a
        /// header row, then one row for each price.
        /// </summary>
        static void Click(Control view, int y)
        {
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, y, 0) });
        }

        /// <summary>
        /// Copies a full-width strip of height pixels starting at y, so the table and the summary
        /// below it can be checked apart.
        /// </summary>
        static Bitmap Crop(Bitmap bmp, int y, int height)
        {
            return bmp.Clone(new Rectangle(0, y, bmp.Width, height), PixelFormat.Format32bppArgb);
        }

        /// <summary>SH:600000 in a window too low for its prices, shown from the first, which is marked.</summary>
        static PriceView Scrolling(TestHost t)
        {
            t.Window.Height = 400;
            PriceView view = t.Open<PriceView>("F1价量明细 StockCode=SH:600000");
            // There are more than two screens of prices, so after one page down the screen still
            // starts before the last page: count > 2 * max means max < count - max.
            Assert.True(Row(view, "Count") > 2 * Row(view, "MaxRowNum"));
            // Both the first row shown and the marked row are expected at 0.
            Assert.Equal(0, Row(view, "StartIndex") + Row(view, "CurrentIndex"));
            return view;
        }

        [Fact]
        public void ShowsEveryPriceHighestFirstAndTheScrollBarWhenTheyExceedThePanel()
        {
            using (TestHost t = new TestHost())
            {
                PriceView view = t.Open<PriceView>("F1价量明细 StockCode=SH:600000");
                Style style = new Style();
                List<string[]> ticks = PriceDetailTests.Ticks("SH600000");
                PriceDetailItem[] rows = (PriceDetailItem[])PriceDetailTests.Data(view);
                // One row for each distinct price among the ticks. The volumes of all ticks at a
                // price add into its row, so the totals match.
                Assert.Equal(ticks.Select(r => r[1]).Distinct().Count(), rows.Length);
                Assert.Equal(rows.Select(r => r.Price).OrderByDescending(p => p), rows.Select(r => r.Price));
                Assert.Equal(ticks.Sum(r => PriceDetailTests.F(r[2])), rows.Sum(r => r.Volumn));
                // The header, then one row a price: all fit, no scroll bar.
                Assert.True(rows.Length <= Row(view, "MaxRowNum"));
                Assert.Equal(1, TestHost.CountBands(TestHost.Image(view), style.TitleColor));
                // Each row draws one band in TagColor, so the band count is the number of rows
                // drawn.
                Assert.Equal(rows.Length, TestHost.CountBands(TestHost.Image(view), style.TagColor));
                Assert.False(Bar(view).Visible);
                // With every row on screen there is nothing to scroll, so a turn down leaves the
                // first row at 0.
                Wheel(view, -120);
                Assert.Equal(0, Row(view, "StartIndex"));

                t.Window.Height = 400;
                // Lets the resize be handled before the next draw, so MaxRowNum and the scroll bar
                // follow the new height.
                Application.DoEvents();
                Assert.Equal(Row(view, "MaxRowNum"), TestHost.CountBands(TestHost.Image(view), style.TagColor));
                Assert.True(Bar(view).Visible);
                // The bar's value is the first row shown, so its range ends where the last screen
                // starts: 30 prices in 12 rows give a maximum of 18.
                Assert.Equal(rows.Length - Row(view, "MaxRowNum"), Bar(view).Maximum);
            }
        }

        [Fact]
        public void APreciousMetalGetsItsPricesAndTheTradeSummaryInTheBottom200Pixels()
        {
            using (TestHost t = new TestHost())
            {
                PriceView view = t.Open<PriceView>("F1价量明细 StockCode=gzh:AU9999");
                Style style = new Style();
                List<string[]> ticks = PriceDetailTests.Ticks("GZQHAU9999");
                PriceDetailItem_GZQH[] rows = (PriceDetailItem_GZQH[])PriceDetailTests.Data(view);
                Assert.Equal(ticks.Select(r => r[1]).Distinct().Count(), rows.Length);
                Assert.Equal(rows.Select(r => r.Price).OrderByDescending(p => p), rows.Select(r => r.Price));

                // The summary read after the prices: the day's volume and open-interest change.
                TradeSummary summary = (TradeSummary)Field(Field(view, "tradeSummaryView"), "summary");
                Assert.Equal(ticks.Sum(r => PriceDetailTests.F(r[2])), summary.Volume);
                // Column 2 and column 4 of the ticks add up to the summary's two totals.
                Assert.Equal(ticks.Sum(r => PriceDetailTests.F(r[4])), summary.NewQty);

                // The table's rows and its scroll bar stop above the summary, whose six rows of names are in it.
                Bitmap image = TestHost.Image(view);
                // The summary takes the bottom 200 pixels, which leaves h for the table.
                int h = image.Height - 200;
                // The 5-pixel top margin and the header row come out of h: with h 400 and
                // RowHeight 20, 395 / 20 - 1 gives 18 rows.
                Assert.Equal((h - 5) / style.RowHeight - 1, Row(view, "MaxRowNum"));
                Assert.NotEqual(0, PriceDetailTests.Lines(Crop(image, 0, h), 170, 80));
                Assert.Equal(0, PriceDetailTests.Lines(Crop(image, h, 200), 170, 80));
                Assert.Equal(6, PriceDetailTests.Lines(Crop(image, h, 200), 5, 40));
                // The bar ends where the summary starts.
                Assert.Equal(h, Bar(view).Height);
            }
        }

        [Fact]
        public void AnIndexAsksForMinuteDataAndAnUnknownCodeClearsTheTable()
        {
            using (TestHost t = new TestHost())
            {
                PriceView view = Scrolling(t);
                Style style = new Style();
                StockCode index = new StockCode(ExchangeType.SH, "000001");
                // Clearing the index's minute data first shows that setting the code fetches it
                // again.
                StockDA.Get(index).Set<MinuteDataItem[]>(null);
                view.StockCode = index;
                Assert.NotNull(StockDA.Get(index).Get<MinuteDataItem[]>());
                Bitmap frame = TestHost.Image(view);
                // An index fills no price rows, yet the frame is still drawn: the pixel at the
                // left edge halfway down has the style's ForeColor.
                Assert.Equal(0, TestHost.CountBands(frame, style.TagColor));
                Assert.Equal(style.ForeColor.ToArgb(), frame.GetPixel(0, frame.Height / 2).ToArgb());
                Assert.False(Bar(view).Visible);

                // A stock with more prices than the window holds brings the bar back, so the next
                // step checks that an unknown code hides it again.
                view.StockCode = new StockCode(ExchangeType.SH, "600036");
                Assert.True(Bar(view).Visible);
                view.StockCode = new StockCode(ExchangeType.SH, "999999");
                // An unknown code leaves no data at all, not an empty array.
                Assert.Null(PriceDetailTests.Data(view));
                Assert.Equal(0, TestHost.CountBands(TestHost.Image(view), style.TagColor));
                Assert.False(Bar(view).Visible);
            }
        }

        [Fact]
        public void ALinkedCodeWithoutDataLeavesTheTableDrawnEmpty()
        {
            using (TestHost t = new TestHost())
            {
                PriceDetailView prices = t.Open<PriceDetailView>("价量明细 StockCode=SZ:000001");
                PriceView view = t.Open<PriceView>("F1价量明细 StockCode=SZ:000001");
                // The code is changed on the price detail view, and that change is what reaches
                // the table.
                prices.StockCode = new StockCode(ExchangeType.SZ, "300999");
                Application.DoEvents();
                // The image shown, not drawn again here.
                Bitmap shown = (Bitmap)typeof(PriceView).GetMethod("GetImage", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, null);
                Assert.Equal(0, TestHost.CountBands(shown, new Style().TagColor));
            }
        }

        [Fact]
        public void AnotherViewsCodeResetsTheTableToItsFirstRow()
        {
            using (TestHost t = new TestHost())
            {
                PriceDetailView prices = t.Open<PriceDetailView>("价量明细 StockCode=SH:600000");
                PriceView view = Scrolling(t);
                // Moves the table off its first row, so the reset below can be seen.
                FinancialInfoTests.Key(view, Keys.PageDown);
                // Page down on the price detail view steps it to the next stock, 600036, which the
                // table follows.
                FinancialInfoTests.Key(prices, Keys.PageDown);
                Assert.Equal(new StockCode(ExchangeType.SH, "600036"), view.StockCode);
                int count = PriceDetailTests.Ticks("SH600036").Select(r => r[1]).Distinct().Count();
                Assert.Equal(count, ((PriceDetailItem[])PriceDetailTests.Data(view)).Length);
                // Start, mark and bar value are all back at 0 for the new stock.
                Assert.Equal(0, Row(view, "StartIndex") + Row(view, "CurrentIndex") + Bar(view).Value);
                Assert.Equal(count - Row(view, "MaxRowNum"), Bar(view).Maximum);
                // The bar stays at the right edge after the change.
                Assert.Equal(view.ClientSize.Width, Bar(view).Right);
            }
        }

        [Fact]
        public void UpAndDownMoveTheMarkedRowScrollingOneRowPastTheEdgesAndStopAtTheEnds()
        {
            using (TestHost t = new TestHost())
            {
                PriceView view = Scrolling(t);
                int count = Row(view, "Count"), max = Row(view, "MaxRowNum"), last = count - max;
                // Up on the first row does nothing.
                FinancialInfoTests.Key(view, Keys.Up);
                Assert.Equal(0, Row(view, "CurrentIndex"));
                // Rows 0 to max - 1 are on screen, so the max-th Down marks the row just below and
                // scrolls by one.
                for (int i = 0; i < max; i++)
                    FinancialInfoTests.Key(view, Keys.Down);
                Assert.Equal(max, Row(view, "CurrentIndex"));
                Assert.Equal(1, Row(view, "StartIndex"));
                Assert.Equal(1, Bar(view).Value);

                // With more Downs than rows, the mark stops on the last row and the screen on the
                // last page, which starts at last.
                for (int i = 0; i < count; i++)
                    FinancialInfoTests.Key(view, Keys.Down);
                Assert.Equal(count - 1, Row(view, "CurrentIndex"));
                Assert.Equal(last, Row(view, "StartIndex"));
                // From count - 1, max Ups reach last - 1, one above the screen that starts at
                // last, so the screen scrolls by one: count 40 and max 15 give 24 for both.
                for (int i = 0; i < max; i++)
                    FinancialInfoTests.Key(view, Keys.Up);
                Assert.Equal(last - 1, Row(view, "CurrentIndex"));
                Assert.Equal(last - 1, Row(view, "StartIndex"));
                Assert.Equal(last - 1, Bar(view).Value);
            }
        }

        [Fact]
        public void PageKeysMoveAScreenAndTheWheelOneRowFromThereStoppingAtTheEnds()
        {
            using (TestHost t = new TestHost())
            {
                PriceView view = Scrolling(t);
                int count = Row(view, "Count"), max = Row(view, "MaxRowNum"), last = count - max;
                // A page moves the screen by max and marks the last row of the new screen.
                FinancialInfoTests.Key(view, Keys.PageDown);
                Assert.Equal(max, Row(view, "StartIndex"));
                Assert.Equal(2 * max - 1, Row(view, "CurrentIndex"));
                // The wheel scrolls the screen one row without moving a page: 120 goes up, -120
                // goes down.
                Wheel(view, 120);
                Assert.Equal(max - 1, Row(view, "StartIndex"));
                Wheel(view, -120);
                Wheel(view, -120);
                Assert.Equal(max + 1, Row(view, "StartIndex"));

                // count / max + 1 pages, each moving max rows, are more than enough to reach the
                // end. The screen stops at last rather than past it.
                for (int i = 0; i < count / max + 1; i++)
                    FinancialInfoTests.Key(view, Keys.PageDown);
                Assert.Equal(last, Row(view, "StartIndex"));
                Assert.Equal(count - 1, Row(view, "CurrentIndex"));
                Wheel(view, -120);
                Assert.Equal(last, Row(view, "StartIndex"));

                // Page up from the end moves the screen back by max and marks its first row.
                FinancialInfoTests.Key(view, Keys.PageUp);
                Assert.Equal(last - max, Row(view, "StartIndex"));
                Assert.Equal(last - max, Row(view, "CurrentIndex"));
                for (int i = 0; i < count / max + 1; i++)
                    FinancialInfoTests.Key(view, Keys.PageUp);
                // At the top a wheel turn up stays at 0, and one turn down still moves one row.
                Wheel(view, 120);
                Assert.Equal(0, Row(view, "StartIndex"));
                Wheel(view, -120);
                Assert.Equal(1, Row(view, "StartIndex"));
            }
        }

        [Fact]
        public void AQuoteUpdateFromAnotherThreadSetsTheScrollBarOnItsOwn()
        {
            using (TestHost t = new TestHost())
            {
                PriceView view = Scrolling(t);
                FinancialInfoTests.Key(view, Keys.PageDown);
                // Puts the bar out of step with StartIndex, which is max after the page.
                Bar(view).Value = 0;
                // Cross-thread control checks are on while the broker publishes from another
                // thread, so a null result means no call to a control threw.
                Assert.Null(TestHost.OnAnotherThread(() => t.Host.Broker.Publish(BRITEZA.RENRILIN.Entity.Interface.StockQuoteTopicNames.QuoteDataUpdate, t.Host.StockQuote, EventArgs.Empty)));
                // The update sets the bar back to the first row shown.
                Assert.Equal(Row(view, "StartIndex"), Bar(view).Value);
            }
        }

        [Fact]
        public void ALeftClickMarksTheClickedRowButNotTheHeaderOrBelowTheRows()
        {
            using (TestHost t = new TestHost())
            {
                PriceView view = t.Open<PriceView>("F1价量明细 StockCode=SH:600000");
                int height = new Style().RowHeight, count = Row(view, "Count");
                // y = 5 + height * 3 + 2 lies 2 pixels into the third price row, index 2, after
                // the margin and the header: with height 20 that is y 67.
                Click(view, 5 + height * 3 + 2);
                Assert.Equal(2, Row(view, "CurrentIndex"));
                // The marked row is drawn in HotColor.
                Assert.Equal(new Style().HotColor.ToArgb(), TestHost.Image(view).GetPixel(60, 5 + height * 3 + 2).ToArgb());
                // A click on the header and one on the row past the last price both leave the mark
                // on row 2.
                Click(view, 10);
                Click(view, 5 + height * (count + 1) + 2);
                Assert.Equal(2, Row(view, "CurrentIndex"));
            }
        }
    }
}
