/*
 * Tests the financial information view. A stock draws eight bands in the style's OtherColor, while
 * an index draws only its frame. Paging keys and the mouse wheel walk the stock list, and a linked
 * view follows. Key raises a key through Control's protected OnKeyDown, and the F10 and K-line
 * tests reuse it.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIns;
using BRITEZA.RENRILIN.Entity;
using Xunit;

namespace Tests
{
    public class FinancialInfoTests
    {
        internal static void Key(Control view, Keys key)
        {
            // Calling the handler directly needs no focus and no shown window.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new object[] { new KeyEventArgs(key) });
        }

        [Fact]
        public void ShowsTheEightRowsOfAStockAndOnlyTheFrameOfAnIndex()
        {
            using (TestHost t = new TestHost())
            {
                FinancialInfoView stock = t.Open<FinancialInfoView>("财务信息 StockCode=SH:600000");
                FinancialInfoView index = t.Open<FinancialInfoView>("财务信息 StockCode=SH:000001");
                Style style = new Style();
                Assert.Equal(8, TestHost.CountBands(TestHost.Image(stock), style.OtherColor));
                Bitmap frame = TestHost.Image(index);
                Assert.Equal(0, TestHost.CountBands(frame, style.OtherColor));
                // The pixel at the left edge, half way down, must be the frame line in ForeColor.
                Assert.Equal(style.ForeColor.ToArgb(), frame.GetPixel(0, frame.Height / 2).ToArgb());
            }
        }

        [Fact]
        public void PageKeysAndTheWheelWalkTheStockListAndTheLinkedViewFollows()
        {
            using (TestHost t = new TestHost())
            {
                FinancialInfoView first = t.Open<FinancialInfoView>("财务信息 StockCode=SH:600000");
                FinancialInfoView second = t.Open<FinancialInfoView>("财务信息 StockCode=SZ:000002");
                Key(first, Keys.PageDown);
                Assert.Equal(new StockCode(ExchangeType.SH, "600036"), first.StockCode);
                Assert.Equal(first.StockCode, second.StockCode);
                // A delta of 240 is two notches of 120. The second view follows this move as well.
                typeof(Control).GetMethod("OnMouseWheel", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(first, new object[] { new MouseEventArgs(MouseButtons.None, 0, 0, 0, 240) });
                Assert.Equal(new StockCode(ExchangeType.GZQH, "AU9999"), first.StockCode);
                Assert.Equal(first.StockCode, second.StockCode);
            }
        }
    }
}
