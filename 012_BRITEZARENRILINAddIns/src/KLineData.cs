/*
 * Converts arrays of candlestick bars in three ways: it adjusts prices for cash bonus, bonus-share
 * and rights events, regroups 5-minute bars into longer minute bars, and regroups daily bars into
 * weekly, monthly or yearly ones. It also maps period and coordinate enums to display labels.
 * KLineAddons uses these conversions to overlay other stocks, and optionally an index, on a chart.
 * Calc must run before Draw, because Calc refills the per-stock lists that Draw paints. Each
 * overlay is loaded, adjusted through all of its bonus items, regrouped to the chart's period,
 * matched to the chart's bars by date and time, and rescaled so that it starts at the chart's
 * first open price.
 */
using System;
using System.Collections.Generic;

using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// Stateless helpers: the class has no fields, and every method works only on its arguments.
    /// </summary>
    public static class KLineDataUtility
    {
        /// <summary>
        /// Finds the indices of the highest HighPx and the lowest LowPx in kd[iBegin..iEnd], both
        /// ends inclusive. The scan stops at the first index outside the array, so an iBegin below
        /// zero scans nothing and an iEnd past the end is clipped. Strict comparisons keep the
        /// earliest bar on ties. Either output stays -1 when no bar qualifies, and callers check
        /// for -1 before indexing kd.
        /// </summary>
        public static void GetHLPriceIndex(KLineData[] kd, int iBegin, int iEnd, out int iHigh, out int iLow)
        {
            iHigh = -1;
            iLow = -1;
            // high starts at 0, so a range whose highs are all zero or negative leaves iHigh at
            // -1.
            float high = 0, low = float.MaxValue;

            for (int i = iBegin; i <= iEnd && i >= 0 && i < kd.Length; i++)
            {
                if (high < kd[i].HighPx)
                {
                    high = kd[i].HighPx;
                    iHigh = i;
                }

                if (low > kd[i].LowPx)
                {
                    low = kd[i].LowPx;
                    iLow = i;
                }
            }
        }

        /// <summary>
        /// Adjusts bar prices and volumes for the events in stockBonus. bonusIndex 0 returns kd as
        /// is. A positive value moves bars before each ex-date onto the post-event basis, and a
        /// negative value moves bars from each ex-date on back to the pre-event basis. A null or
        /// empty kd, a null stockBonus, or one with no items also returns kd itself. Both adjusting
        /// branches work on a new list and return a new array.
        /// </summary>
        public static KLineData[] GetKLineData(KLineData[] kd, StockBonus stockBonus, int bonusIndex)
        {
            if (kd != null && kd.Length > 0 && stockBonus != null && stockBonus.Items.Count > 0)
            {
                if (bonusIndex == 0)
                {
                    return kd;
                }
                //除权
                if (bonusIndex > 0)
                {
                    List<KLineData> data = new List<KLineData>(kd);
                    int index = -1;
                    // scale is the last item applied: the item FindIndex returns for the date of
                    // bar bonusIndex-1, or the final item when bonusIndex points past the end.
                    // SetData passes int.MaxValue, so kd.Length > int.MaxValue - 1 is false and
                    // every item is applied.
                    int scale = kd.Length > bonusIndex - 1 ? stockBonus.FindIndex(kd[bonusIndex - 1].TradeDate) : stockBonus.Items.Count - 1;
                    for (int i = 0; i <= scale; i++)
                    {
                        // Ratios are per 10 shares. With ConvertRatio 0 and HandselRatio 10,
                        // totalRatio is 1 and totalRatioAdded is 2, so a 20.0 price becomes 10.0
                        // and a volume of 100 becomes 200.
                        float totalRatio = stockBonus.Items[i].ConvertRatio / 10.0F + stockBonus.Items[i].HandselRatio / 10.0F;
                        // petitionPrice is MixPrice weighted by MixRatio per 10 shares, and
                        // petitionRatio is the matching share multiplier; a price p becomes (p +
                        // petitionPrice) / petitionRatio.
                        float petitionPrice = stockBonus.Items[i].MixPrice * stockBonus.Items[i].MixRatio / 10.0F;
                        float petitionRatio = 1 + stockBonus.Items[i].MixRatio / 10.0F;
                        float totalRatioAdded = 1 + totalRatio;
                        // index carries over between bonus items, so the search resumes after the
                        // previous match. Items must be in ascending ExDate order for every
                        // ex-date to be found. index becomes the first bar dated on or after the
                        // ex-date; it stays at previous when no bar is.
                        int previous = index;
                        for (int j = index + 1; j < data.Count; j++)
                        {
                            // For j > 0, a bar matches when it is dated on the ex-date or is the
                            // first bar after it. Bar 0 matches whenever the ex-date is on or
                            // before its date.
                            if (j > 0)
                            {
                                //判断日线数据中是否有红股日日线
                                if (data[j].TradeDate == stockBonus.Items[i].ExDate)
                                {
                                    index = j;
                                    break;
                                }
                                else if (stockBonus.Items[i].ExDate < data[j].TradeDate
                                        && stockBonus.Items[i].ExDate > data[j - 1].TradeDate)
                                {
                                    index = j;
                                    break;
                                }
                            }
                            else
                            {
                                if (data[j].TradeDate == stockBonus.Items[i].ExDate)
                                {
                                    index = j;
                                    break;
                                }
                                else if (stockBonus.Items[i].ExDate < data[j].TradeDate)
                                {
                                    index = j;
                                    break;
                                }
                            }
                        }
                        // index 0 means the ex-date falls on or before the first bar, so there are
                        // no earlier bars to adjust; an ex-date after the last bar adjusts none.
                        if (index != 0 && index != previous)
                        {
                            for (int j = index - 1; j >= 0; j--)
                            {
                                KLineData n = data[j];

                                // The steps run as cash bonus, then rights issue, then share
                                // ratio, each working on the result of the one before; the
                                // backward branch undoes them in reverse order. Example: Bonus 0.5
                                // and totalRatioAdded 2 take a 20.0 price to 19.5 and then to
                                // 9.75.
                                if (stockBonus.Items[i].Bonus != 0.0F)
                                {
                                    n.OpenPx = n.OpenPx - stockBonus.Items[i].Bonus;
                                    n.HighPx = n.HighPx - stockBonus.Items[i].Bonus;
                                    n.LowPx = n.LowPx - stockBonus.Items[i].Bonus;
                                    n.LastPx = n.LastPx - stockBonus.Items[i].Bonus;
                                }
                                // Applied only when both MixRatio and MixPrice are nonzero; volume
                                // grows by the same petitionRatio that prices are divided by.
                                if (stockBonus.Items[i].MixRatio != 0.0F && stockBonus.Items[i].MixPrice != 0)
                                {

                                    n.OpenPx = (n.OpenPx + petitionPrice) / petitionRatio;
                                    n.HighPx = (n.HighPx + petitionPrice) / petitionRatio;
                                    n.LowPx = (n.LowPx + petitionPrice) / petitionRatio;
                                    n.LastPx = (n.LastPx + petitionPrice) / petitionRatio;
                                    n.TradeQty = n.TradeQty * petitionRatio;
                                }
                                if (totalRatio != 0.00f)
                                {
                                    n.OpenPx = n.OpenPx / totalRatioAdded;
                                    n.HighPx = n.HighPx / totalRatioAdded;
                                    n.LastPx = n.LastPx / totalRatioAdded;
                                    n.LowPx = n.LowPx / totalRatioAdded;
                                    n.TradeQty = n.TradeQty * totalRatioAdded;

                                }

                                // n is written back into data so that the adjusted bar replaces
                                // the one held in the list.
                                data[j] = n;
                            }
                        }


                    }
                    return data.ToArray();
                }

                //复权
                if (bonusIndex < 0)
                {
                    List<KLineData> data = new List<KLineData>(kd);
                    int index = -1;
                    // scale is the oldest item undone: the one FindIndex returns for the date of
                    // bar -1-bonusIndex, or item 0 when that bar does not exist. A negative result
                    // is raised to 0 so that the loop stays within Items.
                    int scale = kd.Length > -1 - bonusIndex ? stockBonus.FindIndex(kd[-1 - bonusIndex].TradeDate) : 0;
                    if (scale < 0)
                    {
                        scale = 0;
                    }
                    // The latest item is undone first, so a bar after several ex-dates is taken
                    // back through each of them in turn, newest to oldest; the search for each
                    // item's first bar starts again from the first bar.
                    for (int i = stockBonus.Items.Count - 1; i >= scale; i--)
                    {
                        float totalRatio = stockBonus.Items[i].ConvertRatio / 10.0F + stockBonus.Items[i].HandselRatio / 10.0F;
                        float petitionPrice = stockBonus.Items[i].MixPrice * stockBonus.Items[i].MixRatio / 10.0F;
                        float petitionRatio = 1 + stockBonus.Items[i].MixRatio / 10.0F;
                        float totalRatioAdded = 1 + totalRatio;
                        // Reset to -1 on each pass, so every item searches all bars. Bars already
                        // taken back by newer items keep their dates, so matching is unaffected.
                        index = -1;
                        for (int j = index + 1; j < data.Count; j++)
                        {
                            if (j > 0)
                            {
                                //判断日线数据中是否有红股日日线
                                if (data[j].TradeDate == stockBonus.Items[i].ExDate)
                                {
                                    index = j;
                                    break;
                                }
                                else if (stockBonus.Items[i].ExDate < data[j].TradeDate
                                        && stockBonus.Items[i].ExDate > data[j - 1].TradeDate)
                                {
                                    index = j;
                                    break;
                                }
                            }
                            else
                            {
                                if (data[j].TradeDate == stockBonus.Items[i].ExDate)
                                {
                                    index = j;
                                    break;
                                }
                                else if (stockBonus.Items[i].ExDate < data[j].TradeDate)
                                {
                                    index = j;
                                    break;
                                }
                            }
                        }
                        // index > 0 requires at least one bar before the ex-date. When the ex-date
                        // is on or before the first bar, or after the last, this item changes
                        // nothing.
                        if (index > 0)
                        {
                            for (int j = index; j < data.Count; j++)
                            {
                                KLineData n = data[j];
                                // This is the inverse of the forward steps in reverse order: 9.75
                                // * 2 is 19.5, and adding the 0.5 bonus gives 20.0 again. Volumes
                                // are divided by the same factors they were multiplied by.
                                if (totalRatio != 0.0f)
                                {
                                    n.OpenPx = n.OpenPx * totalRatioAdded;
                                    n.HighPx = n.HighPx * totalRatioAdded;
                                    n.LastPx = n.LastPx * totalRatioAdded;
                                    n.LowPx = n.LowPx * totalRatioAdded;
                                    n.TradeQty = n.TradeQty / totalRatioAdded;

                                }
                                if (stockBonus.Items[i].MixRatio != 0.0F && stockBonus.Items[i].MixPrice != 0)
                                {

                                    n.OpenPx = n.OpenPx * petitionRatio - petitionPrice;
                                    n.HighPx = n.HighPx * petitionRatio - petitionPrice;
                                    n.LowPx = n.LowPx * petitionRatio - petitionPrice;
                                    n.LastPx = n.LastPx * petitionRatio - petitionPrice;
                                    n.TradeQty = n.TradeQty / petitionRatio;
                                }
                                if (stockBonus.Items[i].Bonus != 0.0F)
                                {
                                    n.OpenPx = n.OpenPx + stockBonus.Items[i].Bonus;
                                    n.HighPx = n.HighPx + stockBonus.Items[i].Bonus;
                                    n.LowPx = n.LowPx + stockBonus.Items[i].Bonus;
                                    n.LastPx = n.LastPx + stockBonus.Items[i].Bonus;
                                }

                                data[j] = n;
                            }

                        }
                    }
                    return data.ToArray();
                }

            }
            return kd;
        }

        /// <summary>
        /// Regroups bars into the requested period. Day and M5 return the input array itself. M10
        /// to M60 group 5-minute bars 2, 3, 6 or 12 at a time. Week, Month and Year go to the
        /// default branch, which builds one bar per calendar span.
        /// </summary>
        public static KLineData[] GetKLineData(KLineData[] kd, KLineDataPeriods periods)
        {
            switch (periods)
            {
                case KLineDataPeriods.Day:
                    return kd;
                case KLineDataPeriods.M5:
                    return kd;
                case KLineDataPeriods.M10:
                    return GetMinKLineData(kd, 2);
                case KLineDataPeriods.M15:
                    return GetMinKLineData(kd, 3);
                case KLineDataPeriods.M30:
                    return GetMinKLineData(kd, 6);
                case KLineDataPeriods.M60:
                    return GetMinKLineData(kd, 12);
                default:
                    #region webScope

                    // Fewer than two bars need no grouping and are returned as they are.
                    if (kd == null || kd.Length <= 1)
                    {
                        return kd;
                    }
                    List<KLineData> data = new List<KLineData> ();
                    // The walk runs from the newest bar back to the oldest. td is the bar being
                    // built, seeded with the newest bar so that it keeps that bar's close, date
                    // and volume; index is the position of the group's newest bar. Closing a group
                    // takes high and low from GetHLPriceIndex over the group and open from its
                    // oldest bar, then appends td. data fills newest first and is reversed at the
                    // end.
                    KLineData td = kd[kd.Length - 1];
                    int index = kd.Length - 1;

                    // Falling out of the inner switch adds bar i's volume and value to td. Each
                    // branch that uses continue handles bar i's volume itself: it is added to the
                    // closed group, carried by a new td copied from bar i, or, for weekend bars,
                    // left out.
                    for (int i = kd.Length - 2; i >= 0; i--)
                    {
                        DateTime tmp = kd[i].GetDate();
                        switch (periods)
                        {
                            case KLineDataPeriods.Week:
                                // Bar 0 always closes the current week, taking range, open and
                                // volume from bar 0 through index.
                                if (i == 0)
                                {
                                    int high, low;
                                    GetHLPriceIndex(kd, i, index, out high, out low);
                                    if (high != -1)
                                    {
                                        td.HighPx = kd[high].HighPx;
                                    }
                                    if (low != -1)
                                    {
                                        td.LowPx = kd[low].LowPx;
                                    }
                                    td.OpenPx = kd[i].OpenPx;
                                    td.TradeQty += kd[i].TradeQty;
                                    td.TradeValue += kd[i].TradeValue;
                                    //保留数据
                                    data.Add(td);

                                    continue;
                                }
                                // A Monday closes the group, itself included. The next group is
                                // seeded from the bar before it with volume zeroed, because the
                                // next pass adds that bar's volume at the bottom of the loop.
                                if (tmp.DayOfWeek == DayOfWeek.Monday)
                                {
                                    int high, low;
                                    GetHLPriceIndex(kd, i, index, out high, out low);
                                    if (high != -1)
                                    {
                                        td.HighPx = kd[high].HighPx;
                                    }
                                    if (low != -1)
                                    {
                                        td.LowPx = kd[low].LowPx;
                                    }
                                    td.OpenPx = kd[i].OpenPx;
                                    td.TradeQty += kd[i].TradeQty;
									td.TradeValue += kd[i].TradeValue; 
                                    //保留数据
                                    data.Add(td);


                                    if ((i - 1) >= 0)
                                    {
                                        index = i - 1;
                                        td = kd[i - 1];
                                        td.TradeQty = 0;
										td.TradeValue = 0;
                                    }
                                    continue;
                                }
                                // A Friday older than the group's newest bar belongs to an earlier
                                // week, so the group i+1..index is closed and a new one starts at
                                // the Friday. The check i != index stops a Friday that the Monday
                                // branch has just seeded from closing an empty group.
                                if (tmp.DayOfWeek == DayOfWeek.Friday
                                    && i != index)
                                {
                                    int high, low;
                                    GetHLPriceIndex(kd, i + 1, index, out high, out low);
                                    if (high != -1)
                                    {
                                        td.HighPx = kd[high].HighPx;
                                    }
                                    if (low != -1)
                                    {
                                        td.LowPx = kd[low].LowPx;
                                    }
                                    td.OpenPx = kd[i + 1].OpenPx;

                                    //保留数据
                                    data.Add(td);

                                    index = i;
                                    td = kd[i];
                                    continue;
                                }
                                // Weekend bars join no group and add no volume.
                                if (tmp.DayOfWeek == DayOfWeek.Saturday
                                    || tmp.DayOfWeek == DayOfWeek.Sunday)
                                {
                                    continue;
                                }
                                // For other weekdays, a new week has begun when bar i is at least
                                // 7 days before the group's newest bar, or when IsPreviousDay says
                                // its weekday does not come earlier in the week. Example: a
                                // Thursday bar followed by a group whose newest bar is a Tuesday
                                // gives IsPreviousDay false, so the Thursday starts a new group.
                                TimeSpan ts2 = kd[index].GetDate() - tmp;
                                if (ts2.Days >= 7 || !IsPreviousDay(tmp, kd[index].GetDate()))
                                {
                                    int high, low;
                                    GetHLPriceIndex(kd, i + 1, index, out high, out low);
                                    if (high != -1)
                                    {
                                        td.HighPx = kd[high].HighPx;
                                    }
                                    if (low != -1)
                                    {
                                        td.LowPx = kd[low].LowPx;
                                    }
                                    td.OpenPx = kd[i + 1].OpenPx;

                                    //保留数据
                                    data.Add(td);

                                    index = i;
                                    td = kd[i];
                                    continue;
                                }
                                break;
                            case KLineDataPeriods.Month:
                                // A bar from a different year or month than td closes the group
                                // i+1..index and starts a new one at bar i. If that bar is bar 0,
                                // the new one-bar group is appended at once, because the loop ends
                                // there.
                                if (!(tmp.Year == td.GetDate().Year && tmp.Month == td.GetDate().Month))
                                {
                                    int high, low;
                                    GetHLPriceIndex(kd, i + 1, index, out high, out low);
                                    if (high != -1)
                                    {
                                        td.HighPx = kd[high].HighPx;
                                    }
                                    if (low != -1)
                                    {
                                        td.LowPx = kd[low].LowPx;
                                    }
                                    td.OpenPx = kd[i + 1].OpenPx;
                                    //保留数据
                                    data.Add(td);

                                    index = i;
                                    td = kd[i];
                                    if (i == 0)
                                    {
                                        data.Add(td);
                                    }
                                    continue;
                                }

                                // Bar 0 in the same month as the current group closes that group,
                                // adding bar 0's range, open and volume.
                                if(i == 0 && index > i)
                                {
                                    int high,low;
                                    GetHLPriceIndex(kd,i,index,out high,out low);
                                    if(high != -1)
                                    {
                                        td.HighPx = kd[high].HighPx;
                                    }
                                    if(low != -1)
                                    {
                                        td.LowPx = kd[low].LowPx;
                                    }
                                    td.OpenPx = kd[i].OpenPx;
                                    td.TradeQty += kd[i].TradeQty;
                                    td.TradeValue += kd[i].TradeValue;
                                    data.Add(td);
                                    continue;
                                }


                                break;
                            case KLineDataPeriods.Year:
                                // Uses the same scheme as Month, keyed on the year alone.
                                if (!(tmp.Year == td.GetDate().Year))
                                {
                                    int high, low;
                                    GetHLPriceIndex(kd, i + 1, index, out high, out low);
                                    if (high != -1)
                                    {
                                        td.HighPx = kd[high].HighPx;
                                    }
                                    if (low != -1)
                                    {
                                        td.LowPx = kd[low].LowPx;
                                    }
                                    td.OpenPx = kd[i + 1].OpenPx;

                                    //保留数据
                                    data.Add(td);

                                    index = i;
                                    td = kd[i];
                                    if (i == 0)
                                    {
                                        data.Add(td);
                                    }
                                    continue;
                                }

                                if (i == 0 && index > i)
                                {
                                    int high, low;
                                    GetHLPriceIndex(kd, i, index, out high, out low);
                                    if (high != -1)
                                    {
                                        td.HighPx = kd[high].HighPx;
                                    }
                                    if (low != -1)
                                    {
                                        td.LowPx = kd[low].LowPx;
                                    }
                                    td.OpenPx = kd[i].OpenPx;
                                    td.TradeQty += kd[i].TradeQty;
                                    td.TradeValue += kd[i].TradeValue;
                                    data.Add(td);
                                    continue;
                                }

                                break;
                            default:
                                break;
                        }
                        td.TradeQty += kd[i].TradeQty;
						td.TradeValue += kd[i].TradeValue; 
                    }
                    // Groups were appended newest first; reversing restores oldest-first order.
                    data.Reverse();
                    return data.ToArray();
                    #endregion

            }
        }

        /// <summary>
        /// Groups scale consecutive 5-minute bars into one bar stamped with the time of its last
        /// bar. With scale 3, bars at 940, 945 and 950 become one bar at 950, its high and low
        /// taken over those three. Bars whose TradeTime is not a multiple of 5 are skipped and do
        /// not count, except the last, which closes the pending group so that it is not lost.
        /// </summary>
        private static KLineData[] GetMinKLineData(KLineData[] kd, int scale)
        {
            // td is the bar being built. It takes its open, date and other fields from its first
            // bar, with volume and value zeroed before any bar is added.
            List<KLineData> data = new List<KLineData> ();
            if (kd == null || kd.Length <= 1)
            {
                return kd;
            }
            KLineData td = kd[0];
            td.TradeQty = 0;
            td.TradeValue = 0;
            int count = 0;
            for (int i = 0; i < kd.Length; i++)
            {
                //去除不足5分钟的数据
                if (kd[i].TradeTime % 5 != 0 && i < kd.Length - 1)
                {
                    // A skipped bar adds nothing and does not advance count.
                    continue;
                }
                count++;

                //保留数据
                td.TradeQty += kd[i].TradeQty;
				td.TradeValue += kd[i].TradeValue; 

                // The last bar always closes whatever group is pending, even one shorter than
                // scale, and ends the method. This is also why i + 1 further down always falls
                // inside the array.
                if (i == kd.Length - 1 && count > 0)
                {
                    int high, low;
                    GetHLPriceIndex(kd, i - count + 1, i, out high, out low);
                    if (high != -1)
                    {
                        td.HighPx = kd[high].HighPx;
                    }
                    if (low != -1)
                    {
                        td.LowPx = kd[low].LowPx;
                    }
                    td.LastPx = kd[i].LastPx;

                    td.TradeTime = kd[i].TradeTime;
                    data.Add(td);
                    return data.ToArray();
                }

                // A 935 bar that arrives mid-group discards the pending group and restarts it from
                // that bar. count becomes 1 and td is copied from the bar, so it already carries
                // its own volume; groups therefore never run across a 935 bar.
                if (kd[i].TradeTime == 935 && count != 1)
                {
                    td = kd[i];
                    count = 1;
                }
                // Example with scale 2 and bars at 935, 940, 945 and 950: 935 and 940 close here
                // as one bar at 940, and 945 and 950 close as one bar at 950 through the last-bar
                // branch.
                if (count == scale)
                {
                    int high, low;
                    GetHLPriceIndex(kd, i - scale + 1, i, out high, out low);
                    if (high != -1)
                    {
                        td.HighPx = kd[high].HighPx;
                    }
                    if (low != -1)
                    {
                        td.LowPx = kd[low].LowPx;
                    }
                    td.LastPx = kd[i].LastPx;

                    td.TradeTime = kd[i].TradeTime;
                    data.Add(td);


                    // The next group is seeded from the following bar with volume zeroed, since
                    // that bar adds its own volume on the next pass.
                    td = kd[i + 1];
                    td.TradeQty = 0;
                    td.TradeValue = 0;
                    count = 0;
                }
            }
            return data.ToArray();
        }

        /// <summary>
        /// Returns whether date1's weekday comes before date2's, comparing weekdays only. A Friday
        /// date2 gives true for any date1; a Monday, Saturday or Sunday date2 gives false for any
        /// date1. For a Tuesday to Thursday date2, false comes only when date1 falls later in the
        /// week, up to Friday. A matching weekday, a Monday or a weekend date1 gives true.
        /// </summary>
        public static bool IsPreviousDay(DateTime date1, DateTime date2)
        {
            switch (date2.DayOfWeek)
            {
                case DayOfWeek.Friday:
                    return true;
                case DayOfWeek.Thursday:
                    if (date1.DayOfWeek == DayOfWeek.Friday)
                    {
                        return false;
                    }
                    return true;
                case DayOfWeek.Wednesday:
                    if (date1.DayOfWeek == DayOfWeek.Thursday
                        || date1.DayOfWeek == DayOfWeek.Friday)
                    {
                        return false;
                    }
                    return true;
                case DayOfWeek.Tuesday:
                    if (date1.DayOfWeek == DayOfWeek.Wednesday
                        || date1.DayOfWeek == DayOfWeek.Thursday
                        || date1.DayOfWeek == DayOfWeek.Friday)
                    {
                        return false;
                    }
                    return true;
                case DayOfWeek.Monday:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Maps a period to its Chinese display label. Periods without a label fall back to the
        /// enum's string form from String.Format.
        /// </summary>
        public static String GetPeriodsSymbol(KLineDataPeriods periods)
        {
            switch (periods)
            {
                case KLineDataPeriods.Day:
                    return "日";
                case KLineDataPeriods.Week:
                    return "周";
                case KLineDataPeriods.Month:
                    return "月";
                case KLineDataPeriods.Year:
                    return "年";
                case KLineDataPeriods.M5:
                    return "5分钟";
                case KLineDataPeriods.M10:
                    return "10分钟";
                case KLineDataPeriods.M15:
                    return "15分钟";
                case KLineDataPeriods.M30:
                    return "30分钟";
                case KLineDataPeriods.M60:
                    return "60分钟";
                default:
                    return String.Format("{0}", periods);
            }
        }

        /// <summary>
        /// Returns 1 for periods whose numeric value is below 5 and 2 for the rest, so the result
        /// depends on the order of the enum's values.
        /// </summary>
        public static Byte GetPeriodsType(KLineDataPeriods periods)
        {
            return (Byte)(((Byte)periods < 5) ? 1 : 2);
        }

        /// <summary>
        /// Maps each coordinate type to its Chinese display label, with the same String.Format
        /// fallback as GetPeriodsSymbol.
        /// </summary>
        public static String GetCoordinateSymbol(CoordinateType coordinate)
        {
            switch (coordinate)
            {
                case CoordinateType.Common:
                    return "普通";
                case CoordinateType.GoldenSection:
                    return "黄金分割";
                case CoordinateType.Percent:
                    return "百分比";
                case CoordinateType.Log:
                    return "对数";
                default:
                    return String.Format("{0}", coordinate);
            }
        }
    }

    /// <summary>
    /// Holds a chart's overlay stocks and the bars last computed for each. The optional index
    /// overlay is not stored in items: its code comes from exchange through
    /// StockCode.IndexStockCode and its bars live in idxData, so Count, ForEach, Contains, Remove
    /// and Add each check it separately.
    /// </summary>
    class KLineAddons
    {
        /// <summary>
        /// Maps overlay stocks to their bars, refilled by Calc. After a Calc, each list has one
        /// entry per chart bar from offset to end.
        /// </summary>
        Dictionary<StockCode, List<KLineData>> items = new Dictionary<StockCode,List<KLineData>> ();

        /// <summary>
        /// Exchange of the index overlay. HB is the value stored whenever the overlay is turned
        /// off, and MainIndex reads the overlay as on when exchange's numeric value is above zero.
        /// </summary>
        ExchangeType exchange = ExchangeType.HB;

        public bool MainIndex
        {
            get { return (byte)exchange > 0; }
        }

        /// <summary>
        /// main true selects the index of the stock's exchange; false stores HB.
        /// </summary>
        public void SetMainIndex(StockCode stock, bool main)
        {
            exchange = main ? stock.Exchange : ExchangeType.HB;
        }

        /// <summary>
        /// Bars of the index overlay, filled by Calc like the lists in items.
        /// </summary>
        List<KLineData> idxData = new List<KLineData> ();

        /// <summary>
        /// Recomputes every overlay for chart bars offset..end and widens max and min to cover
        /// their positive prices. Nothing happens unless klineData is longer than both offset and
        /// end. m is the chart's open at offset, which each overlay is scaled to start from. price
        /// and tmp only seed scratch parameters that SetData takes by value.
        /// </summary>
        public void Calc(KLineData[] klineData, KLineDataPeriods periods, int offset, int end, ref float max, ref float min)
        {
            if (
                klineData != null && klineData.Length > offset && klineData.Length > end
                )
            {
                float m = klineData[offset].OpenPx, price = 0, tmp = 0;
                if (MainIndex)
                {
                    // The index overlay goes first, then the stocks in dictionary order; Draw
                    // colours them in that same order.
                    SetData(StockCode.IndexStockCode(exchange), idxData, m, price, tmp, klineData, periods, offset, end, ref max, ref min);
                }
                foreach (StockCode stock in items.Keys)
                {
                    SetData(stock, items[stock], m, price, tmp, klineData, periods, offset, end, ref max, ref min);
                }
            }
        }

        /// <summary>
        /// Rebuilds list with one bar per chart bar from offset to end, so list position k
        /// corresponds to chart bar offset + k. A chart bar with no match in the loaded data gets a
        /// bar that holds only its date and time.
        /// </summary>
        void SetData(StockCode stock, List<KLineData> list, float m, float price, float tmp, KLineData[] klineData, KLineDataPeriods periods, int offset, int end, ref float max, ref float min)
        {
            list.Clear();
            // If the load returns null, list stays empty.
            KLineData[] kd = Client.Common.StockDA.Load<KLineData>(stock);
            if (kd != null)
            {
                // 恢复原始数据
                StockData stockData = Client.Common.StockDA.Get(stock);
                if (stockData != null)
                {
                    // int.MaxValue applies every item of the stock's StockBonus, as traced in
                    // GetKLineData, before the bars are regrouped to the chart's period.
                    kd = KLineDataUtility.GetKLineData(kd, stockData.Get<StockBonus>(), int.MaxValue);
                }
                kd = KLineDataUtility.GetKLineData(kd, periods);
                float p = 0;
                for (int i = offset; i <= end; i++)
                {
                    // Matching on both date and time lets minute bars line up with the chart's
                    // minute bars.
                    int index = Array.FindIndex(kd, delegate(KLineData item) { return item.TradeDate == klineData[i].TradeDate && item.TradeTime == klineData[i].TradeTime; });
                    KLineData n = new KLineData();
                    n.TradeDate = klineData[i].TradeDate;
                    n.TradeTime = klineData[i].TradeTime;
                    if (index >= 0)
                    {
                        // p, the open of the first matched bar, is the base. It stays 0 until a
                        // matched bar has a nonzero open, and prices map to 0 until then.
                        if (p == 0)
                        {
                            p = kd[index].OpenPx;
                        }
                        price = kd[index].OpenPx;
                        // ((price - p) / p + 1) * m equals price / p * m. With m 10.0, p 20.0 and
                        // a price of 22.0 the overlay shows 11.0, so each overlay shows the same
                        // percentage moves, starting from the chart's open.
                        tmp = p == 0 ? 0 : ((price - p) / p + 1) * m;
                        n.OpenPx = tmp;
                        InitRange(tmp, ref max, ref min);

                        price = kd[index].LastPx;
                        tmp = p == 0 ? 0 : ((price - p) / p + 1) * m;
                        n.LastPx = tmp;
                        InitRange(tmp, ref max, ref min);

                        price = kd[index].LowPx;
                        tmp = p == 0 ? 0 : ((price - p) / p + 1) * m;
                        n.LowPx = tmp;
                        InitRange(tmp, ref max, ref min);

                        price = kd[index].HighPx;
                        tmp = p == 0 ? 0 : ((price - p) / p + 1) * m;
                        n.HighPx = tmp;
                        InitRange(tmp, ref max, ref min);
                    }
                    list.Add(n);
                }
            }
        }

        /// <summary>
        /// Only positive values widen the range, so the zeros left for unscaled prices do not move
        /// max or min.
        /// </summary>
        private void InitRange(float tmp, ref float max, ref float min)
        {
            if (tmp > max && tmp > 0)
            {
                max = tmp;
            }
            if (tmp < min && tmp > 0)
            {
                min = tmp;
            }
        }

        /// <summary>
        /// Counts the index overlay when it is on, plus each stock in items.
        /// </summary>
        public int Count
        {
            get
            {
                if (MainIndex)
                {
                    return items.Count + 1;
                }
                return items.Count;
            }
        }

        public void Clear()
        {
            exchange = ExchangeType.HB;
            items.Clear();
        }

        /// <summary>
        /// Visits the index code first when it is on, then each stock in items.
        /// </summary>
        public void ForEach(Action<StockCode> action)
        {
            if (MainIndex)
            {
                action(StockCode.IndexStockCode(exchange));
            }
            foreach (StockCode k in items.Keys)
            {
                action(k);
            }
        }

        public bool Contains(StockCode stock)
        {
            if (MainIndex && StockCode.IndexStockCode(exchange).Equals(stock))
            {
                return true;
            }
            return items.ContainsKey(stock);
        }

        /// <summary>
        /// Removing the index code turns the index overlay off and leaves items untouched.
        /// </summary>
        public void Remove(StockCode stock)
        {
            if (MainIndex && StockCode.IndexStockCode(exchange).Equals(stock))
            {
                exchange = ExchangeType.HB;
            }
            else
            {
                items.Remove(stock);
            }
        }

        /// <summary>
        /// The index code and stocks already present are ignored. A new stock gets an empty list
        /// until the next Calc.
        /// </summary>
        public void Add(StockCode stock)
        {
            if (MainIndex && StockCode.IndexStockCode(exchange).Equals(stock))
            {
                return;
            }
            if (!items.ContainsKey(stock))
            {
                items.Add(stock, new List<KLineData> ());
            }
        }

        /// <summary>
        /// Paints each overlay as candles two thirds of the bar width w, drawing whatever the last
        /// Calc left in the lists. Colours come from style.DefineColors starting at position 1 with
        /// alpha 100, one per overlay, in ForEach order.
        /// </summary>
        public void Draw(XYStatus xyStatus, PortionInfo pi, float w, Style style, System.Drawing.Graphics g)
        {
            w = w / 3 * 2;
            int n = 1;
            if (MainIndex)
            {
                DrawItem(idxData, System.Drawing.Color.FromArgb(100, style.DefineColors[n]), xyStatus, pi, w, style, g);
                n++;
            }
            foreach (List<KLineData> klineData in items.Values)
            {
                DrawItem(klineData, System.Drawing.Color.FromArgb(100, style.DefineColors[n]), xyStatus, pi, w, style, g);
                n++;
            }
        }

        /// <summary>
        /// Bar i is placed at chart position i + xyStatus.Offset, and bars whose IsEmpty is true
        /// are skipped. Wicks are zero-width rectangles passed to DrawVLine.
        /// </summary>
        private void DrawItem(List<KLineData> kd, System.Drawing.Color color, XYStatus xyStatus, PortionInfo pi, float w, Style style, System.Drawing.Graphics g)
        {
            if (xyStatus != null && kd != null && kd.Count > 0)
            {
                System.Drawing.RectangleF b;
                for (int i = 0; i < kd.Count; i++)
                {
                    KLineData k = kd[i];
                    if (!k.IsEmpty)
                    {
                        float x = XYUtility.GetX(i + xyStatus.Offset, xyStatus.N, xyStatus.Offset, pi.Bounds);
                        float open = XYUtility.GetY(k.OpenPx, pi.Range, pi.Offset, pi.Bounds);
                        float last = XYUtility.GetY(k.LastPx, pi.Range, pi.Offset, pi.Bounds);
                        float low = XYUtility.GetY(k.LowPx, pi.Range, pi.Offset, pi.Bounds);
                        float high = XYUtility.GetY(k.HighPx, pi.Range, pi.Offset, pi.Bounds);
                        // Candles with bodies need w above one pixel; otherwise only the high-low
                        // line is drawn.
                        if (w > 1)
                        {
                            float hh = Math.Abs(open - last);
                            // A body taller than one pixel is drawn with wicks above and below it.
                            // A flatter one becomes a high-low line with a horizontal tick at the
                            // open.
                            if (hh > 1)
                            {
                                // Falling bars, with open above close, get a filled body from open
                                // to close. Rising or unchanged bars get an outlined body from
                                // close to open.
                                if (k.OpenPx > k.LastPx)
                                {
                                    b = new System.Drawing.RectangleF(x, high, 0, open - high);
                                    style.DrawVLine(x, b, color, g);
                                    b = new System.Drawing.RectangleF(x, last, 0, low - last);
                                    style.DrawVLine(x, b, color, g);
                                    b = new System.Drawing.RectangleF(x - w / 2, open, w, hh);
                                    style.FillRectangle(b, color, g);
                                }
                                else
                                {
                                    b = new System.Drawing.RectangleF(x, high, 0, last - high);
                                    style.DrawVLine(x, b, color, g);
                                    b = new System.Drawing.RectangleF(x, open, 0, low - open);
                                    style.DrawVLine(x, b, color, g);
                                    b = new System.Drawing.RectangleF(x - w / 2, last, w, hh);
                                    style.DrawRectangle(b, color, g);
                                }
                            }
                            else
                            {
                                b = new System.Drawing.RectangleF(x, high, 0, low - high);
                                style.DrawVLine(x, b, color, g);
                                b = new System.Drawing.RectangleF(x - w / 2, open, w, 0);
                                style.DrawHLine(open, b, color, g);
                            }
                        }
                        else
                        {
                            b = new System.Drawing.RectangleF(x, high, 0, low - high);
                            style.DrawVLine(x, b, color, g);
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Pair of top and bottom values with plain get and set accessors.
    /// </summary>
    public struct Space
    {
        float top;
        float bottom;

        public Space(float top, float bottom)
        {
            this.top = top;
            this.bottom = bottom;
        }

        public float Top
        {
            get { return top; }
            set { top = value; }
        }

        public float Bottom
        {
            get { return bottom; }
            set { bottom = value; }
        }
    }
}
