/*
 * Draws candlesticks for bar indexes offset through end, stopping early at the end of Opens. For
 * each bar, getX supplies the centre X, and XYUtility.GetY maps open, close, low and high into the
 * portion's range and bounds. Bars whose open equals their close are drawn as a wick plus a tick
 * in EqualColor. Rising bars get a hollow body in UpColor, and falling bars get a filled body in
 * KDownColor. A non-empty KLineColor replaces all three colours.
 */
using System.Drawing;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.IndexCenterCore.Common;
namespace BRITEZA.RENRILIN.AddIns
{
    internal class CandletickElement
    { 
        public static  void Draw(KLINEElement element,PortionInfo pi,int offset,int end,Get getX,float unitWidth,Style style,Graphics g)
        {
            Pen downPenTemp = new Pen(element.KLineColor.IsEmpty ? style.EqualColor : element.KLineColor);
            Pen upPenTemp = new Pen(element.KLineColor.IsEmpty ? style.UpColor : element.KLineColor);
            Pen downPen = new Pen(element.KLineColor.IsEmpty ? style.KDownColor : element.KLineColor);
            try
            {
                // The body is two thirds of the unit width, so a unit width of 6 gives a body of
                // 4. At a unit width of 1.5 or less the body is 1 or less, and only the wicks are
                // drawn.
                float single = (unitWidth / 3f) * 2;
                // Closes, Lows and Highs must have at least as many entries as Opens, or indexing
                // them throws.
                for (int i = offset; i <= end && i < element.Opens.Count; i++)
                {
                    float x = getX(i);
                    float y = XYUtility.GetY(element.Opens[i], pi.Range, pi.Offset, pi.Bounds);
                    float closeY = XYUtility.GetY(element.Closes[i], pi.Range, pi.Offset, pi.Bounds);
                    float lowerY = XYUtility.GetY(element.Lows[i], pi.Range, pi.Offset, pi.Bounds);
                    float upY = XYUtility.GetY(element.Highs[i], pi.Range, pi.Offset, pi.Bounds);
                    if (element.Opens[i] == element.Closes[i])
                    {
                        g.DrawLine(downPenTemp, x, lowerY, x, upY);
                        if (single > 1)
                        {
                            g.DrawLine(downPenTemp, x - single / 2, y, x + single / 2, y);

                        }
                    }
                    else if (element.Opens[i] < element.Closes[i])
                    {
                        // The two wick segments run from close to high and from low to open,
                        // leaving the body span open so the hollow rectangle stays empty inside.
                        g.DrawLine(upPenTemp, x, closeY, x, upY);
                        g.DrawLine(upPenTemp, x, lowerY, x, y);
                        if (single > 1)
                        {
                            // A body one pixel tall or less collapses to a horizontal line at the
                            // open.
                            if ((y - closeY) > 1)
                            {
                                g.DrawRectangle(upPenTemp, x - single / 2, closeY, single, y - closeY);
                            }
                            else
                            {
                                g.DrawLine(upPenTemp, x - single / 2, y, x + single / 2, y);
                            }
                        }
                    }
                    else if (element.Opens[i] > element.Closes[i])
                    {
                        g.DrawLine(downPen, x, lowerY, x, upY);
                        if (single > 1)
                        {
                            if ((closeY - y) > 1)
                            {
                                // Fills the falling body between the open and close Y values.
                                using (Brush brush = downPen.Brush)
                                    g.FillRectangle(brush, x - single / 2, y, single, closeY - y);
                            }
                            else
                            {
                                g.DrawLine(downPen, x - single / 2, y, x + single / 2, y);
                            }
                        }
                    }
                }
            }
            finally
            {
                // Placing the disposal in finally frees the three pens even if indexing or GetY
                // throws partway through the loop.
                downPenTemp.Dispose();
                upPenTemp.Dispose();
                downPen.Dispose();
            }
        }
    }
}
