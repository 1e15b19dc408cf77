// Stand-in for the client's data access and configuration (BRITEZA.RENRILIN.Client.Common), read from stubs/data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.Client.Common
{
    /// <summary>The securities, markets and bars of stubs/data.</summary>
    public static partial class StockDA
    {
        static Dictionary<StockCode, StockData> stocks;
        static List<StockCode> stockCodeList;

        static Dictionary<StockCode, StockData> Stocks
        {
            get
            {
                if (stocks == null)
                {
                    stocks = new Dictionary<StockCode, StockData>();
                    stockCodeList = new List<StockCode>();
                    foreach (string[] r in StubData.Rows("stocks.txt"))
                    {
                        StockCode code = StockCode.Parse(r[0] + ":" + r[1]);
                        StockData sd = new StockData(code);
                        List<string[]> days = StubData.Rows("day/" + r[0] + r[1] + ".txt").ToList();
                        float last = days.Count > 0 ? Float(days[days.Count - 1][4]) : 0;
                        float prev = days.Count > 1 ? Float(days[days.Count - 2][4]) : last;
                        sd.Set(new StockInfo { StockId = r[1], Symbol = r[2], InstrumentType = (InstrumentType)Enum.Parse(typeof(InstrumentType), r[3]), Decimals = int.Parse(r[4]), PrevClosePx = prev });
                        sd.Set(new FinancialInfo { OutStandingShares = Double(r[5]), PublicFloatShareQty = Float(r[6]), EarningPerShare = Float(r[7]), MainIncoming = Double(r[8]), TotalProperty = Double(r[9]), NetProfit = Double(r[10]), ReportDate = int.Parse(r[11]) });
                        sd.Set(new QuoteInfo { ListDate = int.Parse(r[12]) });
                        sd.Set(new QuoteSnapShot { LastPx = last });
                        sd.Set(Get(code.Exchange));
                        sd.Set(Bonus(code));
                        stocks[code] = sd;
                        stockCodeList.Add(code);
                    }
                }
                return stocks;
            }
        }

        /// <summary>A security's data; null for a code that stubs/data doesn't hold.</summary>
        public static StockData Get(StockCode code)
        {
            StockData sd;
            return Stocks.TryGetValue(code, out sd) ? sd : null;
        }

        /// <summary>An exchange's trading day and whether it is closed (stubs/data/markets.txt).</summary>
        public static MarketInfo Get(ExchangeType exchange)
        {
            foreach (string[] r in StubData.Rows("markets.txt"))
            {
                if ((ExchangeType)Enum.Parse(typeof(ExchangeType), r[0]) == exchange)
                    return new MarketInfo { OrigDate = int.Parse(r[1]), Closed = r[2] == "1" };
            }
            return new MarketInfo();
        }

        /// <summary>The code n places on from code in the stock list, going round at its ends.</summary>
        public static StockCode Next(StockCode code, int n)
        {
            List<StockCode> list = StockCodeList;
            if (list.Count == 0)
                return code;
            int i = list.IndexOf(code);
            if (i < 0)
                return list[0];
            return list[((i + n) % list.Count + list.Count) % list.Count];
        }

        /// <summary>Makes list the stock list that Next walks.</summary>
        public static void ResetStockCodeList(List<StockCode> list)
        {
            if (stocks == null)
                stocks = Stocks;
            stockCodeList = list;
        }

        static List<StockCode> StockCodeList
        {
            get
            {
                if (stocks == null)
                    stocks = Stocks;
                return stockCodeList;
            }
        }

        internal static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
        internal static double Double(string s) { return double.Parse(s, CultureInfo.InvariantCulture); }
    }

    public class StockQuoteServerItem
    {
        public string Name;
        public string Host;
        public int Port;
    }

    /// <summary>The quote servers of stubs/data/servers.txt.</summary>
    public static class StockQuote
    {
        public static class Server
        {
            public static IEnumerable<StockQuoteServerItem> Item
            {
                get
                {
                    foreach (string[] r in StubData.Rows("servers.txt"))
                        yield return new StockQuoteServerItem { Name = r[0], Host = r[1], Port = int.Parse(r[2]) };
                }
            }
        }
    }

    /// <summary>The client's settings; the chosen quote server is written "Name(Host:Port)".</summary>
    public static class XTrendConfig
    {
        static string stockQuoteServerName = VersionUtility.GetObject<string>("StockQuoteServerName");

        /// <summary>Raised when another quote server is chosen.</summary>
        public static event EventHandler StockQuoteServerChanged;

        public static string StockQuoteServerName
        {
            get { return stockQuoteServerName; }
            set
            {
                if (stockQuoteServerName == value)
                    return;
                stockQuoteServerName = value;
                if (StockQuoteServerChanged != null)
                    StockQuoteServerChanged(null, EventArgs.Empty);
            }
        }
    }
}
