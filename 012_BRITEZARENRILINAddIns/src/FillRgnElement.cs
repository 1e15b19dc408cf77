/*
 * Fills the area between two data lines of one element over a range of chart columns, using a
 * single brush in the element's colour. Draw walks each column i from offset to end. It maps
 * columns i-1 and i to x through the getX delegate, maps both lines' values at those columns to y
 * through XYUtility.GetY, and adds polygons for that span. Spans where Line1's y is greater than
 * Line2's go into one path, and the opposite spans go into a second. Where the lines cross inside
 * a span, the crossing point from ElementUtility.GetCommonPoint splits it into two triangles, one
 * for each path. Both paths are filled once, after the loop, with the same brush.
 */
using System;
using System.Collections.Generic;

using BRITEZA.IndexCenterCore.Common;
using System.Drawing;
using BRITEZA.RENRILIN.Entity;
using System.Drawing.Drawing2D;

namespace BRITEZA.RENRILIN.AddIns
{
    class FillRgnElement
    {
        /// <summary>
        /// 绘图函数，对一条数据构造，然后绘图
        /// </summary>
        /// <param name="element"></param>
        /// <param name="pi"></param>
        /// <param name="getX"></param>
        /// <param name="g"></param>
        public static void Draw(FILLRGNElement element, PortionInfo pi, int offset, int end,
            Get getX, float unitWidth, Style style, Graphics g)
        {
            // Nothing is drawn for a null element or an empty position list, because that list
            // decides which spans get a fill.
            if (element == null || element.PositionList == null || element.PositionList.Count <= 0) return;

            // 定义画笔
            using (Brush b = new SolidBrush(element.RGNColor))
            {
                int X_Pos = 0;
                bool bExist = false;
                float x1, y1, y2, x2, y21, y22;

                //定义画图用的线条
                GraphicsPath gPath1 = new GraphicsPath();
                GraphicsPath gPath2 = new GraphicsPath();

                // The lambda below searches a new list built from PositionList rather than the
                // element's own list.
                List<PositionElement> plist = new List<PositionElement>(element.PositionList);
                
                for (int i = offset; i <= end; i++)
                {
                    // A span is filled when column i or column i+1 appears among the positions.
                    // For example, with positions {5} the spans ending at columns 4 and 5 are
                    // filled, and the one ending at column 6 is not.
                    bExist = plist.Exists(p => p.X_Pos == i || p.X_Pos == i + 1);

                    X_Pos = i;
                    // x1 is the span's right edge at column i and x2 its left edge at column i-1.
                    // A non-positive x from getX for either edge drops the span before the
                    // position check is used.
                    x1 = getX(X_Pos);
                    x2 = getX(X_Pos - 1);
                    if (x1 > 0 && x2 > 0)
                    {
                        if (!bExist)
                        {
                            continue;
                        }

                        // Both lines are read at both ends of the span, so Line1 and Line2 must
                        // have entries at i and at i-1.
                        y1 = XYUtility.GetY(element.Line1[X_Pos], pi.Range, pi.Offset, pi.Bounds);
                        y2 = XYUtility.GetY(element.Line2[X_Pos], pi.Range, pi.Offset, pi.Bounds);

                        y21 = XYUtility.GetY(element.Line1[X_Pos - 1], pi.Range, pi.Offset, pi.Bounds);
                        y22 = XYUtility.GetY(element.Line2[X_Pos - 1], pi.Range, pi.Offset, pi.Bounds);

                        // Spans are sorted by which line has the larger y at column i. A larger
                        // Line1 y goes to gPath1, a larger Line2 y goes to gPath2, and a tie falls
                        // to the left-edge comparison in the last branch.
                        if (y1 > y2)
                        {
                            // The same order at both ends means the lines do not cross in this
                            // span, so the whole quadrilateral between them goes into gPath1.
                            if (y21 >= y22)
                            {
                                gPath1.AddPolygon(new PointF[] { 
                                        new PointF(x2,y22),
                                        new PointF(x2, y21),
                                        new PointF(x1,y1),
                                        new PointF(x1,y2)
                                    });
                                gPath1.CloseFigure();
                            }
                            else
                            {
                                // The lines swap order inside the span. Example: y21=30 and y22=45
                                // at the left, y1=50 and y2=40 at the right. The crossing of the
                                // two segments splits the span; the right triangle, where Line1's
                                // y is larger, goes to gPath1 and the left triangle goes to
                                // gPath2.
                                PointF crosspoint = new PointF();
                                ElementUtility.GetCommonPoint(new PointF(x2, y21), new PointF(x1, y1),
                                    new PointF(x2, y22), new PointF(x1, y2), ref crosspoint);
                                gPath1.AddPolygon(new PointF[] {
                                        crosspoint,
                                        new PointF(x1, y1),
                                        new PointF(x1, y2)
                                    });
                                gPath2.AddPolygon(new PointF[] {
                                        new PointF(x2, y21),
                                        new PointF(x2, y22),
                                        crosspoint
                                    });
                                gPath1.CloseFigure();
                                gPath2.CloseFigure();
                            }
                        }
                        else if (y1 < y2)
                        {
                            // The same order at both ends means no crossing, so the whole
                            // quadrilateral goes into gPath2.
                            if (y21 <= y22)
                            {
                                gPath2.AddPolygon(new PointF[] {
                                        new PointF(x2,y21),
                                        new PointF(x2, y22),
                                        new PointF(x1,y2),
                                        new PointF(x1,y1)
                                    });
                                gPath2.CloseFigure();
                            }
                            else
                            {
                                // Mirror of the earlier crossing case: the right triangle, where
                                // Line2's y is larger, goes to gPath2 and the left triangle goes
                                // to gPath1.
                                PointF crosspoint = new PointF();
                                ElementUtility.GetCommonPoint(new PointF(x2, y21), new PointF(x1, y1),
                                    new PointF(x2, y22), new PointF(x1, y2), ref crosspoint);
                                gPath2.AddPolygon(new PointF[] {
                                        crosspoint,
                                        new PointF(x1, y1),
                                        new PointF(x1, y2)
                                    });
                                gPath1.AddPolygon(new PointF[] {
                                        new PointF(x2, y22),
                                        new PointF(x2, y21),
                                        crosspoint
                                    });
                                gPath1.CloseFigure();
                                gPath2.CloseFigure();
                            }
                        }
                        else
                        {
                            // The lines meet at column i, so the span is a triangle from the left
                            // edge to that single point, assigned by which line has the larger y
                            // at i-1. If the lines also tie at i-1, nothing is added.
                            if (y21 > y22)
                            {
                                gPath1.AddPolygon(new PointF[] {
                                        new PointF(x2,y22),
                                        new PointF(x2, y21),
                                        new PointF(x1, y1)
                                    });
                            }
                            else if (y21 < y22)
                            {
                                gPath2.AddPolygon(new PointF[] {
                                        new PointF(x2, y21),
                                        new PointF(x2, y22),
                                        new PointF(x1, y1)
                                    });
                            }
                        }
                    }
                }


                // An empty path is skipped, so FillPath is called only when at least one span
                // landed in that path.
                if (gPath1.PathData.Points.Length > 0)
                {
                    // Winding mode fills every enclosed figure even where neighbouring polygons
                    // share or overlap edges, rather than leaving alternating holes.
                    gPath1.FillMode = FillMode.Winding;
                    g.FillPath(b, gPath1);
                }
                if (gPath2.PathData.Points.Length > 0)
                {
                    gPath2.FillMode = FillMode.Winding;
                    g.FillPath(b, gPath2);
                }
                gPath1.Dispose();
                gPath2.Dispose();
            }
        }
    }
}
