/*
 * Draws a STICKLINEElement as one vertical stick per position, spanning two prices inside a chart
 * portion. For each entry in PositionList, Y_Pos and the Price2 value at the same index are mapped
 * to pixels. Sticks wider than one pixel become filled or hollow boxes, or a flat line when nearly
 * zero-high; narrower ones become a plain vertical line.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using BRITEZA.RENRILIN.Entity;

using BRITEZA.IndexCenterCore.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    class StickElement
    {
        public static void Draw(STICKLINEElement element, PortionInfo pi, int offset, int end, Get getX, float unitWidth, Style style, Graphics g)
        {
            using (Pen pen = new Pen(element.StickLineColor))
            {
                pen.Width = element.LineWidth;
                switch (element.Style)
                {
                    case LineStyle.LineDashed:
                        pen.DashStyle = DashStyle.Dash;
                        break;
                    case LineStyle.LineChainDot:
                        pen.DashStyle = DashStyle.DashDot;
                        break;
                    case LineStyle.LineDotted:
                        pen.DashStyle = DashStyle.Dot;
                        break;
                    // LineCricle gets the same dotted pen as LineDotted.
                    case LineStyle.LineCricle:
                        pen.DashStyle = DashStyle.Dot;
                        break;
                    default:
                        pen.DashStyle = DashStyle.Solid;
                        break;
                }

                // StickWidth is in tenths of a slot: 8 with unitWidth 10 gives 8 pixels.
                float stickWidth = element.StickWidth * unitWidth / 10;
                float price, sticky, stickHeight, yh, yl;
                int n = 0;
                foreach (PositionElement obj in element.PositionList)
                {
                    // Skipped entries still advance n, so Price2 stays aligned with PositionList
                    // by index.
                    if (float.IsNaN(element.Price2[n])) { n++; continue; }
                    // Positions outside the inclusive offset-to-end range are not drawn.
                    if (obj.X_Pos >= offset && obj.X_Pos <= end)
                    {

                        // price holds the pixel x returned by getX; values of 0 or less are not
                        // drawn.
                        price = getX((int)obj.X_Pos);
                        if (price > 0)
                        {
                            yl = XYUtility.GetY(obj.Y_Pos, pi.Range, pi.Offset, pi.Bounds);
                            yh = XYUtility.GetY(element.Price2[n], pi.Range, pi.Offset, pi.Bounds);
                            // Orders the two y values so sticky is the top edge and stickHeight is
                            // non-negative.
                            if (yl < yh)
                            {
                                sticky = yl;
                                stickHeight = yh - yl;
                            }
                            else
                            {
                                sticky = yh;
                                stickHeight = yl - yh;
                            }

                            if (stickWidth > 1f)
                            {
                                if (stickHeight > 1f)
                                {
                                    // Type 1 or above draws a hollow outline; lower values fill
                                    // the box.
                                    if (element.Type >= 1)
                                    {
                                        g.DrawRectangle(pen, price - stickWidth / 2, sticky, stickWidth, stickHeight);
                                    }
                                    else
                                    {
                                        using (Brush brush = pen.Brush)
                                            g.FillRectangle(brush, price - stickWidth / 2, sticky, stickWidth, stickHeight);
                                    }
                                }
                                else
                                {
                                    // A stick one pixel high or less is drawn as a horizontal line
                                    // at its top.
                                    g.DrawLine(pen, price - stickWidth / 2, sticky, price + stickWidth / 2, sticky);
                                }
                            }
                            else
                            {
                                // At one pixel wide or less, a line from yl to yh replaces the
                                // box.
                                price = getX((int)obj.X_Pos);
                                g.DrawLine(pen, price, yl, price, yh);
                            }

                        }

                    }
                    n++;
                }
            }

        }
    }
}
