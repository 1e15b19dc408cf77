/*
 * Draws a bordered trade-detail table into a Graphics, one row per item of the array held in Data:
 * price, volume and inner and outer volume, or, for the GZQH exchange, price, volume and a
 * two-colour inner/outer bar. Init must run before each Draw because it stores the style, stock
 * data and bounds and derives MaxRowNum from the height. Draw picks the decimal count and the
 * branch, and each branch chooses its rows. With Count at zero it shows the last rows that fit;
 * otherwise it shows StartIndex through EndIndex via FirstRow, with MarkRow highlighting
 * CurrentIndex. StartIndex, CurrentIndex and IsFirstLoad are shared between the setters, FirstRow
 * and both draw loops.
 */
using BRITEZA.RENRILIN.Entity;
using System;
using System.Drawing;

namespace BRITEZA.RENRILIN.AddIns
{
    class PriceDetailDiagram
    {
        public ExchangeType Exchange
        {
            get { return exchange; }
            set { exchange = value; }
        }

        public object Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// 行数. PriceView sets it with Data and scrolls: Draw then leaves a 5 px margin and a header row and
        /// draws rows StartIndex..EndIndex, CurrentIndex marked. While it is 0 (PriceDetailView never sets
        /// it) Draw shows the last rows that fit, from the top. After IsFirstLoad the rows show from the first,
        /// marked, until the first Draw of them.
        /// </summary>
        public int Count
        {
            get { return rowCount; }
            set
            {
                rowCount = value;
                if (IsFirstLoad)
                    startIndex = currentIndex = 0;
            }
        }

        /// <summary>Rows that fit; Draw works it out from the bounds.</summary>
        public int MaxRowNum
        {
            get { return maxRowNum; }
        }

        public int StartIndex
        {
            get { return startIndex; }
            set { startIndex = value; }
        }

        public int EndIndex
        {
            // Last row drawn, capped by Count. For example, StartIndex 10, MaxRowNum 23 and Count
            // 50 give min(33, 50) - 1 = 32, while Count 20 gives 19; with Count 0 it is -1.
            get { return Math.Min(startIndex + maxRowNum, rowCount) - 1; }
        }

        public int CurrentIndex
        {
            get { return currentIndex; }
            set { currentIndex = value; }
        }

        /// <param name="bounds">绘图区域大小</param>
        /// <param name="sd">股票数据</param>
        public void Init(RectangleF bounds, Style style, StockData sd)
        {
            this.style = style;
            this.sd = sd;
            this.bounds = bounds;
            
            // Only the width is clamped, to 220..400 px; the height is used as given.
            if (this.bounds.Width < 220f)
            {
                this.bounds.Width = 220f;
            }
            else if (this.bounds.Width > 400f)
            {
                this.bounds.Width = 400f;
            }
            // Space left after the 5 px margin and the header row, in whole rows: height 500 and
            // RowHeight 20 give (500 - 5 - 20) / 20 = 23.75, truncated to 23.
            maxRowNum = (int)((this.bounds.Height - 5 - style.RowHeight) / style.RowHeight);
        }

        /// <summary>
        /// 画图
        /// </summary>
        public void Draw(Graphics g)
        {
            // Background and border are drawn before the null check, so a view without stock data
            // still shows an empty frame.
            g.Clear(this.style.BackColor);

            style.DrawRectangle(this.bounds, style.ForeColor, g);

            if (this.sd == null)
                return;

            StockInfo si = sd.Get<StockInfo>();

            // dec is recomputed on every Draw: three decimals for bonds, options, the Spare type
            // and funds on SHSE, and two otherwise. Both detail branches format prices with it.
            if (si.InstrumentType == InstrumentType.Bond ||
                si.InstrumentType == InstrumentType.Option ||
                si.InstrumentType == InstrumentType.Spare ||
                (si.InstrumentType == InstrumentType.Fund && exchange == ExchangeType.SHSE))
            {
                dec = 3;
            }
            else
            {
                dec = 2;
            }

            // Index instruments get only the cleared background and border.
            if (!si.IsIndex)
            {
                if (exchange == ExchangeType.GZQH) //国债行情
                    DrawDetail_GZQH(g,si);
                else
                    DrawDetail(g, si);
            }
        }

