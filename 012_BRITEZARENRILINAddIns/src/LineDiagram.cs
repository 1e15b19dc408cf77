/*
 * Draws one indicator output line into a chart portion for bar indices offset through end. Each
 * value is mapped to a y with XYUtility.GetY over the portion's range and bounds, and each index
 * is mapped to an x through the getX callback. A STABLE_VALUE line becomes a single horizontal
 * segment. A CONTINUE_VALUE line is first shifted by its own Offset, then drawn as volume bars,
 * baseline sticks, or a path, point or stick series, depending on its LineStyle. Each pen that is
 * created is disposed in a finally block.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.IndexCenterCore.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    internal class LineDiagram
    {
        public static void Draw(KLineData[] kd, OutputLines line, PortionInfo pi, int offset, int end, Get getX, float y0, float unitWidth, Style style, Graphics g)
        {
            if (line.ValueType == Value_Type.STABLE_VALUE)
            {
                Pen p = new Pen(line.LineColor);
                try
                {
                    // A constant value spans from the x of offset to the x of end at one y.
                    float y = XYUtility.GetY(line.CurrentValue, pi.Range, pi.Offset, pi.Bounds);
                    g.DrawLine(p, getX(offset), y, getX(end), y);
                }
                finally
                {
                    p.Dispose();
                }
            }
            else if (line.ValueType == Value_Type.CONTINUE_VALUE)
            {
                // Without values, a continuous line draws nothing.
                if (null == line.CurrentValues)
                    return;
                float[] values = new float[line.CurrentValues.Length];
                // Values shift right by line.Offset, so the first computed value lands at that
                // slot. With 5 values and Offset 2, slots 2 to 4 get source items 0 to 2, the last
                // two source items are dropped, and the loop below fills slots 0 and 1 with NaN.
                Array.Copy(line.CurrentValues, 0, values, line.Offset, line.CurrentValues.Length - line.Offset);
                if (line.Offset > 0)
                {
                    for (int i = 0; i < line.Offset; i++)
                    {
                        values[i] = float.NaN;
                    }
                }
                if (line.LineStyle == LineStyle.VOL)
                {
                    // Bar width is two thirds of a unit. A unitWidth of 6 gives 4 and draws
                    // rectangles, while 1.2 gives 0.8, which is not above 1, so each bar shrinks
                    // to a vertical line.
                    float width = unitWidth / 3.0f * 2;
                    Pen upPen = new Pen(style.UpColor);
                    Pen downPen = new Pen(style.KDownColor);
                    try
                    {
                        upPen.Width = line.Width;
                        downPen.Width = line.Width;
                        // The loop stops at the first index outside 0 to values.Length-1, so a
                        // negative offset draws nothing.
                        for (int i = offset; i <= end && i >= 0 && i < values.Length; i++)
                        {
                            float x = getX(i);
                            float y = XYUtility.GetY(values[i], pi.Range, pi.Offset, pi.Bounds);
                            // A slot with no value (NaN) draws no bar.
                            if (x >= 0 && !float.IsNaN(y))
                            {
                                // Bar color follows that bar's own prices. LastPx at or above
                                // OpenPx draws an outlined up bar from the value down to baseline
                                // y0, and a lower LastPx draws a filled down bar.
                                if (kd[i].LastPx >= kd[i].OpenPx)
                                {
                                    if (width > 1.0f)
                                    {
                                        g.DrawRectangle(upPen, x - (width / 2), y, width, y0 - y);
                                    }
                                    else
                                    {
                                        g.DrawLine(upPen, x, y, x, y0);
                                    }
                                }
                                else if (kd[i].LastPx < kd[i].OpenPx)
                                {
                                    if (width > 1.0f)
                                    {
                                        using (Brush brush = downPen.Brush)
                                            g.FillRectangle(brush, x - (width / 2), y, width, y0 - y);
                                    }
                                    else
                                    {
                                        g.DrawLine(downPen, x, y, x, y0);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        upPen.Dispose();
                        downPen.Dispose();
                    }
                }
                else if (line.LineStyle == LineStyle.VOLSTICK)
                {
                    // A dotted baseline is drawn at y0, and each stick runs from the value to it.
                    // Sticks above the baseline (smaller y) use UpColor, sticks below use
                    // DownColor, and a value exactly on the baseline draws nothing.
                    style.DrawHLine(y0, pi.Bounds, style.TagColor, DashStyle.Dot, g);

                    Pen upPen = new Pen(style.UpColor);
                    Pen downPen = new Pen(style.DownColor);
                    try
                    {
                        upPen.Width = line.Width;
                        downPen.Width = line.Width;
                        for (int i = offset; i <= end && i >= 0 && i < values.Length; i++)
                        {
                            float x = getX(i);
                            float y = XYUtility.GetY(values[i], pi.Range, pi.Offset, pi.Bounds);
                            if (x >= 0)
                            {
                                if (y < y0)
                                {
                                    g.DrawLine(upPen, x, y, x, y0);
                                }
                                else if (y > y0)
                                {
                                    g.DrawLine(downPen, x, y, x, y0);
                                }
                            }
                        }
                    }
                    finally
                    {
                        upPen.Dispose();
                        downPen.Dispose();
                    }
                }
                else
                {
                    Pen p=new Pen(line.LineColor);
                    try
                    {
                    // Dash lengths are multiples of the pen width. They are set on the shared pen
                    // and take effect when the whole path is drawn at the end.
                    float[] pattern = new float[] { 20.0f, 5.0f };
                    float[] pattern2 = new float[] { 20.0f, 5.0f, 8, 5.0f };
                    float[] pattern3 = new float[] { 8, 5.0f };
                    p.Width = line.Width;
                    using (GraphicsPath path = new GraphicsPath())
                    {
                        // A non-positive range returns before anything is drawn, and the finally
                        // block still disposes the pen.
                        if (pi.Range <= 0)
                        {
                            return;
                        }
                        // y0 is pulled inside the bounds, so sticks end one pixel above the bottom
                        // edge.
                        if (y0 > pi.Bounds.Bottom)
                        {
                            y0 = pi.Bounds.Bottom - 1;
                        }
                        for (int index = offset; index <= end && index >= 0 && index < values.Length; ++index)
                        {
                            float x = getX(index);
                            float y = XYUtility.GetY(values[index], pi.Range, pi.Offset, pi.Bounds);
                            // Points with negative or NaN y are skipped, and a y below the bottom
                            // edge is clamped to it.
                            if (x >= 0 && y >= 0)
                            {
                                if (y > pi.Bounds.Bottom)
                                { y = pi.Bounds.Bottom; }
                                switch (line.LineStyle)
                                {
                                    case LineStyle.LINE:
                                        // A zero-length line still joins the path's current
                                        // figure, so consecutive points form one connected
                                        // polyline when the path is drawn.
                                        path.AddLine(x, y, x, y);
                                        break;
                                    case LineStyle.POINT:
                                        path.AddEllipse(x, y, 2, 2);
                                        break;
                                    case LineStyle.CROSSDOT:
                                        // Crosses and sticks are drawn immediately rather than
                                        // through the path.
                                        g.DrawLine(p, x - 2, y, x + 2, y);
                                        g.DrawLine(p, x, y - 2, x, y + 2);
                                        break;
                                    case LineStyle.DOTLINE:
                                        p.DashPattern = pattern;
                                        p.DashStyle = DashStyle.Custom;
                                        path.AddLine(x, y, x, y);
                                        break;
                                    case LineStyle.DASHLINE:
                                        p.DashPattern = pattern2;
                                        p.DashStyle = DashStyle.Custom;
                                        path.AddLine(x, y, x, y);
                                        break;
                                    case LineStyle.DOTDASHLINE:
                                        p.DashPattern = pattern3;
                                        p.DashStyle = DashStyle.Custom;
                                        path.AddLine(x, y, x, y);
                                        break;
                                    case LineStyle.COLORSTICK:
                                        // COLORSTICK draws both the connecting polyline and a
                                        // stick down to the baseline.
                                        path.AddLine(x, y, x, y);
                                        g.DrawLine(p, x, y, x, y0);
                                        break;
                                    case LineStyle.CIRCLEDOT:
                                        path.AddEllipse(x, y, 1, 1);
                                        break;
                                    case LineStyle.STICK:
                                        g.DrawLine(p, x, y, x, y0);
                                        break;
                                    // These styles add nothing here; VOL and VOLSTICK are handled
                                    // by the branches above.
                                    case LineStyle.VOL:
                                    case LineStyle.VOLSTICK:
                                    case LineStyle.CROSSSTICK:
                                    default:
                                        break;
                                }
                            }
                        }
                        g.DrawPath(p, path);
                    }
                }
                finally
                {
                    p.Dispose();
                }
            }
        }
    }
    }
}
