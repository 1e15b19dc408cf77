/*
 * Lets the user measure a run of bars. The menu item puts the chart into ZoneStat mode with a
 * cross cursor. A left press inside the diagram then sets start and end to the bar under the
 * mouse, each move updates end and redraws, and release leaves the mode but keeps the range.
 * DrawActiveObject shades the range in whichever order the ends lie, and once dragging stops it
 * adds a box of statistics. The mouse handlers, Reset and the drawing share start, end and
 * dragging, with start below zero meaning no range.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 区间统计：菜单进入后在图中拖出一段区间，显示区间内的开高低收、涨跌、振幅和成交量额，Esc退出
    /// </summary>
    internal class ZoneStatDiagram : IActiveDiagram
    {
        private KLineView chart;
        private KLineDiagram diagram;
        /// <summary>
        /// -1 means no range; end may be below start when dragging leftwards.
        /// </summary>
        private int start = -1;
        private int end = -1;
        /// <summary>
        /// While true only the shaded band is drawn, not the statistics box.
        /// </summary>
        private bool dragging = false;

        public ZoneStatDiagram(KLineView chart, KLineDiagram diagram)
        {
            this.chart = chart;
            this.diagram = diagram;
            chart.MouseDown += (sender, e) =>
            {
                // Only in ZoneStat mode; after release the mode is None, so a later press leaves
                // the finished range on screen until Esc or the menu item.
                if (chart.ActionStatus == ActionStatus.ZoneStat && e.Button == MouseButtons.Left && diagram.Bounds.Contains(e.Location))
                {
                    start = end = GetIndex(e.X);
                    dragging = true;
                }
            };
            chart.MouseMove += (sender, e) =>
            {
                if (dragging)
                {
                    // No bounds test here: a move outside the diagram still updates end, which
                    // GetIndex clamps.
                    end = GetIndex(e.X);
                    chart.DrawActiveObjects();
                }
            };
            chart.MouseUp += (sender, e) =>
            {
                if (dragging)
                {
                    dragging = false;
                    // Leaving the mode on release makes each range a single drag.
                    chart.ActionStatus = ActionStatus.None;
                    chart.Cursor = Cursors.Default;
                    chart.DrawActiveObjects();
                }
            };
            chart.KeyDown += (sender, e) =>
            {
                // Esc acts only when a range or the mode exists, so a plain Esc causes no redraw.
                if (e.KeyCode == Keys.Escape && (start >= 0 || chart.ActionStatus == ActionStatus.ZoneStat))
                {
                    Reset();
                    chart.DrawActiveObjects();
                }
            };
        }

        /// <summary>
        /// x处的K线索引，限定在显示的范围内
        /// </summary>
        private int GetIndex(float x)
        {
            XYStatus xy = diagram.XYStatus;
            int i = XYUtility.GetIndex(x, xy.N, xy.Offset, diagram.Bounds);
            // Clamps to the shown bars, e.g. Offset=100, End=159: a raw index of 95 becomes 100
            // and 170 becomes 159.
            return Math.Max(xy.Offset, Math.Min(i, xy.End));
        }

        #region IActiveDiagram 成员

        public void Reset()
        {
            start = end = -1;
            dragging = false;
            // Clears the mode only when it is ZoneStat, so Reset does not end another action of
            // the chart.
            if (chart.ActionStatus == ActionStatus.ZoneStat)
            {
                chart.ActionStatus = ActionStatus.None;
                chart.Cursor = Cursors.Default;
            }
        }

        public void DrawActiveObject(Action<Rectangle> getBounds, Style style, Graphics g)
        {
            KLineData[] kd = diagram.PeriodData;
            // Guards against no range, no data, or data reloaded shorter than the stored indices.
            if (start < 0 || kd == null || Math.Max(start, end) >= kd.Length)
                return;
            int first = Math.Min(start, end), last = Math.Max(start, end);
            XYStatus xy = diagram.XYStatus;
            RectangleF b = diagram.Bounds;
            float w = XYUtility.GetSpaceX(xy.N, b);
            // Widens the GetX positions of the first and last bar by half the bar spacing on each
            // side; e.g. GetX of 40 and 80 with w=8 give a band from 36 to 84.
            float x1 = XYUtility.GetX(first, xy.N, xy.Offset, b) - w / 2, x2 = XYUtility.GetX(last, xy.N, xy.Offset, b) + w / 2;
            RectangleF band = new RectangleF(x1, b.Y, x2 - x1, b.Height);
            // Each drawn area is handed to getBounds.
            getBounds(Rectangle.Ceiling(band));
            style.FillRectangle(band, Color.FromArgb(60, style.TagColor), g);
            if (dragging)
                return;

            string[] rows = Statistics(kd, first, last);
            // The box sits 4 pixels right of the band and two rows below the diagram top, 200 wide
            // and one row per statistics line.
            Rectangle box = new Rectangle((int)x2 + 4, (int)b.Y + style.RowHeight * 2, 200, style.RowHeight * rows.Length);
            // If it overflows on the right it moves to end 4 pixels left of the band, but not past
            // the diagram's left edge; e.g. b.Right=600, x2=500, x1=450 gives X=246.
            if (box.Right > b.Right)
                box.X = Math.Max((int)b.X, (int)x1 - 204);
            getBounds(box);
            style.FillRectangle(box, style.BackColor, g);
            style.DrawRectangle(box, style.ForeColor, g);
            RectangleF row = new RectangleF(box.X + 2, box.Y, box.Width - 4, style.RowHeight);
            foreach (string text in rows)
            {
                style.DrawString(text, style.TitleColor, row, g);
                row.Y += style.RowHeight;
            }
        }

        /// <summary>
        /// 区间first～last的统计行：起止日期和根数、开盘收盘、最高最低、涨跌涨幅、振幅、成交量、成交额
        /// </summary>
        private static string[] Statistics(KLineData[] kd, int first, int last)
        {
            // Extremes start at the opposite limits so the first bar sets them; volume and amount
            // are summed as float.
            float high = float.MinValue, low = float.MaxValue, qty = 0, value = 0;
            for (int i = first; i <= last; i++)
            {
                high = Math.Max(high, kd[i].HighPx);
                low = Math.Min(low, kd[i].LowPx);
                qty += kd[i].TradeQty;
                value += kd[i].TradeValue;
            }
            // 区间前一周期的收盘价为基准，区间从第一根开始时用第一根的开盘价
            float pre = first > 0 ? kd[first - 1].LastPx : kd[first].OpenPx;
            // Example: pre=10, last close 11 gives change 1 and 10%; high 11.5 and low 9.8 give an
            // amplitude of 17%. A pre of 0 or below shows 0 for both percentages instead of
            // dividing.
            float change = kd[last].LastPx - pre;
            // TradeDate is an integer printed with dashes by the 0000-00-00 format; the count in
            // brackets includes both ends, and the amount is shown in units of ten thousand.
            return new string[]
            {
                string.Format("{0:0000-00-00}～{1:0000-00-00}({2})", kd[first].TradeDate, kd[last].TradeDate, last - first + 1),
                string.Format("开盘 {0:F2}  收盘 {1:F2}", kd[first].OpenPx, kd[last].LastPx),
                string.Format("最高 {0:F2}  最低 {1:F2}", high, low),
                string.Format("涨跌 {0:F2}  涨幅 {1:F2}%", change, pre > 0 ? change / pre * 100 : 0),
                string.Format("振幅 {0:F2}%", pre > 0 ? (high - low) / pre * 100 : 0),
                string.Format("成交量 {0:F0}", qty),
                string.Format("成交额 {0:F2}万", value / 10000),
            };
        }

        public void AppendContextMenuStrip(ContextMenuStrip menu)
        {
            menu.Items.Add(new ToolStripMenuItem("区间统计", null, (sender, e) =>
            {
                // Clears any earlier range before the mode starts, so the next press begins a
                // fresh one.
                Reset();
                chart.ActionStatus = ActionStatus.ZoneStat;
                chart.Cursor = Cursors.Cross;
                chart.DrawActiveObjects();
            }));
        }

        #endregion
    }
}
