/*
 * Lets the user drag the boundary between two portions of a KLineView diagram up or down. Handlers
 * wired in the constructor move the chart's ActionStatus from None to SplitHover when the pointer
 * is over a splitter, then to Split on a left press, and back to None on release, when the new
 * position is committed to diagram.Portions. While dragging, DrawActiveObject draws the dashed
 * band held in rect.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 行情图插件：拖拽方式上下扩大和缩小行情图
    /// </summary>
    class Split : IActiveDiagram
    {
        /// <summary>
        /// Three-pixel band marking the splitter; an empty rect means no splitter is under the
        /// pointer, and that blocks a drag from starting.
        /// </summary>
        RectangleF rect;
        KLineView chart;
        public Split(KLineView chart, KLineDiagram diagram)
        {
            this.chart = chart;
            // Index of the hovered splitter, shared by the handlers and set only on entering
            // SplitHover.
            int iSplitter = -1;
            chart.MouseDown += delegate(object sender, MouseEventArgs e)
            {
                // 可以开始拖拽了
                if (e.Button == MouseButtons.Left && !rect.IsEmpty
                    && chart.ActionStatus == ActionStatus.SplitHover)
                {
                    chart.ActionStatus = ActionStatus.Split;
                    chart.DrawActiveObjects();
                }
            };
            chart.MouseUp += delegate(object sender, MouseEventArgs e)
            {
                if (chart.ActionStatus == ActionStatus.Split)
                {
                    // rect.Y sits one pixel above the splitter line, so adding 1 passes the line's
                    // own position.
                    diagram.Portions.SetSplitter(iSplitter, rect.Y + 1);

                    rect.X = 0;
                    rect.Y = 0;
                    rect.Width = 0;
                    rect.Height = 0;

                    chart.Cursor = System.Windows.Forms.Cursors.Default;
                    chart.Draw();
                    chart.DrawActiveObjects();
                    chart.ActionStatus = ActionStatus.None;
                }
            };
            chart.MouseMove += delegate(object sender, MouseEventArgs e)
            {
                if (chart.ActionStatus == ActionStatus.Split)
                {
                    // The band follows the pointer only while the pointer is more than 60 pixels
                    // inside the diagram's top and bottom.
                    if (e.Y - 60 > diagram.Bounds.Y && e.Y + 60 < diagram.Bounds.Bottom)
                    {
                        rect.Y = e.Y - 1f;
                        chart.DrawActiveObjects();
                    }
                }
                else if (chart.ActionStatus == ActionStatus.None
                    || chart.ActionStatus == ActionStatus.SplitHover)
                {
                    int i = diagram.Portions.GetSplitterIndex(e.Y);
                    // Only indices above zero count as splitters; while already hovering, further
                    // moves over one change nothing.
                    if (i > 0)
                    {
                        if (chart.ActionStatus == ActionStatus.None)
                        {
                            iSplitter = i;
                            rect.X = diagram.Bounds.X;
                            rect.Y = diagram.Portions[i].Portion.Bounds.Y - 1;
                            rect.Width = diagram.Bounds.Width;
                            rect.Height = 3;

                            chart.Cursor = System.Windows.Forms.Cursors.HSplit;
                            chart.ActionStatus = ActionStatus.SplitHover;
                        }
                    }
                    else if (chart.ActionStatus == ActionStatus.SplitHover)
                    {
                        // Leaving the splitter clears the band and returns to None.
                        rect.X = 0;
                        rect.Y = 0;
                        rect.Width = 0;
                        rect.Height = 0;

                        chart.Cursor = System.Windows.Forms.Cursors.Default;
                        chart.ActionStatus = ActionStatus.None;
                    }
                }
            };
        }

        #region IActiveDiagram 成员

        public void Reset()
        {
        }

        public void DrawActiveObject(Action<System.Drawing.Rectangle> getBounds, BRITEZA.RENRILIN.Entity.Style style, System.Drawing.Graphics g)
        {
            // Reports the band's rounded-up bounds to the caller before drawing it dashed in the
            // shadow colour.
            if (chart.ActionStatus == ActionStatus.Split)
            {
                getBounds(Rectangle.Ceiling(rect));
                style.DrawRectangle(rect, style.ShadowColor, DashStyle.Dash, g);
            }
        }

        #endregion


        #region IActiveDiagram 成员


        public void AppendContextMenuStrip(ContextMenuStrip menu)
        {
            
        }

        #endregion
    }
}
