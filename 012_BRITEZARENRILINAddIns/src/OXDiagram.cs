/*
 * Provides the crosshair layer of a K-line chart: a toggled cursor mode with a floating detail
 * window and dotted guide lines, plus value and date tags at the chart edges. The constructor
 * wires double-click and arrow or Escape keys on the chart to the Vernier property, whose state is
 * simply the floating window's visibility. Init must supply the bar data, stock data and cursor
 * status before DrawActiveObject paints anything. Each time it paints, DrawActiveObject reports
 * the rectangle of every tag, marker and guide line through the getBounds callback.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using BRITEZA.RENRILIN.Controls;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.IndexCenterCore.Common;
using StockInfo = BRITEZA.RENRILIN.Entity.StockInfo;
using System.Windows.Forms;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// K线图
    /// </summary>
    class OXDiagram : IDiagram
    {
        private JChart chart;
        private KLineDiagram diagram;
        /// <summary>
        /// The floating detail window is created and owned here; the caller supplies the chart and
        /// diagram.
        /// </summary>
        private KLineFloat flyKLine;
        /// <summary>
        /// Set only by Init; until then xyStatus and sd are null and DrawActiveObject draws
        /// nothing, while a null kd is tolerated by the date tag.
        /// </summary>
        private XYStatus xyStatus;
        private StockData sd;
        private KLineData[] kd;

        public OXDiagram(JChart chart, KLineDiagram diagram)
        {
            this.chart = chart;
            this.diagram = diagram;
            // The window starts hidden, so Vernier starts false.
            flyKLine = new KLineFloat(chart);
            flyKLine.Size = new Size(160, 220);
            flyKLine.Visible = false;
            chart.MouseDoubleClick += new MouseEventHandler(
                (sender, e) =>
                {
                    // A left double-click toggles the crosshair only while the first portion is
                    // current and AllowSetParms returns false for the click point.
                    if (e.Button == MouseButtons.Left && diagram.Portions.CurrentIndex == 0 && !diagram.Portions.CurrentItem.AllowSetParms(e.Location))
                    {
                        Vernier = !Vernier;
                    }
                }
                );
            chart.KeyDown += new KeyEventHandler(
                (sender, e) =>
                {
                    // Left or Right with the crosshair off jumps to the last bar, turns it on and
                    // marks the key handled; with it already on, the key is left unhandled here.
                    // Escape turns it off.
                    switch (e.KeyCode)
                    {
                        case Keys.Right:
                        case Keys.Left:
                            if (!Vernier)
                            {
                                diagram.MoveToLast();
                                Vernier = true;
                                e.Handled = true;
                            }
                            break;
                        case Keys.Escape:
                            Vernier = false;
                            break;
                    }
                }
                );
        }

        public bool Vernier
        {
            get
            {
                return flyKLine.Visible;
            }
            set
            {
                // Setting the value it already has does nothing, so no redraw happens.
                if (flyKLine.Visible != value)
                {
                    if (value)
                    {
                        //避免弹出的窗口遮住菜单栏
                        flyKLine.Show(chart.FindForm());
                    }
                    else
                    {
                        flyKLine.Hide();
                    }
                    // Both the chart and its active objects are redrawn so guide lines and markers
                    // match the new state.
                    chart.Draw();
                    chart.DrawActiveObjects();
                }
            }
        }

        public void Reset(StockData sd)
        {

        }

        public void Init(KLineData[] kd, StockData sd, XYStatus xyStatus)
        {
            this.kd = kd;
            this.sd = sd;
            this.xyStatus = xyStatus;
        }

        public void DrawElement(int i, float x, float w, Style style, Graphics g)
        {
            
        }

        public void DrawActiveObject(Action<Rectangle> getBounds, Style style, Graphics g)
        {
            if (xyStatus != null && sd != null)
            {
                flyKLine.BackColor = style.BackColor;
                Rectangle chartBounds = Rectangle.Ceiling(diagram.Bounds);
                StockInfo si = sd.Get<StockInfo>();
                // Value tags are 60 px wide and one row high, placed just right of the chart's
                // right edge.
                int tagWidth = 60;
                int tagHeight = style.RowHeight;
                int x = XYUtility.GetX(xyStatus.Current, xyStatus.N, xyStatus.Offset, chartBounds);
                int y = xyStatus.Y;
                if (y >= chartBounds.Y && y <= chartBounds.Bottom)
                {
                    // The portion under y is needed to turn the pixel row into a data value; no
                    // portion means no value tag.
                    KLinePortion portion = diagram.Portions.Find(y);
                    if (portion != null)
                    {
                        Rectangle rect = new Rectangle(chartBounds.Right, y - tagHeight, tagWidth, tagHeight);
                        getBounds(rect);
                        style.FillRectangle(rect, style.ShadowColor, g);
                        style.DrawRectangle(rect, style.ForeColor, g);
                        // A zero range shows 0 instead of calling GetData.
                        float data = portion.Portion.Range == 0 ? 0 : XYUtility.GetData(y, portion.Portion.Range, portion.Portion.Offset, portion.Portion.Bounds);
                        // Magnitudes of 10,000 or more are shown in 万 with no decimals, e.g.
                        // 123456 becomes 12.3456 and prints as 12万; smaller values use the stock's
                        // Decimals, e.g. 9.5 with 2 prints as 9.50.
                        style.DrawString(Math.Abs(data) >=10000 ? string.Format("{0:F0}万", data/10000) : string.Format("{0:F" + si.Decimals + "}", data), style.TagColor, rect, g);
                    }
                }
                if (x >= chartBounds.X && x <= chartBounds.Right)
                {
                    #region x轴x坐标值的框框和文字
                    // TradeDate is an integer the custom format splits into 4, 2 and 2 digits; if
                    // kd is null or Current is past its end, 0 is formatted instead.
                    string date = string.Format("{0:0000年00月00日}", kd != null && kd.Length > xyStatus.Current ? kd[xyStatus.Current].TradeDate : 0);
                    // TradeTime is split the same way into two-digit hours and minutes, e.g. 930
                    // becomes 09时30分.
                    if (kd != null && kd.Length > xyStatus.Current && kd[xyStatus.Current].TradeTime > 0)
                    {
                        //有些数据源传入的Datetime有小时分钟，有些没有。
                        date += string.Format(" {0:00时00分}", kd[xyStatus.Current].TradeTime);
                    }
                    Rectangle rect = new Rectangle(x, chartBounds.Bottom, (int)(Math.Ceiling(g.MeasureString(date, style.DefaultFont).Width)), tagHeight);
                    // When the date tag would run past the 60 px value-tag column, it is moved to
                    // end at x instead of starting there, and the triangle marker flips to the
                    // left of x to match.
                    if (x + rect.Width > chartBounds.Right + tagWidth)//超出绘图区最右端+60:y轴右边的中间纵分隔线的x像素坐标
                    {
                        rect.X -= rect.Width;
                        // The triangle marker at the foot of the cursor column is drawn only while
                        // the crosshair is off.
                        if (!Vernier)
                        {
                            getBounds(new Rectangle(x - 10, chartBounds.Bottom - 10, 10, 10));
                            style.FillPolygon(new PointF[]
                                {
                                    new PointF(x, chartBounds.Bottom - 10),
                                    new PointF(x - 10, chartBounds.Bottom),
                                    new PointF(x, chartBounds.Bottom)
                                }, style.ForeColor, g);
                        }
                    }
                    else
                    {
                        if (!Vernier)
                        {
                            getBounds(new Rectangle(x, chartBounds.Bottom - 10, 10, 10));
                            style.FillPolygon(new PointF[]
                            {
                                new PointF(x, chartBounds.Bottom - 10),
                                new PointF(x + 10, chartBounds.Bottom),
                                new PointF(x, chartBounds.Bottom)
                            }, style.ForeColor, g);
                        }
                    }
                    getBounds(rect);
                    style.FillRectangle(rect, style.ShadowColor, g);
                    style.DrawRectangle(rect, style.ForeColor, g);
                    style.DrawString(date, style.TagColor, rect, g);
                    #endregion
                }
                // In crosshair mode each guide line is a dotted one-pixel strip in TagColor at
                // alpha 150, drawn only when its coordinate lies within the chart.
                if (Vernier)
                {
                    //绘制横线和纵线
                    if (y >= chartBounds.Y && y <= chartBounds.Bottom)
                    {
                        getBounds(new Rectangle(chartBounds.X, y, chartBounds.Width, 1));
                        style.DrawHLine(y, chartBounds, Color.FromArgb(150, style.TagColor), DashStyle.Dot, g);
                    }
                    if (x >= chartBounds.X && x <= chartBounds.Right)
                    {
                        getBounds(new Rectangle(x, chartBounds.Y, 1, chartBounds.Height));
                        style.DrawVLine(x, chartBounds, Color.FromArgb(150, style.TagColor), DashStyle.Dot, g);
                    }
                    //绘制fly框框
                    KLineData cd;
                    float cx;
                    StockCode code;
                    // The floating window shows the bar the diagram reports as current, with its x
                    // position and stock code.
                    diagram.GetKDataItem(out cd, out cx, out code);
                    flyKLine.Draw(style, sd, cd, cx, code);
                }
            }
        }
    }
}
