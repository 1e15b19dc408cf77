/*
 * Places strategy signal icons on a price chart. Draw chooses a date set from the result's show
 * style. For Established it keeps chart bars whose dates carry a signal, and for Failed it keeps
 * the bars in range that carry none. It does this separately for buyer dates and for independent
 * seller dates. Each date list goes to DrawStrategyResult, which maps dates to bar indexes through
 * the caller's delegates, draws a colored icon for each bar on the Graphics and adds its rectangle
 * to the shared GraphicsPath.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.CoreManagement;
using BRITEZA.IndexCenterCore.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    internal class StrategyDiagram
    {

        /// <summary>
        /// The same kd, range and delegates are passed through unchanged. The buyer pass runs
        /// before the independent-seller pass, so both sets of icons end up on g and in path.
        /// </summary>
        public static void Draw(StrategyResult strategyResult, PortionInfo pi, long beginDate, long endDate, GetKData getKd, GetIndex getIndex, Get getX, float unitWidth, Style style, Graphics g, KLineData[] kd, System.Drawing.Drawing2D.GraphicsPath path)
        {
            List<long> dates = null;
            switch (strategyResult.ShowStyle)
            {
                // These two styles draw nothing here, and dates stays null.
                case StrategyShow.BuyOrSell:
                case StrategyShow.StrategyProcess:
                    {
                        break;
                    }

                // Each side is drawn only when its date collection is non-null, and a null
                // SelectedDates skips both.
                case StrategyShow.Established:
                    {
                        if ((null != strategyResult.SelectedDates))
                        {
                            if ((null != strategyResult.SelectedDates.BuyerDates))
                            {
                                dates = GetShowEstablish(strategyResult, kd, beginDate, endDate, true);
                                DrawStrategyResult(strategyResult, pi, dates, getKd, getIndex, getX, unitWidth, style, g, true, path);
                            }

                            if ((null != strategyResult.SelectedDates.IndependentSellerDates))
                            {
                                dates = GetShowEstablish(strategyResult, kd, beginDate, endDate, false);
                                DrawStrategyResult(strategyResult, pi, dates, getKd, getIndex, getX, unitWidth, style, g, false, path);
                            }
                        }

                    }
                    break;
                case StrategyShow.Failed:
                    {
                        if ((null != strategyResult.SelectedDates))
                        {
                            if ((null != strategyResult.SelectedDates.BuyerDates))
                            {
                                dates = GetShowFailed(strategyResult, kd, beginDate, endDate, true);
                                DrawStrategyResult(strategyResult, pi, dates, getKd, getIndex, getX, unitWidth, style, g, true, path);
                            }

                            if ((null != strategyResult.SelectedDates.IndependentSellerDates))
                            {
                                dates = GetShowFailed(strategyResult, kd, beginDate, endDate, false);
                                DrawStrategyResult(strategyResult, pi, dates, getKd, getIndex, getX, unitWidth, style, g, false, path);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the dates of bars in kd that fall within beginDate to endDate and are not in the
        /// signal list, in kd's order. With flag true, the signal list is the in-range buyer dates
        /// plus their dependent seller dates. Otherwise it is every independent seller date,
        /// unfiltered, because the bar filter below applies the range anyway. Example: bars dated 1
        /// to 5, range 2 to 4 and signals {3} give [2, 4].
        /// </summary>
        private static List<long> GetShowFailed(StrategyResult strategyResult, KLineData[] kd, long beginDate, long endDate, bool flag)
        {
            KLineData[] kdd;
            List<long> dates = new List<long>();
            List<long> bs = new List<long>();
            if (flag)
            {
                foreach (BuyerResult bsresult in strategyResult.SelectedDates.BuyerDates)
                {
                    if (bsresult.BuyerDate >= beginDate && bsresult.BuyerDate <= endDate)
                        bs.Add(bsresult.BuyerDate);
                    foreach (SellerResult sbresult in bsresult.DependentSellerDates)
                    {
                        if (sbresult.date >= beginDate && sbresult.date <= endDate)
                            bs.Add(sbresult.date);
                    }
                }
            }
            else
            {
                bs.AddRange(strategyResult.SelectedDates.IndependentSellerDates);
            }

            // Bars outside the range are dropped first. Of the rest, a bar is kept only if no
            // signal date equals its date.
            kdd = Array.FindAll(kd,
            delegate(KLineData k)
            {
                return k.GetLongDateTime() >= beginDate && k.GetLongDateTime() <= endDate && !Array.Exists(bs.ToArray(),
            delegate(long l)
            {
                return l == k.GetLongDateTime();
            });
            });

            Array.ForEach(kdd,
                delegate(KLineData k)
                {
                    dates.Add(k.GetLongDateTime());
                });
            return dates;
        }

        /// <summary>
        /// Works like GetShowFailed with the match inverted: it keeps bars in range whose date is
        /// in the signal list. Signal dates with no matching bar are lost, and repeated signal
        /// dates still yield one entry per bar. With bars 1 to 5, range 2 to 4 and signals {3, 3,
        /// 7}, the result is [3].
        /// </summary>
        private static List<long> GetShowEstablish(StrategyResult strategyResult, KLineData[] kd, long beginDate, long endDate, bool flag)
        {
            KLineData[] kdd;
            List<long> dates = new List<long>();
            List<long> bs = new List<long>();
            if (flag)
            {
                foreach (BuyerResult bsresult in strategyResult.SelectedDates.BuyerDates)
                {
                    if (bsresult.BuyerDate >= beginDate && bsresult.BuyerDate <= endDate)
                        bs.Add(bsresult.BuyerDate);
                    foreach (SellerResult sbresult in bsresult.DependentSellerDates)
                    {
                        if (sbresult.date >= beginDate && sbresult.date <= endDate)
                            bs.Add(sbresult.date);
                    }
                }
            }
            else
            {
                bs.AddRange(strategyResult.SelectedDates.IndependentSellerDates);
            }

            kdd = System.Array.FindAll(kd,
            delegate(KLineData k)
            {
                return k.GetLongDateTime() >= beginDate && k.GetLongDateTime() <= endDate && System.Array.Exists(bs.ToArray()
                ,
            delegate(long l)
            {
                return l == k.GetLongDateTime();
            });
            }
            );
            System.Array.ForEach(kdd,
                delegate(KLineData k)
                {
                    dates.Add(k.GetLongDateTime());
                });
            return dates;
        }

        /// <summary>
        /// For each date, getIndex gives the bar index, and negative indexes are skipped. The
        /// vertical position depends on strategyResult.Type. A Type that matches no case keeps y
        /// from the previous date, or 0 for the first one.
        /// </summary>
        private static void DrawStrategyResult(StrategyResult strategyResult, PortionInfo pi, List<long> dates, GetKData getKd, GetIndex getIndex, Get getX, float unitWidth, Style style, Graphics g, bool isBuy, System.Drawing.Drawing2D.GraphicsPath path)
        {
            float y = 0;
            // A blank 24x24 bitmap is the fallback when the icon id is unknown, so the sizes used
            // below stay defined and drawing never fails on a missing icon. Either is disposed
            // after drawing.
            Bitmap bit = ElementUtility.Icons.ContainsKey(strategyResult.IconId) ? ElementUtility.Icons[strategyResult.IconId].ToBitmap() : new Bitmap(24, 24);
            // The icon gets IconColor on both sides, so buyer and seller icons look alike.
            if (isBuy)
            {
                ElementUtility.SetBitmapColor(bit, strategyResult.IconColor);
            }
            else
            {
                ElementUtility.SetBitmapColor(bit, strategyResult.IconColor);
            }
            // One bitmap is reused for every date in the loop.
            foreach (long date in dates)
            {

                int i = getIndex(date);
                if (i >= 0)
                {
                    KLineData k = getKd(i);
                    switch (strategyResult.Type)
                    {
                        case StrategyShowPos.HighPrice:
                            {
                                y = XYUtility.GetY(k.HighPx, pi.Range, pi.Offset, pi.Bounds);
                                // Offsets use the bitmap's own height, not the drawn width. With a
                                // 24-pixel icon, the top edge sits 29 pixels above the high.
                                y = y - bit.Height - 5;

                                break;
                            }
                        case StrategyShowPos.LowPrice:
                            {
                                y = XYUtility.GetY(k.LowPx, pi.Range, pi.Offset, pi.Bounds);
                                // Here the icon top goes height minus 5 below the low, so 19
                                // pixels for a 24-pixel icon.
                                y = y + bit.Height - 5;

                                break;
                            }
                        case StrategyShowPos.AreaTop:
                            {
                                // In the top band the icon sits one bitmap height below the
                                // panel's top edge.
                                y = pi.Bounds.Top + bit.Height;

                                break;
                            }
                        case StrategyShowPos.AreaBottom:
                            {
                                // In the bottom band the icon sits its height plus 5 above the
                                // panel's bottom edge.
                                y = pi.Bounds.Bottom - bit.Height - 5;

                                break;
                            }
                    }

                    // The icon is a square two thirds of a bar's width, with a minimum of 5. A
                    // unitWidth of 12 gives 8, and a unitWidth of 6 gives 4, which is raised to 5.
                    float width = unitWidth / 3 * 2;
                    if (width < 5)
                        width = 5;
                    // The left edge is a third of a bar left of getX(i), plus one, so getX 100
                    // with unitWidth 12 gives 97. The rectangle added to path matches the drawn
                    // image, so the path tracks where icons were painted.
                    path.AddRectangle(new RectangleF(getX(i) - unitWidth / 3 + 1, y, width, width));
                    g.DrawImage(bit, getX(i) - unitWidth / 3 + 1, y, width, width);
                }
            }
            bit.Dispose();
        }
    }
}
