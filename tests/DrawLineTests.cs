/*
 * Exercises the chart's drawing tools through simulated mouse events, context-menu clicks and keys
 * on a KLineView. Results are checked in three places: pixels of the rendered chart against an
 * earlier image, the data that TDrawCenter holds for the current security and period, and the user
 * XML file in the current directory. Analyst marks are downloaded to SysDrawObj.xml beside the
 * program, and Open waits until that file is present with no .tmp beside it. Restart clears both
 * singletons by reflection so the next chart reads both files again, which imitates a program
 * start.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using BRITEZA.RENRILIN.AddIns;
using BRITEZA.RENRILIN.Entity;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The drawing tools of the chart. Each test starts with no user file and no downloaded analyst file, and with the
    /// drawing center made again, as at a start of the program; it removes what it wrote.
    /// </summary>
    public class DrawLineTests : IDisposable
    {
        /// <summary>
        /// Analyst file beside the program; the waits below treat its .tmp sibling as a download
        /// still under way.
        /// </summary>
        static readonly string Sys = AppDomain.CurrentDomain.BaseDirectory + "SysDrawObj.xml";
        /// <summary>
        /// User file of marks, read back by Saved.
        /// </summary>
        static readonly string User = Path.Combine(Environment.CurrentDirectory, "DrawObj.xml");
        /// <summary>
        /// The colour new marks are expected in; Drawn counts this colour unless it is given
        /// another.
        /// </summary>
        static readonly Color Mark = Color.Yellow;

        /// <summary>
        /// Cleaning up at construction as well means files left by an earlier run cannot affect a
        /// test.
        /// </summary>
        public DrawLineTests()
        {
            Dispose();
        }

        public void Dispose()
        {
            // File.Delete does nothing when the file is missing, so any of the three may be
            // absent.
            Restart();
            foreach (string file in new[] { User, Sys, Sys + ".tmp" })
                File.Delete(file);
        }

        /// <summary>The next chart makes the drawing center again and loads the files, as after a start.</summary>
        static void Restart()
        {
            // Nulling the private static _instance of both types makes their Instance build anew
            // and read the files on next use.
            foreach (Type type in new[] { typeof(TDrawCenter), typeof(TDrawInfoObj) })
                type.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        /// <summary>
        /// Polls up to 100 times, 20 ms apart, and pumps messages so UI-thread work can finish;
        /// after about two seconds the final assert fails.
        /// </summary>
        static void Wait(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done());
        }

        /// <summary>A chart whose analyst lines are downloaded.</summary>
        static KLineView Open(TestHost t, string code)
        {
            KLineView v = t.Open<KLineView>("K线图 StockCode=" + code);
            // An analyst file present with no .tmp is taken as the download being finished.
            Wait(() => File.Exists(Sys) && !File.Exists(Sys + ".tmp"));
            // The chart is rendered once before it is handed back.
            TestHost.Image(v);
            return v;
        }

        /// <summary>Opens the chart's menu and clicks the item at the path.</summary>
        static void Menu(KLineView v, params string[] path)
        {
            // The menu is shown at (10, 100) and searched by item text, one level per entry of
            // path; it is closed before the last item is clicked.
            v.ContextMenuStrip.Show(v, 10, 100);
            ToolStripItemCollection items = v.ContextMenuStrip.Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                item = items.OfType<ToolStripMenuItem>().FirstOrDefault(i => i.Text == text);
                // On a missing text, the message lists the texts found at that level.
                Assert.True(item != null, text + " not in " + string.Join(",", items.OfType<ToolStripItem>().Select(i => i.Text)));
                items = item.DropDownItems;
            }
            v.ContextMenuStrip.Close();
            item.PerformClick();
            Application.DoEvents();
        }

        static void Drag(KLineView v, int x1, int y1, int x2, int y2)
        {
            // A move with no button first puts the pointer on the start point, as hovering would
            // before a press.
            KLineTests.Mouse(v, "MouseMove", MouseButtons.None, x1, y1);
            KLineTests.Mouse(v, "MouseDown", MouseButtons.Left, x1, y1);
            KLineTests.Mouse(v, "MouseMove", MouseButtons.Left, x2, y2);
            KLineTests.Mouse(v, "MouseUp", MouseButtons.Left, x2, y2);
        }

        /// <summary>A click on a spot without marks, which leaves none selected, as before the menu of the chart.</summary>
        static void Click(KLineView v, int x = 1120, int y = 268)
        {
            // The default spot (1120, 268) is taken to be free of marks, so a press there clears
            // the selection.
            KLineTests.Mouse(v, "MouseMove", MouseButtons.None, x, y);
            KLineTests.Mouse(v, "MouseDown", MouseButtons.Left, x, y);
            KLineTests.Mouse(v, "MouseUp", MouseButtons.Left, x, y);
        }

        static void Draw(KLineView v, string tool, int x1, int y1, int x2, int y2)
        {
            // Clearing the selection first keeps the drag from moving an existing mark instead of
            // drawing a new one.
            Click(v);
            Menu(v, "画线", tool);
            Drag(v, x1, y1, x2, y2);
        }

        static TextBox Note(KLineView v)
        {
            // Single also asserts that the chart holds exactly one text box, the note editor.
            return v.Controls.OfType<TextBox>().Single();
        }

        static void Type(KLineView v, string text, Keys key)
        {
            // Sets the editor's text, then sends the key (Enter to commit) through
            // FinancialInfoTests.Key.
            Note(v).Text = text;
            FinancialInfoTests.Key(Note(v), key);
        }

        /// <summary>The marks saved in the user file under the container, or under one security and period of it.</summary>
        static XmlElement[] Saved(string container, string under = "")
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(User);
            // As the tests use it, under is a path such as /T2/S000001/S1: T1 and T2 go with SH
            // and SZ codes, and S1 and S2 with the day and week periods. The // then takes every
            // element below whose name starts with D.
            return doc.SelectNodes("/DRAWOBJ/" + container + under + "//*[starts-with(name(), 'D')]").Cast<XmlElement>().ToArray();
        }

        static Bitmap Image(KLineView v)
        {
            // The clone stays fixed while the view is drawn again.
            return (Bitmap)TestHost.Image(v).Clone();
        }

        /// <summary>Pixels in r that are in the colour of the marks now and were not before.</summary>
        static int Drawn(Bitmap before, Bitmap after, Rectangle r, Color? color = null)
        {
            // A pixel counts only if it has turned into the colour, so pixels already in it are
            // ignored.
            int mark = (color ?? Mark).ToArgb();
            int n = 0;
            for (int y = r.Top; y < r.Bottom; y++)
                for (int x = r.Left; x < r.Right; x++)
                    if (after.GetPixel(x, y).ToArgb() == mark && before.GetPixel(x, y).ToArgb() != mark)
                        n++;
            return n;
        }

        static Rectangle Around(int x, int y)
        {
            // A 5 by 5 box centred on (x, y), from x-2 to x+2.
            return new Rectangle(x - 2, y - 2, 5, 5);
        }

        static TDrawCenter Center
        {
            get { return TDrawCenter.Instance; }
        }

        static void AssertAt(PointF p, int x, int y)
        {
            // Points come back from saved dates and prices, so they are checked within a tolerance
            // rather than exactly.
            Assert.InRange(p.X, x - 5, x + 5);
            Assert.InRange(p.Y, y - 1, y + 1);
        }

        /// <summary>
        /// Draws one mark with each of the six tools, checks for new pixels near each mark, and
        /// expects one saved element in each of the six containers.
        /// </summary>
        [Fact]
        public void EachToolOfTheMenuDrawsItsMarkOnThePricePaneAndSavesIt()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = Open(t, "SZ:000001");
                Bitmap plain = Image(v);
                Draw(v, "直线", 300, 150, 400, 170);
                // After the drag, the chart is expected to be out of drawing mode.
                Assert.Equal(ActionStatus.None, v.ActionStatus);
                Draw(v, "线段", 300, 200, 400, 240);
                Draw(v, "平行线", 600, 200, 700, 180);
                Draw(v, "黄金分割线", 800, 60, 800, 100);
                Draw(v, "甘式线", 900, 230, 1000, 180);
                Click(v);
                Menu(v, "画线", "文字");
                // A drag of zero length with the text tool places the note editor at (100, 220).
                Drag(v, 100, 220, 100, 220);
                Type(v, "ab", Keys.Enter);
                Assert.Equal(ActionStatus.None, v.ActionStatus);

                Bitmap marks = Image(v);
                // (150, 120) lies on the straight line extended left of its first point: 150 - 0.2
                // × 150 = 120, so an unbounded line is expected there.
                Assert.True(Drawn(plain, marks, Around(150, 120)) > 0);
                Assert.True(Drawn(plain, marks, Around(350, 220)) > 0);
                // (450, 260) is on the segment's own line beyond its end at x=400 (200 + 0.4 × 150
                // = 260), so having no new pixel there shows the segment stops at its end.
                Assert.Equal(0, Drawn(plain, marks, Around(450, 260)));
                // (650, 190) is the midpoint of the parallel's first line, from (600, 200) to
                // (700, 180).
                Assert.True(Drawn(plain, marks, Around(650, 190)) > 0);
                Assert.True(Drawn(plain, marks, Around(200, 125)) > 0);
                // (950, 205) is the midpoint of the Gann line, from (900, 230) to (1000, 180).
                Assert.True(Drawn(plain, marks, Around(950, 205)) > 0);
                // The note's text is expected in a 20 by 20 box from its corner at (100, 220),
                // with more than five pixels so that stray pixels do not count.
                Assert.True(Drawn(plain, marks, new Rectangle(100, 220, 20, 20)) > 5);
                // Each container holds one mark, under the security and period of this chart.
                foreach (string container in new[] { "LINEOBJ", "LINESEGMENTOBJ", "PLINEOBJ", "GOLDLINEOBJ", "GANLINEOBJ", "TEXTOBJ" })
                    Assert.Single(Saved(container, "/T2/S000001/S1"));
                Assert.Equal("ab", Saved("TEXTOBJ")[0].GetAttribute("ct"));
            }
        }

        [Fact]
        public void AMarkIsSelectedMovedResizedAndDeletedByKeyOrMenuAndDeleteAllClearsTheChart()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = Open(t, "SZ:000001");
                Bitmap plain = Image(v);
                Draw(v, "线段", 300, 200, 400, 240);
                // The new segment is expected to be selected, shown by red pixels near its start.
                Assert.True(Drawn(plain, Image(v), Around(296, 196), Color.Red) > 0);
                DrawLineData segment = Center.DrawLineSegmentObj.CurrStockLineData.Data.Single();

                // A drag from the segment's middle at (350, 220) to (400, 200) moves the whole
                // mark by (+50, -20): the start (300, 200) becomes (350, 180).
                Drag(v, 350, 220, 400, 200);
                Assert.Equal(new PointF(350, 180), segment.StartPoint);
                // (450, 224) is close to the moved end at (450, 220), so only the end follows the
                // drag to (500, 150).
                Drag(v, 450, 224, 500, 150);
                Assert.Equal(new PointF(500, 150), segment.EndPoint);
                XmlElement d = Saved("LINESEGMENTOBJ").Single();
                // The saved start and end dates must differ, since the two ends now lie on
                // different bars.
                Assert.NotEqual(d.GetAttribute("sD"), d.GetAttribute("eD"));

                // Delete with the segment selected removes it from the file and the picture; (425,
                // 165) is the middle of its last position.
                FinancialInfoTests.Key(v, Keys.Delete);
                Assert.Empty(Saved("LINESEGMENTOBJ"));
                Assert.Equal(0, Drawn(plain, Image(v), Around(425, 165)));

                // Parallel lines dragged up move up.
                Draw(v, "平行线", 600, 200, 700, 180);
                // Dragging the first line from y=190 to y=150 moves it 40 pixels up, so the start
                // at y=200 should come to about 160.
                Drag(v, 650, 190, 650, 150);
                float y;
                TDrawInfoObj.Instance.DoConvertPtoY(Center.DrawPLineObj.CurrStockLineData.Data.Single().StartP, out y);
                Assert.InRange(y, 159, 161);
                FinancialInfoTests.Key(v, Keys.Delete);

                Draw(v, "直线", 300, 150, 400, 170);
                // (350, 160) is on the line (150 + 0.2 × 50), so the click selects it and the menu
                // offers the delete item.
                Click(v, 350, 160);
                Menu(v, "删除该对象");
                Assert.Empty(Saved("LINEOBJ"));

                Draw(v, "直线", 300, 150, 400, 170);
                Draw(v, "甘式线", 900, 230, 1000, 180);
                Click(v);
                // The second straight line is drawn on the week period; delete-all on the day
                // period is expected to clear day marks only.
                Menu(v, "周期", "周");
                Draw(v, "直线", 300, 150, 400, 170);
                Click(v);
                Menu(v, "周期", "日");
                Menu(v, "画线", "删除所有画线");
                Assert.Empty(Saved("GANLINEOBJ"));
                Assert.Empty(Saved("LINEOBJ", "/T2/S000001/S1"));
                // The week line, saved under S2, survives; the day marks under S1 are gone.
                Assert.Single(Saved("LINEOBJ", "/T2/S000001/S2"));
                Assert.Equal(0, Drawn(plain, Image(v), Around(150, 120)));
            }
        }

        [Fact]
        public void AfterAStartTheMarksComeBackOnTheirSecurityAndPeriodOnly()
        {
            using (TestHost t = new TestHost())
            {
                // The first host draws a segment on days and a line on weeks; Restart then makes
                // the second host read the user file as it would after a start.
                KLineView v = Open(t, "SH:600000");
                Draw(v, "线段", 300, 200, 400, 240);
                Click(v);
                Menu(v, "周期", "周");
                Draw(v, "直线", 300, 150, 400, 170);
            }
            Restart();
            using (TestHost t = new TestHost())
            {
                KLineView v = Open(t, "SH:600000");
                // Analyst marks for SH:600000 load as well, so the user's marks are picked out by
                // their empty author.
                AssertAt(Center.DrawLineSegmentObj.CurrStockLineData.Data.Single(d => d.Author == "").StartPoint, 300, 200);
                Assert.DoesNotContain(Center.DrawLineObj.CurrStockLineData.Data, d => d.Author == "");
                Menu(v, "周期", "周");
                AssertAt(Center.DrawLineObj.CurrStockLineData.Data.Single().EndPoint, 400, 170);
                // On weeks, no segment data is expected at all: null rather than empty.
                Assert.Null(Center.DrawLineSegmentObj.CurrStockLineData);
                // PageDown is expected to change the security, which has no line data.
                FinancialInfoTests.Key(v, Keys.PageDown);
                Assert.Null(Center.DrawLineObj.CurrStockLineData);
            }
        }

        [Fact]
        public void OnWeekBarsAMarkIsFiledUnderTheWeekBarsItIsDrawnOn()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = Open(t, "SH:600000");
                Menu(v, "周期", "周");
                Draw(v, "线段", 300, 150, 400, 170);
                // The private diagram field and its PeriodData property, read by reflection, give
                // the week bars that the chart shows.
                object diagram = typeof(KLineView).GetField("diagram", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(v);
                KLineData[] weeks = (KLineData[])diagram.GetType().GetProperty("PeriodData").GetValue(diagram, null);
                XYStatus xy = KLineTests.Status(v);
                XmlElement d = Saved("LINESEGMENTOBJ", "/T1/S600000/S2").Single();
                // XYUtility.GetIndex maps x=300 to a bar index using the view's status and pane 0;
                // the saved start date must be that week bar's trade date.
                Assert.Equal(weeks[XYUtility.GetIndex(300, xy.N, xy.Offset, KLineTests.Pane(v, 0))].TradeDate.ToString(), d.GetAttribute("sD"));
                Assert.Equal(weeks[XYUtility.GetIndex(400, xy.N, xy.Offset, KLineTests.Pane(v, 0))].TradeDate.ToString(), d.GetAttribute("eD"));
            }
        }

        [Fact]
        public void AnalystLinesAreDownloadedAtTheStartAndShownButNeitherDeletedNorSaved()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = Open(t, "SH:600000");
                // SH:600000 is expected to have exactly one analyst line, with author "sys".
                DrawLineData line = Center.DrawLineObj.CurrStockLineData.Data.Single();
                Assert.Equal("sys", line.Author);
                // The line's midpoint is used as a point that lies on it, for the pixel and hit
                // checks.
                Point mid = Point.Round(new PointF((line.StartPoint.X + line.EndPoint.X) / 2, (line.StartPoint.Y + line.EndPoint.Y) / 2));
                DrawTextData note = Center.DrawTextObj.CurrStockLineData.Data.Single();
                float x, y;
                // The analyst note's date and price are converted to chart x and y to find where
                // its text is drawn.
                TDrawInfoObj.Instance.DoConvertNtoX(note.StartDate, note.StartTime, out x);
                TDrawInfoObj.Instance.DoConvertPtoY(note.StartP, out y);
                // The images with analyst marks hidden and with them shown must differ in the mark
                // colour at the line's midpoint and in the note's box.
                Center.IsShowSystemLine = false;
                Bitmap hidden = Image(v);
                Center.IsShowSystemLine = true;
                Bitmap shown = Image(v);
                Assert.True(Drawn(hidden, shown, Around(mid.X, mid.Y)) > 0);
                Assert.True(Drawn(hidden, shown, new Rectangle((int)x, (int)y, 50, 20)) > 5);

                // Neither Delete on the analyst line nor delete-all is expected to remove it: it
                // is still drawn, and nothing is saved to the user file.
                Click(v, mid.X, mid.Y);
                FinancialInfoTests.Key(v, Keys.Delete);
                Click(v);
                Menu(v, "画线", "删除所有画线");
                Assert.True(Drawn(hidden, Image(v), Around(mid.X, mid.Y)) > 0);
                Assert.Empty(Saved("LINEOBJ"));
            }
        }

        [Fact]
        public void AnalystMarksComeThroughCommentsAndAreNotHitHiddenAndAFailedDownloadOrBrokenFileKeepsTheChart()
        {
            // VersionUtility's private static Settings holds the download address; the test swaps
            // it by reflection and restores it in finally.
            Dictionary<string, string> settings = (Dictionary<string, string>)typeof(VersionUtility).GetProperty("Settings", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null, null);
            string url = settings["AnalysisLineUrl"], served = Path.GetTempFileName();
            // Comments before the first mark of a security and after the last.
            string xml = File.ReadAllText(new Uri(url).LocalPath);
            xml = xml.Replace("<LINEOBJ><T1><S600000><S1>", "<LINEOBJ><T1><S600000><S1><!-- 分析师 -->");
            xml = xml.Replace("</S1></S600000></T1></LINESEGMENTOBJ>", "<!-- 分析师 --></S1></S600000></T1></LINESEGMENTOBJ>");
            // The inserted TAGOBJ gives SH:600000 one analyst tag for the hover checks; the result
            // is written in GB2312.
            xml = xml.Replace("<CHANGED", "<TAGOBJ><T1><S600000><S1><D1 opr=\"1\" tag=\"1\" auth=\"\" dt=\"2026-12-11 15:00:00\" type=\"1\" sD=\"20260917\" sT=\"0\" sP=\"7.5\" dX=\"0\" dY=\"0\" /></S1></S600000></T1></TAGOBJ><CHANGED");
            File.WriteAllText(served, xml, System.Text.Encoding.GetEncoding("GB2312"));
            try
            {
                settings["AnalysisLineUrl"] = new Uri(served).AbsoluteUri;
                using (TestHost t = new TestHost())
                {
                    KLineView v = Open(t, "SH:600000");
                    Assert.Equal("sys", Center.DrawLineObj.CurrStockLineData.Data.Single().Author);
                    Assert.Equal("sys", Center.DrawLineSegmentObj.CurrStockLineData.Data.Single().Author);
                    // A hidden analyst tag is not hit.
                    PointF tag = Center.DrawTagLienObj.CurrStockLineData.Data.Single().StartPoint;
                    // Hovering 8 pixels below the tag's point gives the SizeAll cursor while
                    // analyst marks are shown; after hiding them, the same hover must give the
                    // default cursor.
                    KLineTests.Mouse(v, "MouseMove", MouseButtons.None, (int)tag.X, (int)tag.Y + 8);
                    Assert.Equal(Cursors.SizeAll, v.Cursor);
                    Center.IsShowSystemLine = false;
                    KLineTests.Mouse(v, "MouseMove", MouseButtons.None, (int)tag.X, (int)tag.Y + 8);
                    Center.IsShowSystemLine = true;
                    Assert.Equal(Cursors.Default, v.Cursor);
                }
                Restart();
                // A download address that does not exist: no .tmp may be left, and the analyst
                // file from the earlier download still supplies the line.
                settings["AnalysisLineUrl"] = "file:///nowhere/SysDrawObj.xml";
                using (TestHost t = new TestHost())
                {
                    t.Open<KLineView>("K线图 StockCode=SH:600000");
                    // Pumps messages for one second so that a failing download has time to end.
                    for (DateTime end = DateTime.Now.AddSeconds(1); DateTime.Now < end; )
                        Application.DoEvents();
                    Assert.False(File.Exists(Sys + ".tmp"));
                    Assert.Equal("sys", Center.DrawLineObj.CurrStockLineData.Data.Single().Author);
                }
                // A file beside the program cut short: the chart opens without analyst lines.
                File.WriteAllText(Sys, "<?xml version=\"1.0\"?><DRAWOBJ><LINEOBJ>");
                // With the analyst file cut short, the chart must still render after a restart,
                // with no line data loaded.
                Restart();
                using (TestHost t = new TestHost())
                {
                    Assert.NotNull(TestHost.Image(t.Open<KLineView>("K线图 StockCode=SH:600000")));
                    Assert.Null(Center.DrawLineObj.CurrStockLineData);
                }
            }
            finally
            {
                settings["AnalysisLineUrl"] = url;
                File.Delete(served);
            }
        }

        [Fact]
        public void AClickWithoutADragLeavesNoMarkAndARightClickKeepsTheTool()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = Open(t, "SZ:000001");
                // A start and end at the same point must save neither a line nor a golden section.
                Draw(v, "直线", 300, 150, 300, 150);
                Draw(v, "黄金分割线", 300, 150, 300, 150);
                Assert.Empty(Saved("LINEOBJ"));
                Assert.Empty(Saved("GOLDLINEOBJ"));

                Menu(v, "画线", "直线");
                // A right click with the straight-line tool chosen must not cancel it, so the drag
                // that follows still saves one line.
                KLineTests.Mouse(v, "MouseDown", MouseButtons.Right, 500, 100);
                KLineTests.Mouse(v, "MouseUp", MouseButtons.Right, 500, 100);
                Drag(v, 300, 150, 400, 170);
                Assert.Single(Saved("LINEOBJ"));
            }
        }

        [Fact]
        public void DeleteRemovesTheSelectedMarkWhereverThePointerIsAndADeletedMarkIsNoLongerHit()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = Open(t, "SZ:000001");
                Draw(v, "线段", 300, 200, 400, 240);
                Draw(v, "线段", 600, 200, 700, 240);
                // Selects the first segment at its middle, then hovers over the second; Delete
                // must remove the selected one, not the hovered one.
                Click(v, 350, 220);
                KLineTests.Mouse(v, "MouseMove", MouseButtons.None, 650, 220);
                FinancialInfoTests.Key(v, Keys.Delete);
                Assert.Single(Saved("LINESEGMENTOBJ"));
                // The filter leaves out marks flagged otDel, since deleted marks can still be in
                // the data.
                Assert.Equal(600, Center.DrawLineSegmentObj.CurrStockLineData.Data.Single(d => (d.AccessType & OperateTag.otDel) == 0).StartPoint.X);
                // A deleted mark is no longer hit: hovering its old middle gives the default
                // cursor.
                KLineTests.Mouse(v, "MouseMove", MouseButtons.None, 350, 220);
                Assert.Equal(Cursors.Default, v.Cursor);
            }
        }

        /// <summary>The saved date and price of the start and of the end of the one mark under the container.</summary>
        static string[] Ends(string container)
        {
            // Each string is a saved date followed by a price, so moving either end changes its
            // string.
            XmlElement d = Saved(container).Single();
            return new[] { d.GetAttribute("sD") + " " + d.GetAttribute("sP"), d.GetAttribute("eD") + " " + d.GetAttribute("eP") };
        }

        [Fact]
        public void ADragOnAHandleOfALineOrSegmentMovesThatEndOnly()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = Open(t, "SZ:000001");
                Draw(v, "直线", 300, 150, 400, 170);
                string[] line = Ends("LINEOBJ");
                // (400, 170) is the line's end, so the drag changes only the second string.
                Drag(v, 400, 170, 450, 120);
                Assert.Equal(line[0], Ends("LINEOBJ")[0]);
                Assert.NotEqual(line[1], Ends("LINEOBJ")[1]);
                Draw(v, "线段", 300, 200, 400, 240);
                string[] segment = Ends("LINESEGMENTOBJ");
                // (300, 200) is the segment's start, so only the first string may change.
                Drag(v, 300, 200, 250, 260);
                Assert.NotEqual(segment[0], Ends("LINESEGMENTOBJ")[0]);
                Assert.Equal(segment[1], Ends("LINESEGMENTOBJ")[1]);
            }
        }

        [Fact]
        public void OnlyTheMarkUnderThePointerIsSelectedAndMovedNotOneHoveredBefore()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = Open(t, "SZ:000001");
                Draw(v, "黄金分割线", 800, 40, 800, 200);
                Draw(v, "直线", 300, 150, 400, 170);
                Click(v);
                DrawGoldLineData gold = Center.DrawGoldLineObj.CurrStockLineData.Data.Single();
                float start = gold.StartP;
                // The pointer first rests at (700, 200), near the golden section. The drag that
                // follows starts on the straight line at (350, 160) and must move only that line,
                // 30 pixels up to a start of about (300, 120).
                KLineTests.Mouse(v, "MouseMove", MouseButtons.None, 700, 200);
                Drag(v, 350, 160, 350, 130);
                Assert.Equal(-1, Center.DrawGoldLineObj.SelectedIndex);
                Assert.Equal(start, gold.StartP);
                AssertAt(Center.DrawLineObj.CurrStockLineData.Data.Single().StartPoint, 300, 120);
            }
        }

        /// <summary>Pixels below the level at y where the chart differs from the plain chart with only the label written.</summary>
        static int LabelDiff(Bitmap plain, Bitmap marks, string label, float y)
        {
            // A copy of the plain chart with only the label drawn at x=2. In the first 40 columns
            // below y+2, the label whose copy differs least from the real chart is the one shown
            // at that level.
            Bitmap b = (Bitmap)plain.Clone();
            using (Graphics g = Graphics.FromImage(b))
                g.DrawString(label, new Font("宋体", 8), new SolidBrush(Mark), 2, y);
            int n = 0;
            for (int row = (int)y + 2; row < y + 12; row++)
                for (int x = 0; x < 40; x++)
                    if (b.GetPixel(x, row) != marks.GetPixel(x, row))
                        n++;
            return n;
        }

        /// <summary>
        /// Converts a price to chart y through TDrawInfoObj's current conversion.
        /// </summary>
        static float Y(float price)
        {
            float y;
            TDrawInfoObj.Instance.DoConvertPtoY(price, out y);
            return y;
        }

        [Fact]
        public void AGoldenSectionIsLabelledFromItsStartAndKeepsItsProportionsWhenMovedOrResized()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = Open(t, "SZ:000001");
                Bitmap plain = Image(v);
                Draw(v, "黄金分割线", 800, 40, 800, 200);
                Click(v);
                DrawGoldLineData gold = Center.DrawGoldLineObj.CurrStockLineData.Data.Single();
                Bitmap marks = Image(v);
                // From a start at y=40 to an end at y=200, the first inner level lies at 40 +
                // 0.618 × 160 = 138.88.
                Assert.Equal(138.9f, Y(gold.InP1), 1);
                // The 0.618 label fits best at that level and the 0.236 label at the third, so the
                // labels count from the start.
                Assert.True(LabelDiff(plain, marks, "0.618", Y(gold.InP1)) < LabelDiff(plain, marks, "0.236", Y(gold.InP1)));
                Assert.True(LabelDiff(plain, marks, "0.236", Y(gold.InP3)) < LabelDiff(plain, marks, "0.618", Y(gold.InP3)));

                // (300, 201) is on the end level; dragging it to y=211 moves the whole mark down
                // 10: start 50, end 210, first level 50 + 0.618 × 160 = 148.9.
                Click(v, 300, 201);
                Drag(v, 300, 201, 300, 211);
                Assert.Equal(new[] { 50f, 210f, 148.9f }, new[] { Y(gold.StartP), Y(gold.EndP), Y(gold.InP1) }.Select(f => (float)Math.Round(f, 1)));
                // Dragging from (563, 52), near the start level at 50, down to 90 resizes the mark
                // instead: the end stays at 210 and the first level becomes 90 + 0.618 × 120 =
                // 164.2.
                Drag(v, 563, 52, 563, 90);
                Assert.Equal(new[] { 90f, 210f, 164.2f }, new[] { Y(gold.StartP), Y(gold.EndP), Y(gold.InP1) }.Select(f => (float)Math.Round(f, 1)));
            }
        }

        [Fact]
        public void ANoteLeftEmptyIsDroppedAnEditedNoteIsSavedAgainAndTheChartTakesTheKeysBack()
        {
            using (TestHost t = new TestHost())
            {
                KLineView v = Open(t, "SZ:000001");
                Click(v);
                Menu(v, "画线", "文字");
                Drag(v, 100, 220, 100, 220);
                // Clicking elsewhere before typing leaves the note empty, so it is dropped and the
                // tool ends.
                Click(v, 600, 60);
                Assert.Empty(Center.DrawTextObj.CurrStockLineData.Data);
                Assert.Equal(ActionStatus.None, v.ActionStatus);
                Menu(v, "画线", "文字");
                Drag(v, 300, 220, 300, 220);
                Type(v, "ab", Keys.Enter);
                // The keys (Delete) reach the chart again after a click, not the hidden editor.
                Click(v);
                Assert.True(v.Focused);
            }
            // After Restart the saved note is read back. A double click on it at (305, 225) opens
            // the editor, "cd" replaces "ab", and an empty text removes the note from the file.
            Restart();
            using (TestHost t = new TestHost())
            {
                KLineView v = Open(t, "SZ:000001");
                Click(v, 305, 225);
                KLineTests.Mouse(v, "MouseDoubleClick", MouseButtons.Left, 305, 225);
                Type(v, "cd", Keys.Enter);
                Assert.Equal("cd", Saved("TEXTOBJ").Single().GetAttribute("ct"));
                Click(v, 305, 225);
                KLineTests.Mouse(v, "MouseDoubleClick", MouseButtons.Left, 305, 225);
                Type(v, "", Keys.Enter);
                Assert.Empty(Saved("TEXTOBJ"));
            }
        }
    }
}
