// Stand-in for the client's entity types (BRITEZA.RENRILIN.Entity), filled from stubs/data.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace BRITEZA.RENRILIN.Entity
{
    /// <summary>Exchanges; every spelling that the add-ins use for one exchange is one value.</summary>
    public enum ExchangeType : byte
    {
        None = 0, HB = 0,
        SH = 1, sh = 1, SHSE = 1, SSE = 1, ShangHai = 1, ShangHaiStock = 1,
        SZ = 2, SZSE = 2,
        GZQH = 3, gzh = 3,
        OF = 4,
        HK = 5,
        HGT = 6,
        CombinationIndex = 7,
    }

    public enum InstrumentType
    {
        StockA, Index, CN_Index = Index, IND_T = Index, IND_U, FundIndex, FundIndex_D, HK_Index,
        Futures, Bond, Option, Spare, Fund, HK_Ordinary, TW,
    }

    /// <summary>A security: exchange and code, written "SH:600000".</summary>
    public struct StockCode
    {
        public StockCode(ExchangeType exchange, string stockId) : this() { Exchange = exchange; StockId = stockId; }
        public ExchangeType Exchange { get; set; }
        public string StockId { get; set; }
        public bool IsEmpty { get { return string.IsNullOrEmpty(StockId); } }
        public bool Equals(StockCode other) { return Exchange == other.Exchange && StockId == other.StockId; }
        public bool Equals(ExchangeType exchange, string stockId) { return Exchange == exchange && StockId == stockId; }
        public override bool Equals(object obj) { return obj is StockCode && Equals((StockCode)obj); }
        public override int GetHashCode() { return ((int)Exchange << 24) ^ (StockId ?? "").GetHashCode(); }
        public override string ToString() { return Names[(int)Exchange] + ":" + StockId; }
        static readonly string[] Names = { "None", "SH", "SZ", "GZQH", "OF", "HK", "HGT", "CombinationIndex" };
        /// <summary>The exchange's index: its first index in stubs/data/stocks.txt.</summary>
        public static StockCode IndexStockCode(ExchangeType exchange)
        {
            foreach (string[] r in StubData.Rows("stocks.txt"))
            {
                StockCode code = Parse(r[0] + ":" + r[1]);
                if (r[3] == "Index" && code.Exchange == exchange)
                    return code;
            }
            return new StockCode(exchange, "");
        }
        public static StockCode Parse(string text)
        {
            string[] parts = text.Split(':');
            return new StockCode((ExchangeType)Enum.Parse(typeof(ExchangeType), parts[0], true), parts[1]);
        }
    }

    public class StockInfo
    {
        public string StockId;
        public string Symbol;
        public InstrumentType InstrumentType;
        public int Decimals;
        public float PrevClosePx;
        public bool IsIndex
        {
            get { return InstrumentType == InstrumentType.Index || InstrumentType == InstrumentType.IND_U || InstrumentType == InstrumentType.FundIndex || InstrumentType == InstrumentType.FundIndex_D || InstrumentType == InstrumentType.HK_Index; }
        }
    }

    public class FinancialInfo
    {
        public double OutStandingShares;
        public float PublicFloatShareQty;
        public float EarningPerShare;
        public double MainIncoming;
        public double TotalProperty;
        public double NetProfit;
        public int ReportDate;
    }

    public class QuoteInfo
    {
        public int ListDate;
    }

    public class QuoteSnapShot
    {
        public float LastPx;
    }

    public class MarketInfo
    {
        public int OrigDate;
        public bool Closed;
    }

    /// <summary>Everything known of one security; Get&lt;T&gt; hands out the part of type T.</summary>
    public class StockData
    {
        readonly Dictionary<Type, object> parts = new Dictionary<Type, object>();

        public StockData(StockCode stockCode) { StockCode = stockCode; StockCalc = new StockCalc(this); }
        public StockCode StockCode { get; private set; }
        public StockCalc StockCalc { get; private set; }
        public T Get<T>() { object o; return parts.TryGetValue(typeof(T), out o) ? (T)o : default(T); }
        public void Set<T>(T value) { parts[typeof(T)] = value; }
    }

    /// <summary>Figures computed from a security's data.</summary>
    public class StockCalc
    {
        readonly StockData sd;
        public StockCalc(StockData sd) { this.sd = sd; }
        /// <summary>Market value: all shares at the last price.</summary>
        public double GetTotalPrice()
        {
            return sd.Get<FinancialInfo>().OutStandingShares * sd.Get<QuoteSnapShot>().LastPx;
        }

        /// <summary>The day's change in percent: last price against the previous close.</summary>
        public float GetUpDownRadio()
        {
            float prev = sd.Get<StockInfo>().PrevClosePx;
            return prev > 0 ? (sd.Get<QuoteSnapShot>().LastPx - prev) / prev * 100 : 0;
        }

        /// <summary>The day's range in percent of the previous close, from the last day bar.</summary>
        public float GetWaveRadio()
        {
            KLineData[] kd = Client.Common.StockDA.Load<KLineData>(sd.StockCode);
            float prev = sd.Get<StockInfo>().PrevClosePx;
            return kd == null || prev <= 0 ? 0 : (kd[kd.Length - 1].HighPx - kd[kd.Length - 1].LowPx) / prev * 100;
        }

        /// <summary>A bar's volume as a share of the floating shares.</summary>
        public float GetHistoryTurnOverRate(KLineData kd)
        {
            double shares = sd.Get<FinancialInfo>().PublicFloatShareQty;
            return shares > 0 ? (float)(kd.TradeQty / shares) : 0;
        }
    }

    /// <summary>Settings and images of the client by key: stubs/data/settings.txt ({data} in a value is the data folder) and stubs/data/images.</summary>
    public static class VersionUtility
    {
        public static T GetObject<T>(string key)
        {
            if (string.IsNullOrEmpty(key))
                return default(T);
            if (typeof(T) == typeof(string))
            {
                string value;
                return Settings.TryGetValue(key, out value) ? (T)(object)value : default(T);
            }
            string path = Path.Combine(StubData.Dir, "images", key + (typeof(T) == typeof(Icon) ? ".ico" : ".png"));
            if (!File.Exists(path))
                return default(T);
            if (typeof(T) == typeof(Icon))
                return (T)(object)new Icon(path);
            return (T)(object)new Bitmap(path);
        }

        static Dictionary<string, string> settings;
        internal static Dictionary<string, string> Settings
        {
            get
            {
                if (settings == null)
                {
                    settings = new Dictionary<string, string>();
                    foreach (string[] row in StubData.Rows("settings.txt"))
                        settings[row[0]] = row.Length > 1 ? row[1].Replace("{data}", StubData.Dir) : "";
                }
                return settings;
            }
        }
    }

    /// <summary>Where the stand-ins' data lies: stubs/data, copied beside the program as data.</summary>
    public static class StubData
    {
        public static string Dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

        /// <summary>The tab-separated rows of a data file, comments (#) and blank lines left out.</summary>
        public static IEnumerable<string[]> Rows(string file)
        {
            string path = Path.Combine(Dir, file);
            if (!File.Exists(path))
                yield break;
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Length == 0 || line[0] == '#')
                    continue;
                yield return line.Split('\t');
            }
        }
    }
}
