/*
 * Drives the F10 view through a test host and reads its private controls by reflection. Clicks and
 * keys go through Control's protected handlers. The tests pump window messages until the shown
 * text starts with the expected category header, because the downloads finish while messages run.
 * They cover downloading and reusing the cached files, moving between categories and neighbouring
 * securities, following linked views, failing without writing a file, and downloading again when a
 * file is stale.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIns;
using BRITEZA.RENRILIN.Entity;
using Xunit;

namespace Tests
{
    /// <summary>F10 saves its downloads under StockData/F10 beside the program: each test starts and ends without them.</summary>
    public class F10Tests : IDisposable
    {
        /// <summary>
        /// The root of the cached downloads. The tests build F10 paths under it with forward
        /// slashes, which Path.Combine keeps as they are.
        /// </summary>
        static readonly string Local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StockData");

        /// <summary>
        /// xUnit makes a new instance for each test, so clearing here as well as in Dispose also
        /// removes files left by a run that stopped before Dispose.
        /// </summary>
        public F10Tests() { Dispose(); }

        public void Dispose()
        {
            // The existence check keeps Directory.Delete from throwing when nothing was
            // downloaded. The recursive delete removes StockData with everything under it, not
            // just F10.
            if (Directory.Exists(Local))
                Directory.Delete(Local, true);
        }

        /// <summary>
        /// Reads a private instance field of F10 by name. GetField returns null for an unknown
        /// name, so a renamed field fails here with a NullReferenceException rather than an
        /// assertion.
        /// </summary>
        static T Part<T>(F10 view, string name)
        {
            return (T)typeof(F10).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
        }

        /// <summary>
        /// The tests check only the start of this text, which is the category header in 【】
        /// brackets.
        /// </summary>
        static string Text(F10 view) { return Part<RichTextBox>(view, "jTextBoxContent").Text; }

        /// <summary>The labels' texts of a logo, in their order.</summary>
        static string[] Labels(F10 view, string logo)
        {
            // Controls[0] is the container inside the logo, and its children are the labels.
            return Part<Control>(view, logo).Controls[0].Controls.Cast<Control>().Select(c => c.Text).ToArray();
        }

        static void Click(Control c)
        {
            // Calling the protected OnClick runs the Click handlers with no real mouse event and
            // no shown window.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });
        }

        /// <summary>Runs the window's messages until the text shows that category (the downloads end there).</summary>
        static void WaitFor(F10 view, string title)
        {
            // Polls for at most ten seconds, pumping messages so the download handlers can fill
            // the text. A timeout then shows up as a failed StartsWith against the actual text.
            for (DateTime end = DateTime.Now.AddSeconds(10); !Text(view).StartsWith("【" + title + "】") && DateTime.Now < end; )
                Application.DoEvents();
            Assert.StartsWith("【" + title + "】", Text(view));
        }

        [Fact]
        public void DownloadsTheMissingFilesThenShowsTheTitlesAndTheFirstCategory()
        {
            using (TestHost t = new TestHost())
            {
                F10 view = (F10)t.Host.Open("F10 StockCode=SH:600000");
                WaitFor(view, "公司概况");
                // Each security gets both a .f10 and a .txt file, named by the code alone without
                // the exchange.
                Assert.True(File.Exists(Path.Combine(Local, "F10/600000.f10")) && File.Exists(Path.Combine(Local, "F10/600000.txt")));
                // The title labels list a stock's four categories in display order. The next test
                // clicks and steps through this list.
                Assert.Equal(new[] { "公司概况", "股本结构", "财务分析", "最新提示" }, Labels(view, "titleLogo"));
                // The navigation logo holds the code, then the name.
                Assert.Equal(new[] { "600000", "浦发银行" }, Labels(view, "navLogo"));
                // Lines in the shown text are separated by \n alone, so this multi-line
                // expectation matches.
                Assert.Contains("证券简称: 浦发银行\n上市日期: 1999-11-10", Text(view));
            }
        }

        [Fact]
        public void TitlesAndKeysShowACategoryGoingRoundAndTheArrowsMoveToTheNeighbours()
        {
            using (TestHost t = new TestHost())
            {
                F10 view = t.Open<F10>("F10 StockCode=SH:600000");
                WaitFor(view, "公司概况");
                RichTextBox box = Part<RichTextBox>(view, "jTextBoxContent");
                // Controls[2] is the third title, so the click jumps straight to that category.
                Click(Part<Control>(view, "titleLogo").Controls[0].Controls[2]);
                Assert.StartsWith("【财务分析】\n报告期: 2026-09-30", Text(view));
                // Space steps forward and Right wraps from the last category to the first. Back
                // wraps from the first to the last. From the fourth category, Left then Down
                // together land on the third; only their combined result is checked.
                FinancialInfoTests.Key(box, Keys.Space);
                Assert.StartsWith("【最新提示】", Text(view));
                FinancialInfoTests.Key(box, Keys.Right);
                Assert.StartsWith("【公司概况】", Text(view));
                FinancialInfoTests.Key(box, Keys.Back);
                Assert.StartsWith("【最新提示】", Text(view));
                FinancialInfoTests.Key(box, Keys.Left);
                FinancialInfoTests.Key(box, Keys.Down);
                Assert.StartsWith("【财务分析】", Text(view));

                // The change logo shows the previous security marked ▲ and the next marked ▼.
                Assert.Equal(new[] { "黄金延期▲", "招商银行▼" }, Labels(view, "changeLogo"));
                // Controls[1] is the ▼ label, so this moves to the next security and loads its
                // files. The neighbours then shift by one.
                Click(Part<Control>(view, "changeLogo").Controls[0].Controls[1]);
                WaitFor(view, "公司概况");
                Assert.Equal(new[] { "600036", "招商银行" }, Labels(view, "navLogo"));
                Assert.Equal(new[] { "浦发银行▲", "中国平安▼" }, Labels(view, "changeLogo"));
                // Two ▲ clicks step back past the starting security to a GZQH contract, whose text
                // opens with a different first category.
                Click(Part<Control>(view, "changeLogo").Controls[0].Controls[0]);
                Click(Part<Control>(view, "changeLogo").Controls[0].Controls[0]);
                WaitFor(view, "合约概况");
                Assert.Equal(new StockCode(ExchangeType.GZQH, "AU9999"), view.StockCode);
                Assert.Equal(new[] { "AU9999", "黄金延期" }, Labels(view, "navLogo"));
            }
        }

        [Fact]
        public void AnIndexFromALinkedViewIsReadFromTheIndexFolder()
        {
            using (TestHost t = new TestHost())
            {
                F10 view = t.Open<F10>("F10 StockCode=SZ:000001");
                WaitFor(view, "公司概况");
                FinancialInfoView linked = t.Open<FinancialInfoView>("财务信息 StockCode=SZ:000002");
                // PageDown on the linked view steps its list to the index SH:000001, and the F10
                // view takes that code.
                FinancialInfoTests.Key(linked, Keys.PageDown);
                WaitFor(view, "指数概况");
                Assert.Equal(new StockCode(ExchangeType.SH, "000001"), view.StockCode);
                // An index has only two categories.
                Assert.Equal(new[] { "指数概况", "编制方法" }, Labels(view, "titleLogo"));
                // The index's file goes under F10/Index. The SZ:000001 stock opened first has the
                // same code, and its file stays in F10 beside it.
                Assert.True(File.Exists(Path.Combine(Local, "F10/Index/000001.f10")) && File.Exists(Path.Combine(Local, "F10/000001.f10")));
            }
        }

        [Fact]
        public void AnOFCodeIsIgnoredFromALinkedViewAndGivenAsTheParameterShowsTheCSI300()
        {
            using (TestHost t = new TestHost())
            {
                // An OF code given as the parameter is replaced by the SZ index 399300, so the
                // view opens on the index category.
                F10 view = t.Open<F10>("F10 StockCode=OF:110011");
                WaitFor(view, "指数概况");
                Assert.Equal(new StockCode(ExchangeType.SZ, "399300"), view.StockCode);
                Assert.Equal(new[] { "399300", "沪深300" }, Labels(view, "navLogo"));
                FinancialInfoView linked = t.Open<FinancialInfoView>("财务信息 StockCode=SH:600000");
                linked.StockCode = new StockCode(ExchangeType.OF, "110011");
                // Messages are pumped once so a link from the OF code would be processed. The F10
                // view keeps both its code and its text.
                Application.DoEvents();
                Assert.Equal(new StockCode(ExchangeType.SZ, "399300"), view.StockCode);
                Assert.StartsWith("【指数概况】\n指数代码: 399300", Text(view));
            }
        }

        [Fact]
        public void AFailedDownloadShowsTheHintAndWritesNoFile()
        {
            // Settings is a static non-public dictionary on VersionUtility. Its F10Address is the
            // base of the download addresses and is pointed here at a location that does not
            // exist.
            Dictionary<string, string> settings = (Dictionary<string, string>)typeof(VersionUtility).GetProperty("Settings", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null, null);
            string address = settings["F10Address"];
            settings["F10Address"] = "file:///nowhere/F10/";
            // The finally restores the address even when an assertion fails, because the static
            // dictionary is shared by later tests.
            try
            {
                using (TestHost t = new TestHost())
                {
                    F10 view = t.Open<F10>("F10 StockCode=SZ:000002");
                    // A fixed two-second pump, since a failure gives no category header to wait
                    // for.
                    for (DateTime end = DateTime.Now.AddSeconds(2); DateTime.Now < end; )
                        Application.DoEvents();
                    // On failure the text starts with two newlines and the hint, and no .f10 file
                    // is left.
                    Assert.StartsWith("\n\n提示:", Text(view));
                    Assert.False(File.Exists(Path.Combine(Local, "F10/000002.f10")));
                }
            }
            finally
            {
                settings["F10Address"] = address;
            }
        }

        [Fact]
        public void AFileOfTheTradingDayIsReadBackAndAStaleOneIsDownloadedAgain()
        {
            // This first host downloads 000002's files. Disposing the host leaves StockData in
            // place; only this class's constructor and Dispose clear it.
            using (TestHost t = new TestHost())
            {
                F10 view = t.Open<F10>("F10 StockCode=SZ:000002");
                WaitFor(view, "公司概况");
            }
            // 000002's files in 000001's place: one written on the trading day (20261211) is shown as it is.
            string f10 = Path.Combine(Local, "F10/000001.f10"), txt = Path.Combine(Local, "F10/000001.txt");
            File.Copy(Path.Combine(Local, "F10/000002.f10"), f10);
            File.Copy(Path.Combine(Local, "F10/000002.txt"), txt);
            // With its write time on the trading day, the copied .f10 counts as current.
            File.SetLastWriteTime(f10, new DateTime(2026, 12, 11));
            using (TestHost t = new TestHost())
            {
                F10 view = t.Open<F10>("F10 StockCode=SZ:000001");
                for (DateTime end = DateTime.Now.AddSeconds(1); DateTime.Now < end; )
                    Application.DoEvents();
                // No download is expected, so the copied text is shown unchanged, with 000002's
                // code.
                Assert.StartsWith("【公司概况】\n证券代码: 000002", Text(view));
            }
            // A write time one day before the trading day makes the file stale. Opening 000001
            // then downloads its own files over the copies.
            File.SetLastWriteTime(f10, new DateTime(2026, 12, 10));
            using (TestHost t = new TestHost())
            {
                F10 view = t.Open<F10>("F10 StockCode=SZ:000001");
                // Waits on the code rather than the header, because the stale copy already starts
                // with the same header.
                for (DateTime end = DateTime.Now.AddSeconds(10); !Text(view).Contains("证券代码: 000001") && DateTime.Now < end; )
                    Application.DoEvents();
                Assert.StartsWith("【公司概况】\n证券代码: 000001\n证券简称: 平安银行", Text(view));
            }
        }
    }
}
