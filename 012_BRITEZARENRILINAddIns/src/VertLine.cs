/*
 * Draws a VERTLINEElement as vertical lines spanning the pane's full height, one per PositionList
 * entry, using the element's color, width and dash style. PositionType decides how X_Pos becomes a
 * pixel column; any other position type draws nothing.
 */
using System.Drawing;

using BRITEZA.IndexCenterCore.Common;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.AddIns
{
    class VertLine
    {
        public static void Draw(VERTLINEElement element, PortionInfo pi, int offset, int end, Get getX, float unitWidth, Style style, Graphics g)
        {
            float x;
            float top = pi.Bounds.Top;
            float bottom = pi.Bounds.Bottom;
            // The pen is disposed in the finally block even if drawing throws.
            Pen p = new Pen(element.VertLineColor);
            try {
                p.Width = element.LineWidth;
                switch (element.Style)
                {
                    // LS_POINT and LS_DOT both give a dotted pen; any style not listed draws
                    // solid.
                    case LineStyle.LS_DASH:
                        p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                        break;
                    case LineStyle.LS_DASHDOT:
                        p.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
                        break;
                    case LineStyle.LS_DOT:
                        p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        break;
                    case LineStyle.LS_POINT:
                        p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        break;
                    default:
                        p.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        break;
                }
                for (int index = 0; index < element.PositionList.Count; index++)
                {
                    switch (element.PositionType)
                    {
                        case PositionType.PT_VALUE:
                            // X_Pos is a pixel offset from the pane's left edge.
                            x = pi.Bounds.X + element.PositionList[index].X_Pos;
                            g.DrawLine(p, x, top, x, bottom);
                            break;
                        case PositionType.PT_INDEX:
                            // X_Pos is a bar index. Only bars within offset..end are mapped
                            // through getX, and a non-positive x is skipped.
                            if (element.PositionList[index].X_Pos >= offset && element.PositionList[index].X_Pos <= end)
                            {
                                x = getX((int)element.PositionList[index].X_Pos);
                                if (x > 0)
                                {
                                    g.DrawLine(p, x, top, x, bottom);
                                }
                            }
                            break;
                        case PositionType.PT_PERCENT:
                            // X_Pos is a percentage of the width: left edge 10, width 400 and
                            // X_Pos 25 give x = 110.
                            x = pi.Bounds.X + pi.Bounds.Width * element.PositionList[index].X_Pos / 100;
                            g.DrawLine(p, x, top, x, bottom);
                            break;
                    }
                }
            } finally {
                if (p != null) p.Dispose();
            }
        }
    }
}
