// Stand-in for the formula engine (Client.Common.Logic): the indicators MA, VOL, MACD, 决策生命线 and the strategy 均线金叉, computed from the bars the chart hands it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BRITEZA.CoreManagement;
using BRITEZA.IndexCenterCore.Common;
using BRITEZA.IRealTimeDataMgr;
using BRITEZA.RENRILIN.Entity;
using ToolCenter.Common;

namespace BRITEZA.RENRILIN.Client.Common
{
    public static partial class Logic
    {
        static readonly Color[] colors = { Color.White, Color.Yellow, Color.Magenta, Color.Lime };

        static IndexInfo Info(string name, string comment, bool mainImageAddIn, params object[] parms)
        {
            IndexInfo info = new IndexInfo { Name = name, Comment = comment, MainImageAddIn = mainImageAddIn };
            for (int i = 0; i < parms.Length; i += 4)
                info.ParasList.Add(new Paras_Def { ParasName = (string)parms[i], MinValue = (int)parms[i + 1], MaxValue = (int)parms[i + 2], DefaultValue = (int)parms[i + 3] });
            return info;
        }

        /// <summary>The indicators the engine knows.</summary>
        public static class SimpleIndexManager
        {
            public static IndexInfo GetIndexInfo(string name)
            {
                switch (Formula(GroupType.KLine, name))
                {
                    case "MA":
                        return Info(name, "均线：收盘价的N日简单平均", true, "N1", 1, 250, 5, "N2", 1, 250, 10, "N3", 1, 250, 20, "N4", 1, 250, 60);
                    case "VOL":
                        return Info(name, "成交量及其N日平均", false, "N1", 1, 250, 5, "N2", 1, 250, 10);
                    case "MACD":
                        return Info(name, "平滑异同平均：DIF=EMA(C,SHORT)-EMA(C,LONG)，DEA=EMA(DIF,M)，MACD=2*(DIF-DEA)", false, "SHORT", 2, 200, 12, "LONG", 2, 200, 26, "M", 2, 200, 9);
                    case "决策生命线":
                        return Info(name, "生命线=EMA((H+L+2C)/4,N)，决策线=MA(C,M)；收盘站上生命线为强势", false, "N", 2, 250, 20, "M", 1, 250, 5);
                }
                return null;
            }
        }

        /// <summary>The user's formulas: here the known indicators.</summary>
        public static class CustomIndexManager
        {
            public static bool ContainIndexName(string name)
            {
                return SimpleIndexManager.GetIndexInfo(name) != null;
            }
        }

        /// <summary>The bars handed to the engine with their period code (see HistoryKData.Periods).</summary>
        public static HistoryKData GetProvideKData(StockCode code, KLineData[] kd, Func<bool, int> transPeriods, bool baseData)
        {
            return new HistoryKData { StockCode = code, Data = kd, Periods = transPeriods(baseData) };
        }

        /// <summary>Whether the indicator may not be computed in the period: the stand-in's indicators are allowed in every period.</summary>
        public static bool IsForbidenType(IndexInfo info, Func<bool, int> transPeriods)
        {
            return false;
        }

