/*
 * Draws a small floating panel with the details of one candlestick bar: date and weekday, open,
 * high, low and close prices, volume, turnover, change, amplitude and turnover rate. Draw saves
 * the style, stock data, bar, previous close and code in fields and then calls the base Draw.
 * OnDraw reads those fields back, so nothing is painted until Draw has supplied them, and it
 * returns early while style or data are null. OnDraw also resizes the control on every paint so
 * that it fits the header text and the number of rows.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BRITEZA.RENRILIN.Controls;
using BRITEZA.RENRILIN.Entity;

#endregion

namespace BRITEZA.RENRILIN.AddIns {
    public class KLineFloat : FlyChart {
        #region 成员变量支持

        /// <summary>
        /// Indexed by (int)DateTime.DayOfWeek, which is 0 for Sunday, so the first character is
        /// Sunday's label.
        /// </summary>
        private const string DayOfWeek = "日一二三四五六";
        private Style style;
        private StockData sd;
        private StockCode sc;
        private KLineData ki;
        /// <summary>
        /// The close of the previous bar. Every up/down color and the change and amplitude
        /// percentages are measured against it, and 0 means no previous close is known.
        /// </summary>
        private float preLastPx;
        /// <summary>
        /// Number of digits printed after the decimal point in prices; OnDraw recomputes it on each
        /// paint.
        /// </summary>
        private int decimals = 2;

        #endregion

        #region 清理所有正在使用的资源。

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}

        private System.ComponentModel.IContainer components = null;
		#endregion

		#region 构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="owner">关联的Windows控件</param>
		public KLineFloat(Control owner):base(owner){
            InitializeComponent();
        }

        #endregion

        public void Draw(Style style, StockData sd, KLineData ki, float preLastPx, StockCode sc) {
            // While the panel is hidden, the earlier fields are kept and nothing is redrawn.
            if (!Visible) return;
            this.style = style;
            this.sd = sd;
            this.ki = ki;
            this.preLastPx = preLastPx;
            this.sc = sc;
            Draw();
        }

        protected override void OnDraw(Graphics g, RectangleF bounds) {
            if (style == null || sd == null) return;
            StockInfo info = sd.Get<StockInfo>();
            QuoteInfo quote = sd.Get<QuoteInfo>();
            
            // Hong Kong instruments of type StockA are shown with three decimals; every other
            // instrument uses its own Decimals value.
            decimals = (sc.Exchange == ExchangeType.HK && info.InstrumentType == InstrumentType.StockA) ? 3 : info.Decimals;
            float rowHeight = style.RowHeight;

            style.FillRectangle(bounds, style.BackColor, g);
            style.DrawRectangle(bounds, style.ForeColor, g);
            // jj is a one-row cursor, inset one pixel inside the border on each side; every row
            // moves it down by rowHeight.
            RectangleF jj = new RectangleF(bounds.X + 1, bounds.Y, bounds.Width - 2, rowHeight);
            style.FillRectangle(jj, style.ForeColor, g);

            // TradeDate holds its digits as yyyyMMdd, and this custom numeric format inserts the
            // year, month and day markers between the digit groups.
            string tradeDay = string.Format("{0:0000年00月00日}", ki.TradeDate);
            DateTime dt = DateTime.MinValue;
            // If the parse fails, dt stays at MinValue and the weekday suffix is skipped.
            DateTime.TryParse(string.Format("{0:0000-00-00}", ki.TradeDate), out dt);
            if (!DateTime.MinValue.Equals(dt)) {
                tradeDay = string.Format("{0}({1})", tradeDay, DayOfWeek[(int)dt.DayOfWeek]);
            }
            // A positive TradeTime is appended as HHmm digits with hour and minute markers.
            if (ki.TradeTime > 0) { 
                tradeDay = string.Format("{0}{1:00时00分}", tradeDay, ki.TradeTime);
            }
            // Width fits the header text plus the two border pixels; height is ten rows, and one
            // more for each futures row (holding, settlement) drawn below.
            int rows = 10 + (info.InstrumentType == InstrumentType.Futures ? (ki.FinalPx > 0 ? 2 : 1) : 0);
            Size = new Size((int)Math.Ceiling(g.MeasureString(tradeDay, style.DefaultFont).Width) + 2, (int)Math.Ceiling(rowHeight * rows));
            style.DrawString(tradeDay, style.TagColor, jj, StringAlignment.Center, g);

            jj.Y += rowHeight;
            style.DrawString("开盘价", style.TagColor, jj, g);
            // Each price is colored by its sign relative to preLastPx through GetUpDownColor.
            style.DrawString(string.Format("{0:F"+decimals+"}", ki.OpenPx), style.GetUpDownColor(ki.OpenPx - preLastPx), jj, StringAlignment.Far, g);
            jj.Y += rowHeight;
            style.DrawString("最高价", style.TagColor, jj, g);
            style.DrawString(string.Format("{0:F" + decimals + "}", ki.HighPx), style.GetUpDownColor(ki.HighPx - preLastPx), jj, StringAlignment.Far, g);
            jj.Y += rowHeight;
            style.DrawString("最低价", style.TagColor, jj, g);
            style.DrawString(string.Format("{0:F" + decimals + "}", ki.LowPx), style.GetUpDownColor(ki.LowPx - preLastPx), jj, StringAlignment.Far, g);
            jj.Y += rowHeight;
            style.DrawString("收盘价", style.TagColor, jj, g);
            style.DrawString(string.Format("{0:F" + decimals + "}", ki.LastPx), style.GetUpDownColor(ki.LastPx - preLastPx), jj, StringAlignment.Far, g);
            jj.Y += rowHeight;
            // The settlement row appears only for futures with a positive FinalPx, which matches
            // the extra row counted in the size.
            if (info.InstrumentType == InstrumentType.Futures && ki.FinalPx > 0) {
                style.DrawString("结算价", style.TagColor, jj, g);
                style.DrawString(string.Format("{0:F" + decimals + "}", ki.FinalPx), style.GetUpDownColor(ki.FinalPx - preLastPx), jj, StringAlignment.Far, g);
                jj.Y += rowHeight;
            }
            style.DrawString("成交量", style.TagColor, jj, g);
            style.DrawString(string.Format("{0:F0}", ki.TradeQty), style.VolumeColor, jj, StringAlignment.Far, g); 

            jj.Y += rowHeight;
            if (info.InstrumentType == InstrumentType.Futures) {
                style.DrawString("持仓量", style.TagColor, jj, g);
                style.DrawString(string.Format("{0:F0}", ki.HoldQty), style.VolumeColor, jj, StringAlignment.Far, g); 
                jj.Y += rowHeight;
            }
            style.DrawString("成交额", style.TagColor, jj, g);
            // Indexes, and any value above 100,000,000, are shown in units of 1e8; everything else
            // is shown in units of 1e4. For example, 56,780,000 is printed as 5678.00 with the 1e4
            // unit.
            style.DrawString(info.IsIndex || ki.TradeValue > 10000 * 10000
                                          ? string.Format("{0:F2}亿", ki.TradeValue / 10000 / 10000)
                                          : string.Format("{0:F2}万", ki.TradeValue / 10000),
                             style.OtherColor, jj, StringAlignment.Far, g);

            jj.Y += rowHeight;
            float value;
            style.DrawString("涨跌幅", style.TagColor, jj, g);
            // On a listing day with no previous close (a daily bar with TradeTime 0, TradeDate
            // equal to ListDate and preLastPx 0), the change comes from StockCalc. Otherwise it is
            // (last − pre) / pre × 100, so a move from 10 to 10.5 gives 5.00%, and the result is 0
            // when pre is unknown.
            if (ki.TradeTime == 0 && quote.ListDate == ki.TradeDate && preLastPx == 0) { // 首次上市
                value = sd.StockCalc.GetUpDownRadio();
            } else { // 非首次上市
                value = preLastPx > 0 ? (ki.LastPx - preLastPx) / preLastPx * 100 : 0;
            }
            style.DrawString(string.Format("{0:F2}%", value), style.GetUpDownColor(ki.LastPx - preLastPx), jj, StringAlignment.Far, g);

            jj.Y += rowHeight;
            style.DrawString("振  幅", style.TagColor, jj, g);
            if (ki.TradeTime == 0 && quote.ListDate == ki.TradeDate && preLastPx == 0) { // 首次上市
                value = sd.StockCalc.GetWaveRadio();
            } else {
                // Amplitude is (high − low) / pre × 100, so high 11, low 10 and pre 10 give
                // 10.00%.
                value = preLastPx > 0 ? (ki.HighPx - ki.LowPx) / preLastPx * 100 : 0;
            }
            // Amplitude is colored by the close's change, not by its own value.
            style.DrawString(string.Format("{0:F2}%", value), style.GetUpDownColor(ki.LastPx - preLastPx), jj, StringAlignment.Far, g);
            jj.Y += rowHeight;
            style.DrawString("换手率", style.TagColor, jj, g);
            value = sd.StockCalc.GetHistoryTurnOverRate(ki);
            // The rate from GetHistoryTurnOverRate is multiplied by 100 before it is printed with
            // a percent sign.
            style.DrawString(string.Format("{0:F2}%", value*100), style.GetUpDownColor(ki.LastPx - preLastPx), jj, StringAlignment.Far, g);
            jj.Y += rowHeight;
        }
	}
}
