/*
 * Zooms the K-line chart to a box the user drags with Ctrl and the left button inside the
 * diagram's bounds. The constructor hooks three chart mouse handlers that share rect, anchor and
 * the chart's ActionStatus. Mouse-down starts a drag only when no other action is running and sets
 * Zoom, and mouse-move reshapes the box. Mouse-up turns the box's left and right edges into bar
 * indices, narrows the visible window, redraws and sets the status back to None. DrawActiveObject
 * shows the box during the drag.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using BRITEZA.RENRILIN.Entity;


namespace BRITEZA.RENRILIN.AddIns
{
    class ZoneZoomDiagram : IActiveDiagram
    {
        private KLineView chart;
        /// <summary>
        /// Current drag box in chart pixels; it is empty when no zoom is in progress.
        /// </summary>
        private RectangleF rect;
        /// <summary>
        /// Where the drag started: the corner of the box that stays put.
        /// </summary>
        private Point anchor;

        public ZoneZoomDiagram(KLineView chart, KLineDiagram kDig)
        {
            this.chart = chart;
            rect = RectangleF.Empty;
            chart.MouseDown += (sender, e) => {
                if (Control.ModifierKeys == Keys.Control && e.Button == MouseButtons.Left && kDig.Bounds.Contains(e.Location) && chart.ActionStatus == ActionStatus.None)
                {
                    // The box starts with zero size, so nothing is drawn until the pointer moves.
                    rect.X = e.X;
                    rect.Y = e.Y;
                    anchor = e.Location;
                    chart.ActionStatus = ActionStatus.Zoom;
                }
            };
            chart.MouseUp += (sender, e) => {
                if (chart.ActionStatus == ActionStatus.Zoom)
                {
                    if (kDig.XYStatus != null)
                    {
                        // GetIndex gives a negative index for an edge off the data; the right edge
                        // then falls back to End and the left edge to Offset.
                        int nRight = XYUtility.GetIndex(rect.Right, kDig.XYStatus.N, kDig.XYStatus.Offset, kDig.Bounds);
                        if (nRight < 0) nRight = kDig.XYStatus.End;
                        int nLeft = XYUtility.GetIndex(rect.X, kDig.XYStatus.N, kDig.XYStatus.Offset, kDig.Bounds);
                        if (nLeft < 0) nLeft = kDig.XYStatus.Offset;
                        // Example: edges on bars 40 and 59 give n = 20, which becomes the new N
                        // with Offset at the left bar; a click without a drag gives n = 1 and
                        // leaves the view unchanged.
                        int n = nRight - nLeft + 1;
                        if (n > 1)
                        {
                            kDig.XYStatus.Offset = XYUtility.GetIndex(rect.X, kDig.XYStatus.N, kDig.XYStatus.Offset, kDig.Bounds);
                            kDig.XYStatus.N = n;
                            chart.Draw();
                            chart.DrawTier();
                            chart.DrawActiveObjects();
                        }
                    }

                    // Clears the box and the status whether or not the zoom was applied.
                    rect = Rectangle.Empty;
                    chart.ActionStatus = ActionStatus.None;
                }
            };
            chart.MouseMove += (sender, e) =>
            {
                // Moves outside the diagram are ignored, so the box keeps its last shape inside
                // it.
                if (chart.ActionStatus == ActionStatus.Zoom && kDig.Bounds.Contains(e.Location))
                {
                    // Keeps the width and height positive while dragging in any direction: the box
                    // spans the anchor and the pointer, its corner at whichever is smaller.
                    if (e.X > anchor.X)
                    {
                        rect.Width = e.X - anchor.X;
                        rect.X = anchor.X;
                    }
                    else
                    {
                        rect.Width = anchor.X - e.X;
                        rect.X = e.X;
                    }

                    if (e.Y > anchor.Y)
                    {
                        rect.Height = e.Y - anchor.Y;
                        rect.Y = anchor.Y;
                    }
                    else
                    {
                        rect.Height = anchor.Y - e.Y;
                        rect.Y = e.Y;
                    }
                }
            };
        }
        public void Reset()
        {

        }

        public void DrawActiveObject(Action<Rectangle> getBounds, Style style, Graphics g)
        {
            // A RectangleF counts as empty while its width or height is zero, so a box without
            // area is not drawn.
            if (!rect.IsEmpty && chart.ActionStatus == ActionStatus.Zoom)
            {
                // Reports the box, rounded up to whole pixels by Rectangle.Ceiling, before drawing
                // it.
                getBounds(Rectangle.Ceiling(rect));
                style.DrawRectangle(rect, style.TagColor, g);
            }
        }
        public void AppendContextMenuStrip(ContextMenuStrip menu)
        {
            // 没有上下文菜单项
        }
    }
}
