/*
 * Builds a chip distribution, in which each bar's traded quantity as a share of float shares is
 * spread evenly over that bar's low-to-high range, giving a density per unit of price. Draw copies
 * the bars into klineHistoryList, slices the visible window and the bars up to Current, and picks
 * a price grid from the visible range. DrawCurrentKline then sums, at each grid price, the
 * densities of all bars covering it and draws one horizontal line per row. Draw finishes by
 * writing the date, profit share and average cost as text rows. Fields are shared state filled in
 * that order, so callers set XYStatus and kLineData and call Init before Draw.
 */
using System.Collections.Generic;

using System.Drawing;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// Computes and draws the chip distribution up to the bar at XYStatus.Current, with its date,
    /// profit share and average cost. The price axis spans only the visible bars Offset..End.
    /// </summary>
    internal class ChipDiagram
    {
        Entity.Style style = null;
        RectangleF bounds = RectangleF.Empty;
        public Entity.StockData stockData = null;
        Entity.StockInfo stockInfo;
        /// <summary>
        /// Assigned by the host view; Draw paints only the frame while this or its Data is null.
        /// </summary>
        public Entity.StockItem<Entity.KLineData[]> kLineData;
        List<Entity.KLineData> klineHistoryList = new List<BRITEZA.RENRILIN.Entity.KLineData>();
        List<Entity.KLineData> klineScreenList = new List<BRITEZA.RENRILIN.Entity.KLineData>();
        List<Entity.KLineData> klineToCurrentIndexList = new List<BRITEZA.RENRILIN.Entity.KLineData>();
        /// <summary>
        /// One density per bar, index-aligned with klineHistoryList; the loops over
        /// klineToCurrentIndexList reuse the same index because that list also starts at bar 0.
        /// </summary>
        List<float> kLinesRatePriceValueList = new List<float>();
        int currentKlineIndex;
        /// <summary>
        /// screenMax/screenMin bound the visible bars' prices, and lineDifferValue is the grid step
        /// chosen from their difference.
        /// </summary>
        float screenMax, screenMin, previousMax, previousMin, lineDifferValue = 0.1f; //刻度值
        /// <summary>
        /// Number of grid rows, the visible range divided by the step and truncated.
        /// </summary>
        int lineTotalNum;
        List<float> totalRatePriceValues = new List<float>();
        float profitProportion = 0f;  //获利比例
        float avgCost = 0f;           //平均成本
        Entity.XYStatus xyStatus = new BRITEZA.RENRILIN.Entity.XYStatus(0, 0, 0);

        public Entity.XYStatus XYStatus
        {
            get { return xyStatus; }
            set { xyStatus = value; }
        }

        /// <summary>
        /// Called before every Draw, and it replaces stockData with a fresh lookup by code,
        /// overwriting whatever was assigned to the public field.
        /// </summary>
        public void Init(RectangleF bounds, Entity.Style style, Entity.StockCode sCode)
        {
            this.style = style;
            this.bounds = bounds;
            this.stockData = Client.Common.StockDA.Get(sCode);
            this.stockInfo = this.stockData.Get<Entity.StockInfo>();
        }
        /// <summary>
        /// 绘制筹码分布图
        /// </summary>
        /// <param name="g"></param>
        public void Draw(Graphics g)
        {
            // The background and frame are painted before any data check, so an empty or index
            // panel still shows its border.
            if (g == null) return;
            g.Clear(style.BackColor);
            style.DrawRectangle(bounds, style.ForeColor, g);
            if (XYStatus == null)
                return;
            // Nothing but the frame is drawn until bars have arrived.
            if (kLineData == null || kLineData.Data == null)
                return;
            Entity.FinancialInfo financialInfo;
            float publicFloatShareQty;
            // A negative Current means no bar is selected, and index securities get no
            // distribution.
            if (!stockInfo.IsIndex && XYStatus.Current >= 0)
            {
                financialInfo = stockData.Get<Entity.FinancialInfo>();
                publicFloatShareQty = financialInfo.PublicFloatShareQty;
                // The float share quantity is the divisor of every density, so nothing is computed
                // unless it is positive.
                if (publicFloatShareQty > 0)
                {
                    // All three lists are rebuilt from scratch on each Draw, so no bars from a
                    // previous stock or status remain.
                    klineHistoryList.Clear();
                    klineScreenList.Clear();
                    klineToCurrentIndexList.Clear();
                    int start = xyStatus.Offset;
                    int end = xyStatus.End;
                    currentKlineIndex = xyStatus.Current;
                    for (int i = 0; i < kLineData.Data.LongLength; i++)
                    {
                        klineHistoryList.Add(kLineData.Data[i]);
                    }
                    if (klineHistoryList.Count > 0)
                    {
                        // GetRange throws unless Offset..End and 0..Current lie inside the bar
                        // list. Both lists must be filled before the min/max helpers below read
                        // them.
                        klineScreenList = klineHistoryList.GetRange(start, end - start + 1);
                        klineToCurrentIndexList = klineHistoryList.GetRange(0, currentKlineIndex + 1);
                    }
                    else
                    {
                        return;
                    }
                    kLinesRatePriceValueList.Clear();
                    
                    for (int i = 0; i < klineHistoryList.Count; i++)
                    {
                        // Example: high 10.5, low 10.0, TradeQty 1,000,000 and float 100,000,000
                        // give turnover 0.01, divided by range 0.5 for a density of 0.02 per price
                        // unit. A bar whose high equals its low gets 0 and adds nothing.
                        float ratePriceValue = ((klineHistoryList[i].HighPx - klineHistoryList[i].LowPx) > 0) ? (klineHistoryList[i].TradeQty / publicFloatShareQty) / (klineHistoryList[i].HighPx - klineHistoryList[i].LowPx) : 0f;
                        kLinesRatePriceValueList.Add(ratePriceValue);
                    }

                    screenMax = GetScreenMaxPrice();
                    screenMin = GetScreenMinPrice();
                    previousMax = GetPreviousMaxPrice();
                    previousMin = GetPreviousMinPrice();
                    // Steps by visible range: up to 1 uses 0.05, up to 10 uses 0.1, up to 50 uses
                    // 0.25, and above that 0.5.
                    float differ = screenMax - screenMin;
                    if (differ <= 1)
                    {
                        lineDifferValue = 0.05f;
                    }
                    else if (differ > 1 && differ <= 10)
                    {
                        lineDifferValue = 0.1f;
                    }
                    else if (differ > 10 && differ <= 50)
                    {
                        lineDifferValue = 0.25f;
                    }
                    else
                    {
                        lineDifferValue = 0.5f;
                    }
                    // Example: a visible range of 10 to 30 gives differ 20, step 0.25 and 80 rows.
                    // Rows run from screenMin upward, and the loops use i < lineTotalNum, so the
                    // price at screenMax itself gets no row.
                    lineTotalNum = (int)(differ / lineDifferValue);
                    if (klineToCurrentIndexList.Count > 0)
                    {
                        RectangleF figureBounds = bounds;
                        // The chart area is 100 units shorter than the panel, so its lines end
                        // above the bottom strip where the text rows are drawn.
                        figureBounds.Height -= 100;
                        // The last index of the up-to-current list is passed; an index of 0 means
                        // only one bar exists and selects the single-bar branch.
                        DrawCurrentKline(klineToCurrentIndexList.Count - 1, g, figureBounds);
                    }
                    //显示日期，获利比例，平均成本
                    RectangleF followDateBounds = bounds;
                    followDateBounds.X = bounds.X;
                    // The three text rows stack up from the bottom edge: the date three rows up,
                    // the profit share two, the average cost one.
                    followDateBounds.Y = bounds.Y + bounds.Height - style.RowHeight * 3;
                    style.DrawString("日期:" + klineToCurrentIndexList[klineToCurrentIndexList.Count - 1].GetDate().ToShortDateString(), style.EqualColor, followDateBounds,
                        StringAlignment.Near, style.DefaultFont, g);
                    // The current bar's close is the line between profit and loss for the profit
                    // share.
                    float lastPrice = klineToCurrentIndexList[klineToCurrentIndexList.Count - 1].LastPx;
                    float totalHeight = 0f, totalPriceHeight = 0f;
                    float totalCost = 0f;     //计算平均成本 所有价格与筹码量积累
                    float totalTotalCost = 0f;
                    // Range times density equals a bar's turnover share, so totalPriceHeight sums
                    // all turnover and totalHeight sums the part priced below lastPrice. Example:
                    // low 10, high 12, density 0.005 and lastPrice 11 add 0.01 to the total and
                    // 0.005 below, a 50% profit share.
                    for (int i = 0; i < klineToCurrentIndexList.Count; i++)
                    {
                        totalPriceHeight += (klineToCurrentIndexList[i].HighPx - klineToCurrentIndexList[i].LowPx) * kLinesRatePriceValueList[i];
                        if (klineToCurrentIndexList[i].LowPx <= lastPrice)
                        {
                            // A bar entirely below lastPrice counts whole; one straddling it
                            // counts only its slice from LowPx up to lastPrice.
                            if (klineToCurrentIndexList[i].HighPx < lastPrice)
                            {
                                totalHeight += (klineToCurrentIndexList[i].HighPx - klineToCurrentIndexList[i].LowPx) * kLinesRatePriceValueList[i];
                            }
                            else
                            {
                                totalHeight += (lastPrice - klineToCurrentIndexList[i].LowPx) * kLinesRatePriceValueList[i];
                            }
                        }
                        // Samples each bar's range in 0.01 steps and weights each sampled price by
                        // the bar's density; the line after it counts roughly the same samples as
                        // range times 100 times density, so the ratio of the two is a
                        // density-weighted mean price. Example: low 10.00, high 10.10 and density
                        // d add 10d to totalTotalCost.
                        for (float j = klineToCurrentIndexList[i].LowPx; j <= klineToCurrentIndexList[i].HighPx; j += (float)0.01)
                        {
                            totalCost += (j * kLinesRatePriceValueList[i]);
                        }
                        totalTotalCost += (klineToCurrentIndexList[i].HighPx - klineToCurrentIndexList[i].LowPx) * 100 * kLinesRatePriceValueList[i];
                    }
                    //计算获利比例
                    if (totalPriceHeight > 0)
                    {
                        profitProportion = totalHeight / totalPriceHeight * (float)100.0;
                        RectangleF followProfitProportionBounds = bounds;
                        followProfitProportionBounds.X = bounds.X;
                        followProfitProportionBounds.Y = bounds.Y + bounds.Height - style.RowHeight * 2;
                        style.DrawString("获利比例:" + string.Format("{0:F2}", profitProportion) + "%", style.EqualColor, followProfitProportionBounds,
                        StringAlignment.Near, style.DefaultFont, g);
                    }
                    //计算平均成本
                    if (totalTotalCost > 0)
                    {
                        RectangleF followAvgCostBounds = bounds;
                        followAvgCostBounds.X = bounds.X;
                        followAvgCostBounds.Y = bounds.Y + bounds.Height - style.RowHeight;
                        avgCost = totalCost / totalTotalCost;
                        style.DrawString("平均成本:" + string.Format("{0:f2}元", avgCost), style.EqualColor, followAvgCostBounds,
                        StringAlignment.Near, style.DefaultFont, g);
                    }
                }
            }
        }

        /// <summary>
        /// One horizontal line per grid row, from the left edge, with its length showing the
        /// density there. For a single bar, rows inside its range get full-width lines in
        /// EqualColor. Otherwise each row sums the densities of every bar up to the current one
        /// covering its price, and line lengths are scaled to the largest sum.
        /// </summary>
        private void DrawCurrentKline(int index, Graphics g, RectangleF bounds)
        {
            if (index < 0)
            {
                return;
            }
            if (index == 0)
            {
                for (int i = 0; i < lineTotalNum; i++)
                {
                    float differPrice = screenMin + i * lineDifferValue;
                    if (differPrice >= klineToCurrentIndexList[index].LowPx && differPrice <= klineToCurrentIndexList[index].HighPx)
                    {
                        float x = bounds.X;
                        // Row i is drawn i*step/(screenMax-screenMin) of the height up from the
                        // bottom; with a range of 20 and a step of 0.25, row 40 sits halfway up.
                        float y = bounds.Y + bounds.Height - i * lineDifferValue / (screenMax - screenMin) * bounds.Height;
                        float x2 = bounds.X + bounds.Width;
                        float y2 = bounds.Y + bounds.Height - i * lineDifferValue / (screenMax - screenMin) * bounds.Height;
                        Pen pen = new Pen(style.EqualColor);
                        g.DrawLine(pen, new PointF(x, y), new PointF(x2, y2));
                        pen.Dispose();
                    }
                }
            }
            else
            {
                List<float> ratePriceValues = new List<float>();
                for (int i = 0; i < lineTotalNum; i++)
                {
                    float differPrice = screenMin + i * lineDifferValue;
                    float ratePriceValue = 0f;
                    for (int j = 0; j < klineToCurrentIndexList.Count; j++)
                    {
                        if (differPrice >= klineToCurrentIndexList[j].LowPx && differPrice <= klineToCurrentIndexList[j].HighPx)
                        {
                            ratePriceValue += kLinesRatePriceValueList[j];
                        }
                    }
                    ratePriceValues.Add(ratePriceValue);
                }
                // Only rows with a positive sum are drawn, so whenever a line is drawn this max is
                // positive and the divisor below is nonzero.
                float max = GetMax(ratePriceValues);
                for (int i = 0; i < lineTotalNum; i++)
                {
                    float differPrice = screenMin + i * lineDifferValue;
                    if (ratePriceValues[i] > 0)
                    {
                        float x = bounds.X;
                        float y = bounds.Y + bounds.Height - i * lineDifferValue / (screenMax - screenMin) * bounds.Height;
                        // The row with the largest sum spans the full width, and the others are
                        // scaled in proportion: a sum of half the max reaches half the width.
                        float x2 = bounds.X + bounds.Width * ratePriceValues[i] / max;
                        float y2 = bounds.Y + bounds.Height - i * lineDifferValue / (screenMax - screenMin) * bounds.Height;

                        Color color = new Color();
                        // Rows priced above the current bar's close use UpColor, and rows at or
                        // below it use DownColor.
                        if (differPrice > klineHistoryList[currentKlineIndex].LastPx)
                        {
                            color = style.UpColor;
                        }
                        else
                        {
                            color = style.DownColor;
                        }
                        Pen pen = new Pen(color);
                        g.DrawLine(pen, new PointF(x, y), new PointF(x2, y2));
                        pen.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Returns -1 for an empty list; in DrawCurrentKline that happens only when lineTotalNum is
        /// 0 or less, and then no line is drawn.
        /// </summary>
        private float GetMax(List<float> ratePriceValues)
        {
            if (ratePriceValues.Count > 0)
            {
                float max = ratePriceValues[0];
                for (int i = 1; i < ratePriceValues.Count; i++)
                {
                    if (ratePriceValues[i] > max)
                    {
                        max = ratePriceValues[i];
                    }
                }
                return max;
            }
            else
                return -1;
        }
        /// <summary>
        /// Highest HighPx among bars up to Current, or -1 when that list is empty; Draw must fill
        /// the list before this is read.
        /// </summary>
        public float GetPreviousMaxPrice()
        {
            if (klineToCurrentIndexList.Count > 0)
            {
                float max = klineToCurrentIndexList[0].HighPx;
                for (int i = 1; i < klineToCurrentIndexList.Count; i++)
                {
                    if (klineToCurrentIndexList[i].HighPx > max)
                    {
                        max = klineToCurrentIndexList[i].HighPx;
                    }
                }
                return max;
            }
            else
                return -1;
        }
        /// <summary>
        /// Lowest LowPx among bars up to Current, with -1 for an empty list.
        /// </summary>
        public float GetPreviousMinPrice()
        {
            if (klineToCurrentIndexList.Count > 0)
            {
                float min = klineToCurrentIndexList[0].LowPx;
                for (int i = 1; i < klineToCurrentIndexList.Count; i++)
                {
                    if (klineToCurrentIndexList[i].LowPx < min)
                    {
                        min = klineToCurrentIndexList[i].LowPx;
                    }
                }
                return min;
            }
            else
                return -1;
        }
        /// <summary>
        /// Top of the visible window, which sets the price grid; -1 if the window list is empty.
        /// </summary>
        public float GetScreenMaxPrice()
        {
            if (klineScreenList.Count > 0)
            {
                float max = klineScreenList[0].HighPx;
                for (int i = 1; i < klineScreenList.Count; i++)
                {
                    if (klineScreenList[i].HighPx > max)
                    {
                        max = klineScreenList[i].HighPx;
                    }
                }
                return max;
            }
            else
                return -1;
        }
        /// <summary>
        /// Bottom of the visible window, the price of grid row 0; -1 if the window list is empty.
        /// </summary>
        public float GetScreenMinPrice()
        {
            if (klineScreenList.Count > 0)
            {
                float min = klineScreenList[0].LowPx;
                for (int i = 1; i < klineScreenList.Count; i++)
                {
                    if (klineScreenList[i].LowPx < min)
                    {
                        min = klineScreenList[i].LowPx;
                    }
                }
                return min;
            }
            else
                return -1;
        }
    }
}