        private void DrawDetail(Graphics g, StockInfo si)
        {
            // A GZQH array or any other type fails this cast, leaving data null, so nothing is
            // drawn.
            PriceDetailItem[] data = this.data as PriceDetailItem[];

            if (data != null && data.Length > 0)
            {
                int stride = style.RowHeight;
                // The price rectangle spans nearly the whole width and is reused for the
                // right-aligned outer volume, so the leftmost and rightmost columns share one
                // rectangle. Volume starts at a quarter of the width and inner volume at half.
                RectangleF price = new RectangleF(
                    bounds.X + 2, bounds.Y + 2, 
                    bounds.Width - 4, stride);
                RectangleF volume = new RectangleF(
                    bounds.X + bounds.Width / 4, bounds.Y + 2, 
                    bounds.Width * 2 / 3, stride);
                RectangleF volumeInOut = new RectangleF(
                    bounds.X + bounds.Width * 1 / 2, bounds.Y + 2,
                    bounds.Width * 1 / 4, stride);


                // Without Count, rows start 2 px down with no header and the last count items are
                // shown: height 500, stride 20 and 100 items give count 25 and rows 75..99.
                int count = (int)(this.bounds.Height / stride);
                if (count > data.Length)
                {
                    count = data.Length;
                }

                int index = 0;
                if (data.Length > count)
                {
                    index = data.Length - count;
                }
                int end = data.Length - 1;
                // With Count set, the header takes the first row and the range comes from FirstRow
                // and EndIndex, so end then follows Count rather than the array length.
                if (rowCount > 0)
                {
                    price.Y = volume.Y = volumeInOut.Y = bounds.Y + 5;
                    style.DrawString("价格", style.TitleColor, price, g);
                    style.DrawString("成交量", style.TitleColor, volume, g);
                    style.DrawString("内盘", style.TitleColor, volumeInOut, g);
                    style.DrawString("外盘", style.TitleColor, price, StringAlignment.Far, g);
                    price.Y = volume.Y = volumeInOut.Y = bounds.Y + 5 + stride;
                    index = FirstRow();
                    end = EndIndex;
                }

                while (index <= end)
                {
                    // The highlight is filled before the row's text so the text stays on top of
                    // it.
                    MarkRow(g, index, price.Y);
                    this.style.DrawString(string.Format("{0:F" + dec + "}", 
                        data[index].Price), style.TagColor, price, g);

                    this.style.DrawString(
                        string.Format("{0:F0}", data[index].Volumn),
                        style.TagColor, volume, g);

                    this.style.DrawString(
                        string.Format("{0:F0}", data[index].InnerVolume),
                        style.UpColor, volumeInOut, g);

                    this.style.DrawString(
                        string.Format("{0:F0}", data[index].OuterVolume),
                        style.VolumeColor, price, StringAlignment.Far, g);

                    price.Y += stride;
                    volume.Y += stride;
                    volumeInOut.Y += stride;

                    index ++;
                }
            }
        }

