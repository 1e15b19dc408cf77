/*
 * Shows a PriceDifference control over the bottom DiagramHeight pixels of the K-line diagram and
 * hides it when the diagram is turned off. The control is created hidden and added to the chart's
 * Controls in the constructor. The IsActivated setter does all placement and shows the control.
 * DrawCoordinate draws the label only while the control is visible, so the label appears and
 * disappears with it. StockCode and Zoom pass straight through to the control.
 */
using System;
using System.Drawing;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 股指期货基差图：在指标区下方放一个PriceDifference，只在IF合约时启用
    /// </summary>
    internal class PriceDifferenceDiagram : IDiagram
    {
        /// <summary>
        /// Fixed band height in pixels; Height reports it and both IsActivated and DrawCoordinate
        /// measure up from the diagram bottom by it.
        /// </summary>
        private const float DiagramHeight = 100;

        private KLineView chart;
        private KLineDiagram diagram;
        private PriceDifference priceDifference;
        /// <summary>
        /// Only stored and returned by Visible; whether the control shows is decided by
        /// IsActivated.
        /// </summary>
        private bool visible = true;

        public PriceDifferenceDiagram(KLineView chart, KLineDiagram diagram, Style style)
        {
            this.chart = chart;
            this.diagram = diagram;
            priceDifference = new PriceDifference(chart);
            // Starts hidden so nothing covers the chart until IsActivated is set true.
            priceDifference.Visible = false;
            // As a child of the chart the control is laid out in chart coordinates, the same space
            // as diagram.Bounds.
            chart.Controls.Add(priceDifference);
        }

        /// <summary>
        /// 是否显示基差图
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        /// <summary>
        /// 启用时显示在图形主区域的底部，显示出来或尺寸改变后按代码重画
        /// </summary>
        public bool IsActivated
        {
            set
            {
                if (value)
                {
                    RectangleF b = diagram.Bounds;
                    // Example: diagram bounds X=10, Y=20, Width=500, Height=400 give Bottom=420
                    // and a control rectangle of (10, 320, 560, 100); the extra 60 spans the strip
                    // right of the diagram that DrawCoordinate labels, and Ceiling rounds any
                    // fractional edge up to whole pixels.
                    Rectangle bounds = Rectangle.Ceiling(new RectangleF(b.X, b.Bottom - DiagramHeight, b.Width + 60, DiagramHeight));
                    // Skips work when already shown at the same rectangle, so repeated activation
                    // does not reset the stock code.
                    if (!priceDifference.Visible || priceDifference.Bounds != bounds)
                    {
                        priceDifference.Bounds = bounds;
                        priceDifference.Visible = true;
                        priceDifference.StockCode = diagram.StockCode;
                    }
                }
                else
                {
                    // Bounds are kept when hiding; the next activation still passes the check
                    // above because the control is hidden.
                    priceDifference.Visible = false;
                }
            }
        }

        public float Height
        {
            get { return DiagramHeight; }
        }

        public StockCode StockCode
        {
            set { priceDifference.StockCode = value; }
        }

        public void Zoom(bool zoom)
        {
            priceDifference.Zoom(zoom);
        }

        /// <summary>
        /// 启用时在基差图右侧标出名称
        /// </summary>
        public void DrawCoordinate(RectangleF bounds, Style style, Graphics g)
        {
            if (priceDifference.Visible)
            {
                // One row high, at the top of the band, in the 60-pixel column past the diagram's
                // right edge.
                RectangleF rect = new RectangleF(diagram.Bounds.Right, diagram.Bounds.Bottom - DiagramHeight, 60, style.RowHeight);
                style.DrawString("基差", style.TagColor, rect, g);
            }
        }

        #region IDiagram 成员

        public void DrawActiveObject(Action<Rectangle> getBounds, Style style, Graphics g)
        {
        }

        public void DrawElement(int i, float x, float w, Style style, Graphics g)
        {
        }

        public void Init(KLineData[] kd, StockData sd, XYStatus xyStatus)
        {
        }

        public void Reset(StockData sd)
        {
        }

        #endregion
    }
}