        /// <summary>The indicator computed on the chart's current bars; null for an unknown name or no bars.</summary>
        public static IndexResultSet GetResults(string name, List<float> parms, BRITEZA.IRealTimeDataMgr.IRealTimeDataMgr mgr)
        {
            IndexInfo info = SimpleIndexManager.GetIndexInfo(name);
            HistoryKData data = mgr.GetCurrentQuoteData();
            if (info == null || data == null || data.Data == null)
                return null;
            KLineData[] kd = data.Data;
            int[] p = (parms != null && parms.Count == info.ParasList.Count ? parms : info.ParasList.ConvertAll(d => d.DefaultValue)).Select(f => (int)f).ToArray();
            float[] close = kd.Select(k => k.LastPx).ToArray();
            IndexResultSet r = new IndexResultSet();
            switch (Formula(GroupType.KLine, name))
            {
                case "MA":
                    KLINEElement k = new KLINEElement();
                    foreach (KLineData b in kd)
                    {
                        k.Opens.Add(b.OpenPx);
                        k.Closes.Add(b.LastPx);
                        k.Lows.Add(b.LowPx);
                        k.Highs.Add(b.HighPx);
                    }
                    r.PaintingElements.Add(k);
                    for (int i = 0; i < p.Length; i++)
                        Add(r, "MA" + p[i], MA(close, p[i]), colors[i], LineStyle.LINE);
                    break;
                case "VOL":
                    float[] vol = kd.Select(b => b.TradeQty).ToArray();
                    Add(r, "VOLUME", vol, Color.White, LineStyle.VOL).Precision = 0;
                    Add(r, "MA" + p[0], MA(vol, p[0]), colors[1], LineStyle.LINE).Precision = 0;
                    Add(r, "MA" + p[1], MA(vol, p[1]), colors[2], LineStyle.LINE).Precision = 0;
                    r.MinValue = 0;
                    break;
                case "MACD":
                    float[] fast = EMA(close, p[0]), slow = EMA(close, p[1]);
                    float[] dif = close.Select((c, i) => fast[i] - slow[i]).ToArray();
                    float[] dea = EMA(dif, p[2]);
                    Add(r, "DIF", dif, colors[0], LineStyle.LINE);
                    Add(r, "DEA", dea, colors[1], LineStyle.LINE);
                    Add(r, "MACD", dif.Select((d, i) => 2 * (d - dea[i])).ToArray(), colors[2], LineStyle.VOLSTICK);
                    break;
                case "决策生命线":
                    Add(r, "生命线", EMA(kd.Select(b => (b.HighPx + b.LowPx + 2 * b.LastPx) / 4).ToArray(), p[0]), colors[1], LineStyle.LINE);
                    Add(r, "决策线", MA(close, p[1]), colors[2], LineStyle.LINE);
                    break;
            }
            return r;
        }

        static OutputLines Add(IndexResultSet r, string name, float[] values, Color color, LineStyle style)
        {
            OutputLines line = new OutputLines { Name = name, CurrentValues = values, LineColor = color, LineStyle = style };
            r.PaintingElements.Add(line);
            r.Lines.Add(line);
            return line;
        }

        /// <summary>Simple average of the last n values; NaN until n values are there.</summary>
        internal static float[] MA(float[] v, int n)
        {
            float[] ma = new float[v.Length];
            double sum = 0;
            for (int i = 0; i < v.Length; i++)
            {
                sum += v[i];
                if (i >= n)
                    sum -= v[i - n];
                ma[i] = i >= n - 1 ? (float)(sum / n) : float.NaN;
            }
            return ma;
        }

        /// <summary>Exponential average with weight 2/(n+1), starting from the first value.</summary>
        internal static float[] EMA(float[] v, int n)
        {
            float[] ema = new float[v.Length];
            for (int i = 0; i < v.Length; i++)
                ema[i] = i == 0 ? v[0] : (2 * v[i] + (n - 1) * ema[i - 1]) / (n + 1);
            return ema;
        }

        /// <summary>The strategy 均线金叉: buy where MA5 crosses above MA10, sell where it next crosses below; null for another name.</summary>
        public static StrategyResult GetStrategyResult(string name, BRITEZA.IRealTimeDataMgr.IRealTimeDataMgr mgr)
        {
            HistoryKData data = mgr.GetCurrentQuoteData();
            if (Formula(GroupType.Strategy, name) != "均线金叉" || data == null || data.Data == null)
                return null;
            KLineData[] kd = data.Data;
            float[] close = kd.Select(k => k.LastPx).ToArray();
            float[] ma5 = MA(close, 5), ma10 = MA(close, 10);
            StrategyResult r = new StrategyResult { ShowStyle = StrategyShow.Established, Comment = "MA5上穿MA10买入，下穿卖出", IconId = 1, Type = StrategyShowPos.LowPrice };
            BuyerResult buy = null;
            for (int i = 10; i < kd.Length; i++)
            {
                bool up = ma5[i] > ma10[i], wasUp = ma5[i - 1] > ma10[i - 1];
                if (up && !wasUp)
                    r.SelectedDates.BuyerDates.Add(buy = new BuyerResult { BuyerDate = kd[i].GetLongDateTime() });
                else if (!up && wasUp && buy != null)
                    buy.DependentSellerDates.Add(new SellerResult { date = kd[i].GetLongDateTime() });
            }
            return r;
        }
    }
}
