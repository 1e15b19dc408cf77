/*
 * Draws a trade-detail table (time, price, quantity and a direction mark or trade-type label)
 * inside a rectangle of a Graphics surface. Init must run before each Draw: it stores the style,
 * the stock data and the bounds, with the width clamped to 220–400. Draw picks the decimal count
 * and then takes one of three paths. Index stocks are drawn from the minute data inside the
 * StockData. Codes on the GZQH exchange are drawn from a TradeDetailItem_GZQH[] in Data. All other
 * stocks are drawn from a TradeDetailItem[] in Data. The owner assigns Data from outside, and
 * setting StockCode resets it to an empty array.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.AddIns
{
    internal class TradeDetailDiagram
    {
        #region Declaration
        StockData sd = null;
        Style style = null;
        RectangleF bounds = RectangleF.Empty;
        /// <summary>
        /// Untyped trade rows set through Data; each drawing path casts it to the array type it
        /// expects, and any other type makes that path draw nothing.
        /// </summary>
        object data = null;
        /// <summary>
        /// Decimal places for prices, recalculated on every Draw.
        /// </summary>
        int dec = 2;
        bool IsFirstLoad = true;
        /// <summary>
        /// Stock id of the last drawn stock; Draw sets IsFirstLoad to true whenever
        /// StockInfo.StockId differs from it.
        /// </summary>
        string previousSecurityID = string.Empty;

        /// <summary>
        /// Code in effect until the owner assigns one; its Exchange chooses the GZQH drawing path
        /// and takes part in choosing the decimal count.
        /// </summary>
        StockCode stockCode = new StockCode(ExchangeType.SH, "600000");

        RectangleF dataBounds;
        float titleHeight;
        int maxRowNum;
        /// <summary>
        /// Read by DrawDetail_GZQH to decide whether the bottom row always shows a full time.
        /// </summary>
        int startIndex;
        int endIndex;
        int currentIndex;
        #endregion
        #region Method
        #region Override
        #endregion
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="style"></param>
        public void Init(RectangleF bounds, Style style, StockData sd)
        {
            this.style = style;
            this.sd = sd;
            this.bounds = bounds;
            // Only the width is clamped, and X is kept, so the box grows or shrinks on its right
            // edge; e.g. 150 becomes 220 and 500 becomes 400, while the height is used as given.
            if (this.bounds.Width < 220)
            {
                this.bounds.Width = 220;
            }
            else if (this.bounds.Width>400)
            {
                this.bounds.Width = 400;
            }
        }
        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="g"></param>
        public void Draw(Graphics g)
        {
            // Clears the whole surface, not just bounds, before drawing the border, so the border
            // still shows when there is no stock data.
            g.Clear(style.BackColor);
            style.DrawRectangle(bounds, style.ForeColor, g);
            if (sd == null) return;
            StockInfo si = sd.Get<StockInfo>();
            // Three decimals for CN and HK indices, HK ordinary shares, and TW instruments while
            // the code's exchange is SH; two decimals otherwise.
            if (si.InstrumentType == InstrumentType.CN_Index
                || si.InstrumentType == InstrumentType.HK_Index
                || si.InstrumentType == InstrumentType.HK_Ordinary
                || (si.InstrumentType == InstrumentType.TW && stockCode.Exchange == ExchangeType.SH))
            {
                dec = 3;
            }
            else
            {
                dec = 2;
            }

            if (si.StockId != previousSecurityID)
            {
                previousSecurityID = si.StockId;
                IsFirstLoad = true;
            }

            InitialBounds(bounds);
            // Index stocks show minute bars no matter which exchange they are on; only non-index
            // stocks are split by the GZQH exchange.
            if (si.IsIndex)
            {
                DrawIndex(g, si);
            }
            else
            {
                if (stockCode.Exchange == ExchangeType.GZQH) DrawDetail_GZQH(g, si);
                else DrawDetail(g, si);
            }
        }
        #endregion
        #region Private
        private void DrawDetail(Graphics g, StockInfo si)
        {
            // Returns before any drawing when Data holds no TradeDetailItem array or an empty one,
            // for example right after StockCode was changed.
            TradeDetailItem[] tdItems = data as TradeDetailItem[];
            int height = style.RowHeight;
            if (tdItems == null || tdItems.Length <= 0) return;
            // The time column is as wide as a sample time string in the default font, so it scales
            // with the font.
            float width = g.MeasureString("00:00:00", style.DefaultFont).Width;

            RectangleF tagBounds = new RectangleF(
                                                    bounds.X + 2f,
                                                    bounds.Y + 2f,
                                                    width,
                                                    height
                                                );

            // Price is drawn centred and quantity right-aligned in this same rectangle, which ends
            // where the arrow column begins.
            RectangleF dataBounds = new RectangleF(
                                                    bounds.X + width,
                                                    bounds.Y + 2f,
                                                     bounds.Width - 4f - 6f - width,
                                                    height
                                                );
            // The arrow column is the last 10 pixels less the margin, from bounds.X like the others.
            RectangleF icoDataBounds = new RectangleF(
                                                    bounds.X + bounds.Width - 4f - 6f,
                                                    bounds.Y + 2f,
                                                    10,
                                                    height
                                                );

            // Rows with a non-positive price are dropped before counting rows, so they never take
            // up a line.
            TradeDetailItem[] tis = Array.FindAll<TradeDetailItem>(tdItems, delegate(TradeDetailItem ti) { return ti.TradePrice > 0; });

            // Rows that fit at the style's row height, capped at the number of priced rows; this
            // local shadows the field of the same name, and zero rows ends the drawing.
            int maxRowNum = (int)(bounds.Height / height);
            if (maxRowNum == 0)
            {
                return;
            }
            if (maxRowNum > tis.Length)
            {
                maxRowNum = tis.Length;
            }

            // Counts the hidden rows past the last visible one that share its time, so that
            // same-time numbering carries on from them; e.g. times [A,B,B,B,C] with three rows:
            // count=1, rows show time B, then "3", then time A.
            int preData = 0;
            int count = 0;
            int index = maxRowNum;
            while (index < tis.Length && tis[index].TradeTime == tis[maxRowNum - 1].TradeTime)
            {
                count++;
                index++;
            }
            if (count > 0)
                preData = tis[maxRowNum - 1].TradeTime;

            // The highest visible index is drawn at the top and index 0 at the bottom, with each
            // rectangle moved down one row per item.
            for (int i = maxRowNum - 1; i >= 0; i--)
            {
                Color fc = style.GetUpDownColor(tis[i].TradePrice - si.PrevClosePx);

                if (preData != tis[i].TradeTime)
                {
                    // An integer time such as 93005 formats as "09:30:05" and 143000 as
                    // "14:30:00", with colons taken as literals.
                    style.DrawString(string.Format("{0:0#:##:##}", tis[i].TradeTime), style.TagColor, tagBounds, g);
                    preData = tis[i].TradeTime;
                    count = 1;
                }
                else
                {
                    count++;
                    // The top row always shows its time, even when it continues a run with hidden
                    // rows.
                    if (i == maxRowNum - 1)
                    {
                        style.DrawString(string.Format("{0:0#:##:##}", tis[i].TradeTime), style.TagColor, tagBounds, g);
                    }
                    else
                    {
                        // Later rows of the same second show a right-aligned running number
                        // instead of repeating the time.
                        style.DrawString(count.ToString(), style.TagColor, tagBounds, StringAlignment.Far, g);
                    }
                }
                style.DrawString(string.Format("{0:F" + dec + "}", tis[i].TradePrice), style.GetUpDownColor(tis[i].TradePrice - si.PrevClosePx), dataBounds, StringAlignment.Center, style.DefaultNumberFont, g);
                // Fractional quantities below one use the stock's own decimal count; anything else
                // is shown as a whole number.
                style.DrawString(string.Format((tis[i].TradeQty < 1) ? "{0:F" + si.Decimals + "}" : "{0:F0}", tis[i].TradeQty), style.VolumeColor, dataBounds, StringAlignment.Far, style.DefaultNumberFont, g);
                string ico = string.Empty;
                // TradeType -1 and 1 get down and up arrows and any other value a dash; the mark
                // is coloured by TradeType's sign.
                if (tis[i].TradeType == -1) ico = "↓";
                else if (tis[i].TradeType == 1) ico = "↑";
                else ico = "-";
                style.DrawString(ico, style.GetUpDownColor(tis[i].TradeType), icoDataBounds, StringAlignment.Center, SystemFonts.SmallCaptionFont, g);

                tagBounds.Y += height;
                dataBounds.Y += height;
                icoDataBounds.Y += height;
            }
        }

        private void DrawDetail_GZQH(Graphics g, StockInfo si)
        {
            // Returns when Data is not a non-empty TradeDetailItem_GZQH array; after a StockCode
            // change it holds a TradeDetailItem[], so the cast yields null.
            TradeDetailItem_GZQH[] tdItems = data as TradeDetailItem_GZQH[];
            if (tdItems == null || tdItems.Length == 0) return;

            int height = style.RowHeight;
            float width = g.MeasureString("00:00:00", style.DefaultFont).Width;

            // Five fixed columns from left to right: time (font-measured), price 65, traded
            // quantity 30, NewQty 20 and trade-type label 48 pixels.
            RectangleF tagBounds = new RectangleF(bounds.X, bounds.Y + 5, width, height);
            RectangleF priceBounds = new RectangleF(tagBounds.Right+1, bounds.Y + 5, 65, height);
            RectangleF volBounds = new RectangleF(priceBounds.Right, bounds.Y + 5, 30, height);
            RectangleF hpBounds = new RectangleF(volBounds.Right, bounds.Y + 5, 20, height);
            RectangleF typeBounds = new RectangleF(hpBounds.Right, bounds.Y + 5, 48, height);

            // No filtering here, and no early return: if the box is shorter than one row the loop
            // simply runs zero times.
            int maxRowNum = (int)(bounds.Height / height);
            // The same-time counter is seeded with the time of element 0, so the first compared
            // row that matches it shows "2" rather than a time.
            int curTime = tdItems[0].TradeTime;

            int times = 1;
            if (maxRowNum > tdItems.Length)
            {
                maxRowNum = tdItems.Length;
            }
            for (int i = maxRowNum - 1; i >= 0; i--)
            {
                // When StartIndex is 0 the bottom row (index 0) always shows its full time and
                // leaves the counter untouched.
                if ((StartIndex == 0 && i == 0))
                {
                    style.DrawString(string.Format("{0:0#:##:##}", tdItems[i].TradeTime), style.TagColor, tagBounds, g);
                }
                else
                {
                    if (curTime != tdItems[i].TradeTime)
                    {
                        curTime = tdItems[i].TradeTime;
                        times = 1;
                        style.DrawString(string.Format("{0:0#:##:##}", tdItems[i].TradeTime), style.TagColor, tagBounds, g);
                    }
                    else
                    {
                        times++;
                        style.DrawString(times.ToString(), style.TagColor, tagBounds, StringAlignment.Far, g);
                    }
                }

                style.DrawString(string.Format(("{0:F" + dec + "}"), tdItems[i].TradePrice), style.GetUpDownColor(tdItems[i].TradePrice - si.PrevClosePx), priceBounds, StringAlignment.Center, g);
                // Both branches use the same format, so traded quantity and NewQty are always
                // whole numbers.
                style.DrawString(string.Format((tdItems[i].TradeQty < 1) ? "{0:F0}" : "{0:F0}", tdItems[i].TradeQty), style.VolumeColor, volBounds, StringAlignment.Far, g);
                style.DrawString(string.Format((tdItems[i].NewQty < 1) ? "{0:F0}" : "{0:F0}", tdItems[i].NewQty), style.VolumeColor, hpBounds, StringAlignment.Far, g);
                string tradeType = string.Empty;
                Color typeColor;
                // TradeType values 1 to 8 each map to a fixed label and a style colour; any other
                // value shows "--" in the first of DefineColors.
                switch (tdItems[i].TradeType)
                {
                    case 1:
                        tradeType = "双开";
                        typeColor = style.DoubleOpenColor;
                        break;
                    case 2:
                        tradeType = "双平";
                        typeColor = style.DoubleCloseColor;
                        break;
                    case 3:
                        tradeType = "多开";
                        typeColor = style.BullOpenColor;
                        break;
                    case 4:
                        tradeType = "空开";
                        typeColor = style.BearOpenColor;
                        break;
                    case 5:
                        tradeType = "多平";
                        typeColor = style.BullCloseColor;
                        break;
                    case 6:
                        tradeType = "空平";
                        typeColor = style.BearCloseColor;
                        break;
                    case 7:
                        tradeType = "多换";
                        typeColor = style.BullChangeColor;
                        break;
                    case 8:
                        tradeType = "空换";
                        typeColor = style.BearChangeColor;
                        break;
                    default:
                        tradeType = "--";
                        typeColor = style.DefineColors[0];
                        break;
                }
                style.DrawString(tradeType, typeColor, typeBounds, StringAlignment.Center, g);
                tagBounds.Y += height;
                priceBounds.Y += height;
                volBounds.Y += height;
                hpBounds.Y += height;
                typeBounds.Y += height;
            }
        }
        /// <summary>
        /// 将时间转换为时：分：秒格式
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private string ConvertTime(int time)
        {
            // Pads to six digits and splits them into hour, minute and second, e.g. 93005 →
            // "093005" → "09:30:05"; only the last six digits are used.
            string value = string.Format("{0:D6}", time);
            string sec = value.Substring(value.Length - 2, 2);
            string mi = value.Substring(value.Length - 4, 2);
            string hour = value.Substring(value.Length - 6, 2);
            return string.Format("{0}:{1}:{2}", hour, mi, sec);
        }
        private void DrawIndex(Graphics g, StockInfo si)
        {
            // Index rows come from the minute data stored in StockData, not from Data, so
            // trade-detail responses do not affect this path.
            MinuteDataItem[] mdItems = sd.Get<MinuteDataItem[]>();
            int height = style.RowHeight;
            if (mdItems == null) return;
            RectangleF tagBounds = new RectangleF(
                                                    bounds.X + 2f,
                                                    bounds.Y + 2f,
                                                    bounds.Width - 4f,
                                                    height
                                                );
            // Time is left-aligned and volume right-aligned across the full-width tagBounds; price
            // sits in a box starting one third of the way across.
            RectangleF dataBounds = new RectangleF(
                                                    bounds.X + bounds.Width / 3,
                                                    bounds.Y + 2f,
                                                    bounds.Width * 2 / 3,
                                                    height
                                                );
            // Only minutes with both a positive last price and positive volume are listed.
            MinuteDataItem[] mis = Array.FindAll<MinuteDataItem>(mdItems, delegate(MinuteDataItem mi) { return mi.LastPx > 0 && mi.Volume > 0; });

            int maxRowNum = (int)(bounds.Height / height);
            if (maxRowNum > mis.Length)
            {
                maxRowNum = mis.Length;
            }
            // Shows the latest maxRowNum minutes in ascending order, oldest of them at the top;
            // e.g. 50 minutes and 20 rows gives indices 30 to 49.
            for (int i = mis.Length - maxRowNum; i < mis.Length; i++)
            {
                // Minute stamps such as 930 format as "09:30".
                style.DrawString(string.Format("{0:0#:##}", mis[i].TimeStamp), style.TagColor, tagBounds, g);
                style.DrawString(string.Format("{0:F" + dec + "}", mis[i].LastPx), style.GetUpDownColor(mis[i].LastPx - si.PrevClosePx), dataBounds, g);
                style.DrawString(string.Format("{0:F0}", mis[i].Volume), style.VolumeColor, tagBounds, StringAlignment.Far, g);
                tagBounds.Y += height;
                dataBounds.Y += height;
            }
        }

        private void InitialBounds(RectangleF bounds)
        {
        }
        #endregion
        #region Event Handle
        #endregion
        #region Data
        #region Event
        public event EventHandler DataChanged;
        #endregion
        /// <summary>
        /// 股票代码
        /// </summary>
        public StockCode StockCode
        {
            get { return stockCode; }
            set
            {
                stockCode = value;
                // Clears the rows of the previous code so the table stays empty until data for the
                // new code is assigned.
                data = new TradeDetailItem[0];
            }
        }
        /// <summary>
        /// No validation or redraw happens on set; the caller must redraw after assigning.
        /// </summary>
        public object Data
        {
            get { return data; }
            set { data = value; }
        }
        /// <summary>
        /// 获取行高
        /// </summary>
        public float RowHeight
        {
            get { return style.RowHeight; }
        }
        /// <summary>
        /// 获取标题条高度
        /// </summary>
        public float TitleHeight
        {
            get { return titleHeight; }
        }
        /// <summary>
        /// 获取数据量块
        /// </summary>
        public RectangleF DataBounds
        {
            get { return dataBounds; }
        }
        /// <summary>
        /// 获取最大行数
        /// </summary>
        public int MaxRowNum
        {
            get { return maxRowNum; }
        }
        /// <summary>
        /// 设置或获取当前位置
        /// </summary>
        public int CurrentIndex
        {
            get { return currentIndex; }
            set { currentIndex = value; }
        }
        /// <summary>
        /// 设置或获取起始位置
        /// </summary>
        public int StartIndex
        {
            get { return startIndex; }
            set { startIndex = value; }
        }
        /// <summary>
        /// 设置或获取终止位置
        /// </summary>
        public int EndIndex
        {
            get { return endIndex; }
            set { endIndex = value; }
        }
        #endregion
    }
}
