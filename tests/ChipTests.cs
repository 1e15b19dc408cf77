/*
 * Opens a daily chart and a chip view side by side and checks, by counting pixels in the up and
 * down colours, that the chip view draws, follows the chart's cursor and takes the chart's stock
 * code. After the switch to SH:000001 it expects only the frame to be drawn, with no up or down
 * pixels.
 */
using System.Drawing;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIns;
using BRITEZA.RENRILIN.Entity;
using Xunit;

namespace Tests
{
    public class ChipTests
    {
        [Fact]
        public void FollowsTheChartsCursorAndShowsOnlyTheFrameOfAnIndex()
        {
            using (TestHost t = new TestHost())
            {
                t.Host.LoadDocuments(new[] { "K线图 StockCode=SH:600000", "筹码分布" });
                Application.DoEvents();
                KLineView chart = (KLineView)t.Host.Documents[0].Value;
                ChipView chip = (ChipView)t.Host.Documents[1].Value;
                Style s = KLineTests.S;
                // The clone keeps this first picture unchanged while the view is drawn again for
                // the later comparisons.
                Bitmap last = (Bitmap)TestHost.Image(chip).Clone();
                Rectangle all = new Rectangle(Point.Empty, last.Size);
                Assert.True(KLineTests.Count(last, all, s.UpColor) + KLineTests.Count(last, all, s.DownColor) > 100);
                Assert.Equal(3, TestHost.CountBands(last, s.EqualColor));

                // Moving the chart's cursor to x=60 is expected to change the chip picture, seen
                // as a different count of down-colour pixels.
                chart.SetXY(new Point(60, 100));
                Bitmap early = TestHost.Image(chip);
                Assert.NotEqual(KLineTests.Count(last, all, s.DownColor), KLineTests.Count(early, all, s.DownColor));

                chart.StockCode = new StockCode(ExchangeType.SH, "000001");
                Assert.Equal(chart.StockCode, chip.StockCode);
                Bitmap frame = TestHost.Image(chip);
                Assert.Equal(0, KLineTests.Count(frame, all, s.UpColor) + KLineTests.Count(frame, all, s.DownColor));
                // The pixel at the left edge, half way down, is expected in the fore colour of the
                // frame.
                Assert.Equal(s.ForeColor.ToArgb(), frame.GetPixel(0, frame.Height / 2).ToArgb());
            }
        }
    }
}