        private void DrawDetail_GZQH(Graphics g, StockInfo si)
        {
            int stride = style.RowHeight;
            PriceDetailItem_GZQH[] data = this.data as PriceDetailItem_GZQH[];
            // Columns here sit at fixed offsets of 10, 90 and 170 px from the left rather than in
            // proportion to the width.
            RectangleF Price = new RectangleF(
                    bounds.X + 10, bounds.Y + 5,
                    80, stride);
            RectangleF Volumn = new RectangleF(
                    bounds.X + 90, bounds.Y + 5,
                    80, stride);
            RectangleF InnerOuterVolume = new RectangleF(
                    bounds.X + 170, bounds.Y + 5, 
                    200 , stride);

            if (data != null && data.Length > 0)
            {
                // The largest inner-plus-outer volume over the whole array, not only the visible
                // rows, scales every bar, so bars of different rows compare directly.
                float maxvolumn = data[0].InnerVolume + data[0].OuterVolume;
                for (int i = 1; i < data.Length; i++)
                {
                    if (maxvolumn < data[i].InnerVolume + data[i].OuterVolume)
                        maxvolumn = data[i].InnerVolume + data[i].OuterVolume;
                }

                int count = (int)(this.bounds.Height / stride);
                if (count > data.Length)
                {
                    count = data.Length;
                }

                // count is capped to the array length, so index is never negative. With Count
                // unset, no header is drawn and rows start at the 5 px margin.
                int index = data.Length - count;
                int end = data.Length - 1;
                if (rowCount > 0)
                {
                    style.DrawString("价格", style.TitleColor, Price, g);
                    style.DrawString("成交量", style.TitleColor, Volumn, StringAlignment.Far, g);
                    style.DrawString("内外盘", style.TitleColor, new RectangleF(InnerOuterVolume.X, InnerOuterVolume.Y, 80, stride), StringAlignment.Center, g);
                    Price.Y = Volumn.Y = InnerOuterVolume.Y = bounds.Y + 5 + stride;
                    index = FirstRow();
                    end = EndIndex;
                }

                while (index <= end)
                {
                    MarkRow(g, index, Price.Y);
                    // Price colour follows the sign of price minus the previous close.
                    this.style.DrawString(string.Format("{0:F" + dec + "}",
                        data[index].Price), 
                        this.style.GetUpDownColor(data[index].Price - si.PrevClosePx),
                        Price, StringAlignment.Near ,g);
                    this.style.DrawString(
                        string.Format("{0:F2}", data[index].Volumn),
                        style.VolumeColor, Volumn, StringAlignment.Far, g);


                    // Bars are skipped when the maximum is zero, which avoids dividing by zero;
                    // the text is still drawn.
                    if (maxvolumn > 0)
                    {
                        // Inner and outer bars sit end to end and together span at most 80 px:
                        // with maximum 1000, inner 300 and outer 200 give 24 px and 16 px. They
                        // occupy the middle half of the row height.
                        RectangleF innerVolume = new RectangleF(InnerOuterVolume.X,
                            InnerOuterVolume.Y + stride / 4,
                            (80 * data[index].InnerVolume) / maxvolumn, 
                            InnerOuterVolume.Height / 2);

                        RectangleF outVolume = new RectangleF(innerVolume.Right ,innerVolume.Y,
                            (80 * data[index].OuterVolume) / maxvolumn,
                            InnerOuterVolume.Height / 2);
                        
                        style.FillRectangle(innerVolume,
                                style.DownColor, g);
                        style.FillRectangle(outVolume,
                                style.UpColor, g);
                    }

                    Price.Y += stride;
                    Volumn.Y += stride;
                    InnerOuterVolume.Y += stride;

                    index++;
                }
            }
        }

        /// <summary>
        /// PriceView's first row: StartIndex, kept within the last screen so that it stays full.
        /// </summary>
        private int FirstRow()
        {
            if (IsFirstLoad)
            {
                startIndex = currentIndex = 0;
                IsFirstLoad = false;
            }
            // Example: Count 50 and MaxRowNum 23 allow at most 27, so StartIndex 40 becomes 27.
            // Count 10 gives an upper bound of -13, and Max turns it into 0.
            startIndex = Math.Max(0, Math.Min(startIndex, rowCount - maxRowNum));
            return startIndex;
        }

        /// <summary>
        /// PriceView's row CurrentIndex on HotColor.
        /// </summary>
        private void MarkRow(Graphics g, int index, float y)
        {
            // Nothing is marked while Count is 0.
            if (rowCount > 0 && index == currentIndex)
                style.FillRectangle(new RectangleF(bounds.X + 1, y, bounds.Width - 2, style.RowHeight), style.HotColor, g);
        }

        private StockData sd = null;
        private Style style = null;
        private RectangleF bounds = RectangleF.Empty;
        private object data = null;
        /// <summary>
        /// Overwritten by each Draw before any row is formatted.
        /// </summary>
        private int dec = 2;

        /// <summary>
        /// Set by the view from the stock code; it decides the GZQH branch and the decimals for
        /// SHSE funds.
        /// </summary>
        private ExchangeType exchange = ExchangeType.SHSE;
        private int rowCount, maxRowNum, startIndex, currentIndex;
        /// <summary>
        /// Set on a change of code: the next rows show from the first (see Count).
        /// </summary>
        public bool IsFirstLoad = true;
    }
}
