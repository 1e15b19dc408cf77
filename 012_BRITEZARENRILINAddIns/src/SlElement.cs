/*
 * Draws an SLElement's line segments onto a Graphics surface for one chart portion. It builds a
 * pen from the element's colour, width and line style. It then takes each position whose X lies
 * within offset..end and turns it into a two-point segment. Positive-length entries get data-space
 * endpoints from ElementUtility.GetSLPoint, which are then mapped to pixels. Other entries are
 * mapped to pixels first and extended by GetSLPoint1. A segment is drawn only when both pixel X
 * values are positive.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.IndexCenterCore;
using BRITEZA.IndexCenterCore.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    class SlElement
    {
        public static void Draw(SLElement element, PortionInfo pi, int offset, int end, Get getX, float unitWidth, Style style, Graphics g)
        {
            using (Pen pen = new Pen(element.LineColor))
            {
                pen.Width = element.LineWidth;
                // Dotted and SDotted both become Dot; any style not listed here draws solid.
                switch (element.Style)
                {
                    case LineStyle.Dashed:
                        pen.DashStyle = DashStyle.Dash;
                        break;
                    case LineStyle.Dotted:
                    case LineStyle.SDotted:
                        pen.DashStyle = DashStyle.Dot;
                        break;
                    case LineStyle.DashDot:
                        pen.DashStyle = DashStyle.DashDot;
                        break;
                    default:
                        pen.DashStyle = DashStyle.Solid;
                        break;
                }
                float x1, y1, x2, y2;
                PointF[] pf = null;
                // PositionList, Lengths and Slopes are read with the same index, so Lengths and
                // Slopes need at least as many entries as PositionList.
                for (int i = 0; i < element.PositionList.Count; i++)
                    if (element.PositionList[i].X_Pos >= offset && element.PositionList[i].X_Pos <= end)
                    {
                        if (element.Lengths[i] > 0)
                        {
                            pf = ElementUtility.GetSLPoint(new PointF(element.PositionList[i].X_Pos, element.PositionList[i].Y_Pos), element.ExtendTag, element.Slopes[i], element.Lengths[i], pi);
                            x1 = getX((int)pf[0].X);
                            y1 = XYUtility.GetY(pf[0].Y, pi.Range, pi.Offset, pi.Bounds);
                            x2 = getX((int)pf[1].X);
                            y2 = XYUtility.GetY(pf[1].Y, pi.Range, pi.Offset, pi.Bounds);
                            // Y clamping applies only to sloped lines with a finite slope; a zero,
                            // NaN or infinite slope keeps the unclamped Y, which can fall outside
                            // Bounds.
                            if (element.Slopes[i] != 0 && !float.IsNaN(element.Slopes[i]) && !float.IsInfinity(element.Slopes[i]))
                            {
                                if (y1 < pi.Bounds.Top)
                                    y1 = pi.Bounds.Top;
                                else if (y1 > pi.Bounds.Bottom)
                                    y1 = pi.Bounds.Bottom;
                                if (y2 < pi.Bounds.Top)
                                    y2 = pi.Bounds.Top;
                                else if (y2 > pi.Bounds.Bottom)
                                    y2 = pi.Bounds.Bottom;
                            }

                            // If getX returns 0 or less for either endpoint, the segment is
                            // skipped.
                            if (x1 > 0 && x2 > 0)
                                g.DrawLine(pen, x1, y1, x2, y2);
                        }
                        else
                        {
                            // The anchor is converted to pixels here, so GetSLPoint1 works in
                            // pixel space and its points are drawn without further mapping.
                            x1 = getX((int)element.PositionList[i].X_Pos);
                            // A NaN Y position skips the entry instead of reaching GetY.
                            if (x1 > 0 && !float.IsNaN(element.PositionList[i].Y_Pos))
                            {
                                y1 = XYUtility.GetY(element.PositionList[i].Y_Pos, pi.Range, pi.Offset, pi.Bounds);
                                pf = ElementUtility.GetSLPoint1(new PointF(x1, y1), element.ExtendTag, element.Slopes[i], element.Lengths[i], pi);
                                // Each endpoint is clamped on its own; for example, with Top 10, a
                                // Y of 4 becomes 10 while the other endpoint is left alone.
                                if (pf[0].Y < pi.Bounds.Top)
                                    pf[0].Y = pi.Bounds.Top;
                                else if (pf[0].Y > pi.Bounds.Bottom)
                                    pf[0].Y = pi.Bounds.Bottom;
                                if (pf[1].Y < pi.Bounds.Top)
                                    pf[1].Y = pi.Bounds.Top;
                                else if (pf[1].Y > pi.Bounds.Bottom)
                                    pf[1].Y = pi.Bounds.Bottom;
                                if (pf[0].X > 0 && pf[1].X > 0)
                                    g.DrawLine(pen, pf[0], pf[1]);
                            }
                        }
                    }
            }
        }
    }
}
