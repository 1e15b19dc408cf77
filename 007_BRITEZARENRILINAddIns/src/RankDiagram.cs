/*
 * Draws up to twelve stock ranking lists as a grid of four rows and three columns of cells on a
 * Graphics surface, and tracks which cell and which row the user has focused. Init supplies the
 * style, bounds and rank array. Draw lays out the grid, recomputes how many rows fit, clamps the
 * focus row and hands each rank to DrawSingleRank, which also records the focused stock's id.
 * OnMouseClick turns a point into a cell number and a row, using the cell sizes saved by the last
 * Draw. GetFocusStockCode and ResetStockList then read that focus state.
 */
using BRITEZA.RENRILIN.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using BRITEZA.RENRILIN.Client.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    class RankDiagram
    {
        private Style style = null;
        private RectangleF bounds = RectangleF.Empty;
        /// <summary>
        /// Padding in pixels, placed between the cell edge and its title and between the four text
        /// columns of each cell.
        /// </summary>
        private int textSpace = 1;
        /// <summary>
        /// Draw divides the grid area by these values, while the twelve cell rectangles and
        /// OnMouseClick assume three columns and four rows.
        /// </summary>
        private int rows = 4, cols = 3;
        /// <summary>
        /// Stock codes last handed to StockDA by ResetStockList.
        /// </summary>
        private List<StockCode> scs = null;
        /// <summary>
        /// Each rank is expected at index RankType value minus one, because Draw and ResetStockList
        /// index the array that way.
        /// </summary>
        private Rank[] stockRank;
        /// <summary>
        /// When set to None, GetStockCode works out the exchange from the first digit of the stock
        /// id.
        /// </summary>
        private ExchangeType exchange = ExchangeType.SH;
        /// <summary>
        /// 1-based number of the focused cell, compared directly with each rank's RankType value.
        /// OnMouseClick sets it from the clicked cell.
        /// </summary>
        private int focusModule = 1;
        private string caption;
        public ExchangeType Exchange
        {
            get { return exchange; }
            set { exchange = value; }
        }

        public int FocusModule
        {
            get { return focusModule; }
            set { focusModule = value; }
        }
        private int focusRow = 1;
        public int FocusRow
        {
            get { return focusRow; }
            set { focusRow = value; }
        }
        /// <summary>
        /// Overwritten by every Draw from the cell height and capped at 10. It also limits how many
        /// items DrawSingleRank draws.
        /// </summary>
        private int maxRowNum = 10;
        public int MaxRowNum
        {
            get { return maxRowNum; }
            set { maxRowNum = value; }
        }

        /// <summary>
        /// Assigned only while the focused cell is drawn. It is null before the first Draw and
        /// keeps its last value if the focused row draws no item.
        /// </summary>
        public string FocusStockId
        {
            get { return focusStockId; }
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }
        /// <summary>
        /// Cell size from the last Draw, reused by OnMouseClick to map a click to a cell. Both stay
        /// zero until Draw runs.
        /// </summary>
        private float rowHeight = 0f;
        private float colWidth = 0f;

        /// <summary>
        /// Stores the references only. It must be called before Draw, which dereferences style and
        /// stockRank.
        /// </summary>
        public void Init(RectangleF bounds, Style style, Rank[] stockRank)
        {
            this.style = style;
            this.stockRank = stockRank;
            this.bounds = bounds;
        }
        public void Draw(Graphics g)
        {
            g.Clear(style.BackColor);
            style.DrawRectangle(bounds, style.ForeColor, g);
            style.DrawString(caption, style.OtherColor, new RectangleF(bounds.X + 2f, bounds.Y + 2f, bounds.Width - 4f, 20f), StringAlignment.Center, g);
            // The grid starts 20 pixels below the top, under the caption strip, with a 2-pixel
            // side margin.
            RectangleF rf = new RectangleF(bounds.X + 2f, bounds.Y + 20f, bounds.Width - 4, bounds.Height - 20f);

            // Cells split the area evenly but never shrink below four times the size of a
            // four-character sample in the default font, so the grid can extend past bounds.
            rowHeight = (rf.Height - 2f) / rows;
            colWidth = (rf.Width - 2f) / cols;
            float rh = g.MeasureString("一二三四", style.DefaultFont).Height;
            float cw = g.MeasureString("一二三四", style.DefaultFont).Width;
            colWidth = Math.Max(colWidth, cw * 4);
            rowHeight = Math.Max(rowHeight, rh * 4);

            //计算最大显示行数
            int num = (int)((rowHeight - 1.5f*style.RowHeight - textSpace) / style.RowHeight);
            // Reserves one and a half lines plus textSpace for the title. With a cell height of
            // 150, style.RowHeight 18 and textSpace 1, (150 − 27 − 1) / 18 = 6.77, which truncates
            // to 6.
            maxRowNum = num > 10 ? 10 : num;
            
            //焦点位置复位
            if (focusRow > maxRowNum)
                focusRow = maxRowNum;
            // Done after maxRowNum is recomputed, so a smaller cell, or a click below the last row
            // or on the title, still leaves a drawable focus row.
            if (focusRow < 1)
                focusRow = 1;

            // Cell n sits at row (n−1)/3 and column (n−1)%3, the same numbering OnMouseClick
            // computes, and n matches the RankType value placed there.
            RectangleF rankRect1 = new RectangleF(rf.X, rf.Y, colWidth, rowHeight);
            RectangleF rankRect2 = new RectangleF(rf.X + colWidth, rf.Y, colWidth, rowHeight);
            RectangleF rankRect3 = new RectangleF(rf.X + colWidth * 2, rf.Y, colWidth, rowHeight);
            RectangleF rankRect4 = new RectangleF(rf.X, rf.Y + rowHeight, colWidth, rowHeight);
            RectangleF rankRect5 = new RectangleF(rf.X + colWidth, rf.Y + rowHeight, colWidth, rowHeight);
            RectangleF rankRect6 = new RectangleF(rf.X + colWidth * 2, rf.Y + rowHeight, colWidth, rowHeight);
            RectangleF rankRect7 = new RectangleF(rf.X, rf.Y + rowHeight * 2, colWidth, rowHeight);
            RectangleF rankRect8 = new RectangleF(rf.X + colWidth, rf.Y + rowHeight * 2, colWidth, rowHeight);
            RectangleF rankRect9 = new RectangleF(rf.X + colWidth * 2, rf.Y + rowHeight * 2, colWidth, rowHeight);
            RectangleF rankRect10 = new RectangleF(rf.X, rf.Y + rowHeight * 3, colWidth, rowHeight);
            RectangleF rankRect11 = new RectangleF(rf.X + colWidth, rf.Y + rowHeight * 3, colWidth, rowHeight);
            RectangleF rankRect12 = new RectangleF(rf.X + colWidth * 2, rf.Y + rowHeight * 3, colWidth, rowHeight);
            // Null entries, and types with no case, leave their cell undrawn.
            foreach (Rank r in stockRank)
            {
                if (null == r)
                    continue;
                switch (r.RankingType)
                { 
                    case RankType.TopRise:
                        style.DrawRectangle(rankRect1, style.ForeColor, g);
                        // Draws the entry at index RankingType − 1, which is not necessarily r, so
                        // the array layout decides which list appears in each cell.
                        DrawSingleRank(g, rankRect1, stockRank[(int)r.RankingType - 1]);
                        break;
                    case RankType.TopCapital:
                        style.DrawRectangle(rankRect2, style.ForeColor, g);
                        DrawSingleRank(g, rankRect2, stockRank[(int)r.RankingType - 1]);
                        break;
                    case RankType.TopVolChange:
                        style.DrawRectangle(rankRect3, style.ForeColor, g);
                        DrawSingleRank(g, rankRect3, stockRank[(int)r.RankingType - 1]);
                        break;
                    case RankType.TopFall:
                        style.DrawRectangle(rankRect4, style.ForeColor, g);
                        DrawSingleRank(g, rankRect4, stockRank[(int)r.RankingType - 1]);
                        break;
                    case RankType.TopSwing:
                        style.DrawRectangle(rankRect5, style.ForeColor, g);
                        DrawSingleRank(g, rankRect5, stockRank[(int)r.RankingType - 1]);
                        break;
                    case RankType.TopHandRate:
                        style.DrawRectangle(rankRect6, style.ForeColor, g);
                        DrawSingleRank(g, rankRect6, stockRank[(int)r.RankingType - 1]);
                        break;
                    case RankType.Top5MinRise:
                        style.DrawRectangle(rankRect7, style.ForeColor, g);
                        DrawSingleRank(g, rankRect7, stockRank[(int)r.RankingType - 1]);
                        break;
                    case RankType.LastDeal:
                        style.DrawRectangle(rankRect8, style.ForeColor, g);
                        DrawSingleRank(g, rankRect8, stockRank[(int)r.RankingType - 1]);
                        break;
                    case RankType.TopOrderDiff:
                        style.DrawRectangle(rankRect9, style.ForeColor, g);
                        DrawSingleRank(g, rankRect9, stockRank[(int)r.RankingType - 1]);
                        break;
                    case RankType.Top5MinFall:
                        style.DrawRectangle(rankRect10, style.ForeColor, g);
                        DrawSingleRank(g, rankRect10, stockRank[(int)r.RankingType - 1]);
                        break;
                    case RankType.TopDealPrice:
                        style.DrawRectangle(rankRect11, style.ForeColor, g);
                        DrawSingleRank(g, rankRect11, stockRank[(int)r.RankingType - 1]);
                        break;
                    case RankType.LastOrderDiff:
                        style.DrawRectangle(rankRect12, style.ForeColor, g);
                        DrawSingleRank(g, rankRect12, stockRank[(int)r.RankingType - 1]);
                        break;
                }
            }
        }

        //获取当前排行的股票
        internal StockCode GetStockCode(string stockId)
        {
            // With no fixed exchange, a first digit below 6 maps to SZ and 6 to 9 map to SH:
            // "000001" gives SZ and "600000" gives SH. An empty id or a non-digit first character
            // throws.
            if (exchange == ExchangeType.None)
            {
                if (int.Parse(stockId[0].ToString()) < 6)
                    return new StockCode(ExchangeType.SZ, stockId);
                else
                    return new StockCode(ExchangeType.SH, stockId);
            }
            else
                return new StockCode(exchange, stockId);
        }

        public StockCode GetFocusStockCode()
        {
            // Returns a default StockCode until a Draw has recorded a focused stock.
            if (string.IsNullOrEmpty(focusStockId))
                return new StockCode();
            else
                return GetStockCode(focusStockId);
        }

        //重设快捷键列表
        public void ResetStockList()
        {
            // Converts every item of the focused rank in rank order, without the empty-id and
            // missing-data skipping that DrawSingleRank applies, then replaces StockDA's list with
            // the result.
            scs = new List<StockCode>();
            foreach (RankItem ri in stockRank[focusModule - 1].Items)
            {
                scs.Add(GetStockCode(ri.StockId));
            }
            StockDA.ResetStockCodeList(scs);
        }

        private string focusStockId = null;
       
        /// <summary>
        /// Draws one cell: a centred title on the first line, then one line per item, split into
        /// four quarter-width columns for id, symbol, last price and a type-specific value. Only
        /// items with an id and StockData get a line, and count holds that line's 1-based number.
        /// </summary>
        private void DrawSingleRank(Graphics g,RectangleF rf, Rank rank)
        {                      
            int count = 1;
            int decimals = 2;
            // This local hides the rowHeight field: it is the height of one text line, not of a
            // cell.
            int rowHeight = style.RowHeight;
            RectangleF rect = new RectangleF(rf.X, rf.Y + 2 + textSpace, rf.Width, rowHeight);
            RectangleF rectId = new RectangleF(rect.X + textSpace, rect.Y + rowHeight, rf.Width / 4 - textSpace, rowHeight);
            RectangleF rectName = new RectangleF(rectId.Right, rectId.Y, rf.Width / 4, rowHeight);

            RectangleF rectData = new RectangleF(rectName.Right + textSpace, rectName.Y, rf.Width / 4 - textSpace, rowHeight);
            RectangleF rectData1 = new RectangleF(rectData.Right + textSpace, rectData.Y, rf.Width / 4 - textSpace, rowHeight);

            style.DrawString(RankConst.RankingTypeList[rank.RankingType], style.OtherColor, rect, StringAlignment.Center, g);
            // The highlight is painted before the items, so their text lands on top of the filled
            // band that sits focusRow lines below the title.
            if(focusModule == (int)rank.RankingType)
            {
                style.DrawRectangle(rf, style.HotColor, g);
                style.FillRectangle(new RectangleF(rect.X, rect.Y + focusRow * rowHeight, rect.Width, rowHeight), style.HotColor, g);
            }

            foreach (RankItem item in rank.Items)
            {
                if (string.IsNullOrEmpty(item.StockId))
                    continue;
                StockCode sc = GetStockCode(item.StockId);
                // Items with no StockData advance neither count nor the rectangles, so later items
                // move up and focusRow counts only drawn lines.
                StockData sd = StockDA.Get(sc);
                if (null != sd)
                {
                    StockInfo si = sd.Get<StockInfo>();
                    // The focused stock is the one on the highlighted row, items without data skipped.
                    if (focusModule == (int)rank.RankingType && count == focusRow)
                        focusStockId = item.StockId;
                    // Shanghai indexes get three decimals and everything else gets two, and the
                    // value column uses the same setting.
                    if (si.InstrumentType == InstrumentType.Index && sc.Exchange == ExchangeType.SH)
                        decimals = 3;
                    else
                        decimals = 2;
                    style.DrawString(item.StockId, style.VolumeColor, rectId, StringAlignment.Near, g);
                    style.DrawString(si.Symbol, style.VolumeColor, rectName, StringAlignment.Near, g);
                    // The price colour compares the last price with the previous close: UpColor
                    // when higher, DownColor when lower, TagColor when equal.
                    if (item.LastPx > si.PrevClosePx)
                    {
                        style.DrawString(string.Format("{0}", string.Format("{0:F" + decimals + "}", item.LastPx)), style.UpColor, rectData, StringAlignment.Far, g);
                    }
                    else if (item.LastPx < si.PrevClosePx)
                    {
                        style.DrawString(string.Format("{0}", string.Format("{0:F" + decimals + "}", item.LastPx)), style.DownColor, rectData, StringAlignment.Far, g);
                    }
                    else
                    {
                        style.DrawString(string.Format("{0}", string.Format("{0:F" + decimals + "}", item.LastPx)), style.TagColor, rectData, StringAlignment.Far, g);
                    }
                    switch (rank.RankingType)
                    {
                        case RankType.TopCapital:
                            // Amounts below 10,000,000 are shown in units of ten thousand with 万
                            // and larger ones in units of one hundred million with 亿: 5,000,000
                            // gives "500.00万" and 25,000,000 gives "0.25亿".
                            if (item.Value < 10000000f)
                            {
                                style.DrawString(string.Format("{0:F" + decimals + "}", item.Value / 10000) + "万", style.TagColor, rectData1, StringAlignment.Far, g);
                            }
                            else
                            {
                                style.DrawString(string.Format("{0:F" + decimals + "}", item.Value / 100000000) + "亿", style.TagColor, rectData1, StringAlignment.Far, g);
                            }
                            break;
                        case RankType.TopVolChange:
                            style.DrawString(string.Format("{0:F" + decimals + "}", item.Value), style.TagColor, rectData1, StringAlignment.Far, g);
                            break;
                        // The five-minute lists use a fixed colour whatever the sign: DownColor
                        // for Top5MinFall and UpColor for Top5MinRise.
                        case RankType.Top5MinFall:
                            style.DrawString(string.Format("{0}%", string.Format("{0:F" + decimals + "}", item.Value)), style.DownColor, rectData1, StringAlignment.Far, g);
                            break;
                        case RankType.Top5MinRise:
                            style.DrawString(string.Format("{0}%", string.Format("{0:F" + decimals + "}", item.Value)), style.UpColor, rectData1, StringAlignment.Far, g);
                            break;
                        case RankType.TopOrderDiff:
                        case RankType.LastOrderDiff:
                            // The value is multiplied by 100 for display, so 0.1234 gives
                            // "12.34%", and it is coloured by its sign.
                            if (item.Value > 0f)
                            {
                                style.DrawString(string.Format("{0}%", string.Format("{0:F" + decimals + "}", item.Value*100)), style.UpColor, rectData1, StringAlignment.Far, g);
                            }
                            else if (item.Value < 0)
                            {
                                style.DrawString(string.Format("{0}%", string.Format("{0:F" + decimals + "}", item.Value*100)), style.DownColor, rectData1, StringAlignment.Far, g);
                            }
                            else
                            {
                                style.DrawString(string.Format("{0}%", string.Format("{0:F" + decimals + "}", item.Value * 100)), style.TagColor, rectData1, StringAlignment.Far, g);
                            }
                            break;
                        case RankType.LastDeal:
                        case RankType.TopDealPrice:
                            // The percentage is computed here from the price and the previous
                            // close instead of item.Value: 10.50 against 10.00 gives "5.00%".
                            if (item.LastPx > si.PrevClosePx)
                            {
                                style.DrawString(string.Format("{0}%", string.Format("{0:F" + decimals + "}", ((item.LastPx - si.PrevClosePx) / si.PrevClosePx)*100)), style.UpColor, rectData1, StringAlignment.Far, g);
                            }
                            else if (item.LastPx < si.PrevClosePx)
                            {
                                style.DrawString(string.Format("{0}%", string.Format("{0:F" + decimals + "}", ((item.LastPx - si.PrevClosePx) / si.PrevClosePx)*100)), style.DownColor, rectData1, StringAlignment.Far, g);
                            }
                            else
                            {
                                style.DrawString(string.Format("{0}%", string.Format("{0:F" + decimals + "}", ((item.LastPx - si.PrevClosePx) / si.PrevClosePx)*100)), style.TagColor, rectData1, StringAlignment.Far, g);
                            }
                            break;
                        case RankType.TopHandRate:
                            style.DrawString(string.Format("{0}%", string.Format("{0:F" + decimals + "}", item.Value)), style.TagColor, rectData1, StringAlignment.Far, g);
                            break;
                        // Reached by TopRise, TopFall and TopSwing, which show item.Value as a
                        // percentage coloured by price against the previous close.
                        default:
                            if (item.LastPx > si.PrevClosePx)
                            {
                                style.DrawString(string.Format("{0}%", string.Format("{0:F" + decimals + "}", item.Value)), style.UpColor, rectData1, StringAlignment.Far, g);
                            }
                            else if (item.LastPx < si.PrevClosePx)
                            {
                                style.DrawString(string.Format("{0}%", string.Format("{0:F" + decimals + "}", item.Value)), style.DownColor, rectData1, StringAlignment.Far, g);
                            }
                            else
                            {
                                style.DrawString(string.Format("{0}%", string.Format("{0:F" + decimals + "}", item.Value)), style.TagColor, rectData1, StringAlignment.Far, g);
                            }
                            break;
                    }

                    rectId.Y += rowHeight;
                    rectName.Y += rowHeight;
                    rectData.Y += rowHeight;
                    rectData1.Y += rowHeight;
                    count++;
                    // Stops after maxRowNum drawn lines, or when the next line would fall below
                    // the bottom of the Graphics clip area.
                    if (count > maxRowNum || rectId.Y + rowHeight > g.ClipBounds.Y + g.ClipBounds.Height)
                        break;
                }
            }
        }

        /// <summary>
        /// The column uses a 6-pixel left offset and the row a 20-pixel top offset. With colWidth
        /// 200, rowHeight 150 and a click at (306, 200), col is 2, row is 2 and focusModule is 5.
        /// No range check is made here.
        /// </summary>
        public void OnMouseClick(int x, int y, Rectangle controlBounds)
        {
            int col = (int)((x - 6f) / colWidth + 1f);
            int row = (int)((y - 20f) / rowHeight + 1f);
            focusModule = (row - 1) * 3 + col;
            
            float _x = (col - 1) * colWidth;
            float _y = (row - 1) * rowHeight;
            // Subtracts the cell top, the 20-pixel offset and the title padding, then divides by
            // the line height. With style.RowHeight 18, (200 − 150 − 23) / 18 truncates to 1, the
            // first item line; a click on the title gives 0, which Draw raises to 1.
            focusRow = (int)((y - _y - 20f - 2f - textSpace) / style.RowHeight);
        }
        
    }
}
