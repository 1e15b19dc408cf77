/*
 * Draws a part-line element as separate line segments on one chart portion. It builds a pen from
 * the element's color, width and line style, then takes PositionList points in pairs. PositionType
 * decides how each point becomes screen coordinates: pixel offsets, bar index and price, or
 * percentages of the portion.
 */
using System;
using System.Drawing;
using System.Resources;
using BRITEZA.IndexCenterCore.Common;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.AddIns
{
    class PartLineElement
    {
        /// <summary>
        /// offset and end bound the visible bar indexes, and getX maps a bar index to a screen x.
        /// </summary>
        public static void Draw(PARTLINEElement element, PortionInfo pi, int offset, int end, Get getX, float unitWidth, Style style, Graphics g)
        {
            using (Pen pen = new Pen(element.PartLineColor))
            {
                pen.Width = element.LineWidth;
                // Any style not listed here is drawn solid.
                switch (element.Style)
                {
                    case LineStyle.重划线:
                        pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                        break;
                    case LineStyle.点划线:
                        pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
                        break;
                    case LineStyle.点线:
                        pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        break;
                    case LineStyle.折线:
                        pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        break;
                    default:
                        pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        break;
                }

                // Points are paired 0–1, 2–3 and so on; with 5 points only two segments are drawn
                // and the last point is ignored, and with fewer than 2 points nothing is drawn.
                for (int i = 0; i <= element.PositionList.Count - 2; i += 2)
                {
                    switch (element.PositionType)
                    {
                        // Pixel offsets from the portion's top-left corner.
                        case PositionType.StockPrice:
                            g.DrawLine(pen, pi.Bounds.X + element.PositionList[i].X_Pos,
                                pi.Bounds.Y + element.PositionList[i].Y_Pos,
                                pi.Bounds.X + element.PositionList[i + 1].X_Pos,
                                pi.Bounds.Y + element.PositionList[i + 1].Y_Pos);
                            break;
                        case PositionType.Standard:
                            //判断点是否在窗口可视区中
                            if (element.PositionList[i].X_Pos >= offset && element.PositionList[i].X_Pos <= end)
                            {
                                float x = getX((int)element.PositionList[i].X_Pos);
                                float x2 = getX((int)element.PositionList[i + 1].X_Pos);
                                // A pair is skipped when either x is 0 or less, or when either
                                // price is NaN; prices are turned into y through the portion's
                                // range and offset.
                                if (x > 0 && x2 > 0 && !float.IsNaN(element.PositionList[i].Y_Pos) && !float.IsNaN(element.PositionList[i + 1].Y_Pos))
                                {
                                    g.DrawLine(pen, x,
                                        XYUtility.GetY(element.PositionList[i].Y_Pos, pi.Range, pi.Offset, pi.Bounds),
                                        x2,
                                        XYUtility.GetY(element.PositionList[i + 1].Y_Pos, pi.Range, pi.Offset, pi.Bounds));
                                }
                            }
                            break;
                        case PositionType.Vision:
                            // Vision positions are percentages of the bounds' width and height from
                            // their top-left corner, e.g. X_Pos 50 with Bounds.X 20 and Width 400
                            // gives 220.
                            g.DrawLine(pen, pi.Bounds.X + pi.Bounds.Width * element.PositionList[i].X_Pos / 100,
                                pi.Bounds.Y + pi.Bounds.Height * element.PositionList[i].Y_Pos / 100,
                                pi.Bounds.X + pi.Bounds.Width * element.PositionList[i + 1].X_Pos / 100,
                                pi.Bounds.Y + pi.Bounds.Height * element.PositionList[i + 1].Y_Pos / 100);
                            break;
                    }
                }
            }
        }
    }
}
