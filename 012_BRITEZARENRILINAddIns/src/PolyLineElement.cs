/*
 * Draws a polyline element as straight segments between consecutive points, with a pen built from
 * the element's color, width and line style. Points are read as pixel offsets, bar-index and value
 * pairs, or percentages of the portion, depending on PositionType.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using BRITEZA.IndexCenterCore.Common;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.AddIns
{
    class PolyLineElement
    {
        public static void Draw(POLYLINEElement element, PortionInfo pi, int offset, int end, Get getX, float unitWidth, Style style, Graphics g)
        {
            using (Pen pen = new Pen(element.PolyLineColor))
            {
                pen.Width = element.LineWidth;
                // MA maps to dashes, APOLINE to dash-dot, CIRCLEDOT and WIRECROSS both to dots,
                // and any other style to solid.
                switch (element.Style)
                {
                    case LineStyle.MA:
                        pen.DashStyle = DashStyle.Dash;
                        break;
                    case LineStyle.APOLINE:
                        pen.DashStyle = DashStyle.DashDot;
                        break;
                    case LineStyle.CIRCLEDOT:
                        pen.DashStyle = DashStyle.Dot;
                        break;
                    case LineStyle.WIRECROSS:
                        pen.DashStyle = DashStyle.Dot;
                        break;
                    default:
                        pen.DashStyle = DashStyle.Solid;//线型
                        break;
                }
                // Each step pairs point i with point i + 1, so a list with fewer than two points
                // draws nothing.
                for (int i = 0; i < element.PositionList.Count - 1; i++)
                {
                    switch (element.PositionType)
                    {
                        case PositionType.Absolute:
                            // Absolute points are pixel offsets from the portion's top-left
                            // corner.
                            g.DrawLine(pen, pi.Bounds.X + element.PositionList[i].X_Pos, pi.Bounds.Y + element.PositionList[i].Y_Pos,
                                     pi.Bounds.X + element.PositionList[i + 1].X_Pos, pi.Bounds.Y + element.PositionList[i + 1].Y_Pos);
                            break;
                        // Index positions are bar indexes in x and data values in y. When a
                        // segment starts left of the visible first bar (offset), it is drawn from
                        // getX(offset) at the segment's value at that bar.
                        case PositionType.Index:
                            //点的x绝对值小于offset且下一个点的x绝对值值大于offset
                            if (element.PositionList[i].X_Pos < offset && element.PositionList[i + 1].X_Pos > offset)
                            {
                                // Linear interpolation of y at x = offset: for points (8, 10) and
                                // (12, 20) with offset 10, value = 10 + 10 * 2 / 4 = 15.
                                float value = element.PositionList[i].Y_Pos + (element.PositionList[i + 1].Y_Pos - element.PositionList[i].Y_Pos)
                                    * (offset - element.PositionList[i].X_Pos) / (element.PositionList[i + 1].X_Pos - element.PositionList[i].X_Pos);
                                // The end point's X_Pos is truncated to int before getX maps it to
                                // a pixel column.
                                g.DrawLine(pen, getX(offset), XYUtility.GetY(value, pi.Range, pi.Offset, pi.Bounds), 
                                    getX((int)element.PositionList[i + 1].X_Pos), XYUtility.GetY(element.PositionList[i + 1].Y_Pos, pi.Range, pi.Offset, pi.Bounds));
                            }
                            //点的x大于等于offset
                            if (element.PositionList[i].X_Pos >= offset && element.PositionList[i].X_Pos <= end)
                            {
                                g.DrawLine(pen, getX((int)element.PositionList[i].X_Pos), XYUtility.GetY(element.PositionList[i].Y_Pos, pi.Range, pi.Offset, pi.Bounds),
                                    getX((int)element.PositionList[i + 1].X_Pos), XYUtility.GetY(element.PositionList[i + 1].Y_Pos, pi.Range, pi.Offset, pi.Bounds));
                            }
                            break;
                        case PositionType.Relative:
                            // Relative positions are percentages of the portion's width and height
                            // from its top-left corner. For example, X 20% of a width 400 at X 100
                            // gives 180.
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
