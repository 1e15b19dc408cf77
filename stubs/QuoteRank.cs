// Stand-in for the quote server's rank lists (综合排名): the twelve lists of an exchange, computed from the last day's ticks of stubs/data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.Client.Common
{
    public partial class StockQuoteService
    {
        /// <summary>
        /// 90012: after the exchange and blank code, the twelve lists in the order 1..12, each [type:int32][count:int32]
        /// and up to ten [code: 12 bytes UTF-16][last price:float][value:float], best first. Values: 1 涨幅 %, 2 成交额,
        /// 3 成交量, 4 跌幅 % (lowest first), 5 振幅 %, 6 换手 %, 7 5分涨速 %, 8 最近成交 (time HHmmss), 9 委比 (a fraction),
        /// 10 5分跌速 % (lowest first), 11 成交均价 (amount / volume, indexes only), 12 近期委比 (the last five minutes).
        /// </summary>
        void Ranks(byte[] body, MemoryStream ms)
        {
            List<RankQuote> quotes = RankQuote.Read((ExchangeType)body[0]);
            for (int type = 1; type <= 12; type++)
            {
                int t = type, sign = type == 4 || type == 10 ? -1 : 1;
                List<RankQuote> list = quotes.Where(q => q.Listed(t)).OrderByDescending(q => sign * q.Value(t)).Take(10).ToList();
                ms.Write(BitConverter.GetBytes(type), 0, 4);
                ms.Write(BitConverter.GetBytes(list.Count), 0, 4);
                foreach (RankQuote q in list)
                {
                    ms.Write(UnicodeUtility.GetBytes(q.StockId, 12), 0, 12);
                    ms.Write(BitConverter.GetBytes((float)q.Last), 0, 4);
                    ms.Write(BitConverter.GetBytes((float)q.Value(t)), 0, 4);
                }
            }
        }

        /// <summary>The day of one security that has ticks (stubs/data/ticks/&lt;EX&gt;&lt;code&gt;.txt), with its previous close from day/.</summary>
        internal class RankQuote
        {
            public string StockId;
            public bool Index;
            public double Last, Prev, High, Low, Volume, Amount, Buy, Sell, Buy5, Sell5, Price5, Time, Float;

            /// <summary>
            /// The securities of the exchange that the quote files hold. None is SH and SZ together, those whose code tells
            /// their exchange by its first digit (below 6 SZ, else SH), as only the code goes on the wire.
            /// </summary>
            public static List<RankQuote> Read(ExchangeType exchange)
            {
                List<RankQuote> quotes = new List<RankQuote>();
                foreach (string file in Directory.GetFiles(Path.Combine(StubData.Dir, "ticks"), "*.txt").OrderBy(f => f, StringComparer.Ordinal))
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    string ex = Enum.GetNames(typeof(ExchangeType)).FirstOrDefault(n => name.StartsWith(n, StringComparison.Ordinal));
                    if (ex == null)
                        continue;
                    ExchangeType e = (ExchangeType)Enum.Parse(typeof(ExchangeType), ex);
                    string id = name.Substring(ex.Length);
                    bool wanted = exchange == ExchangeType.None ? (e == ExchangeType.SH || e == ExchangeType.SZ) && (id[0] < '6') == (e == ExchangeType.SZ) : e == exchange;
                    if (wanted)
                        quotes.Add(Make(ex, id, StubData.Rows("ticks/" + name + ".txt").ToList()));
                }
                return quotes;
            }

            static RankQuote Make(string ex, string id, List<string[]> ticks)
            {
                RankQuote q = new RankQuote { StockId = id, High = double.MinValue, Low = double.MaxValue };
                for (int i = 0; i < ticks.Count; i++)
                {
                    double price = StockDA.Double(ticks[i][1]), volume = StockDA.Double(ticks[i][2]);
                    bool buy = ticks[i][3] == "B", last5 = i >= ticks.Count - 5;
                    q.Last = price;
                    q.Time = int.Parse(ticks[i][0]);
                    q.High = Math.Max(q.High, price);
                    q.Low = Math.Min(q.Low, price);
                    q.Volume += volume;
                    q.Amount += price * volume;
                    if (buy) q.Buy += volume; else q.Sell += volume;
                    if (last5 && buy) q.Buy5 += volume;
                    if (last5 && !buy) q.Sell5 += volume;
                }
                q.Price5 = StockDA.Double(ticks[Math.Max(0, ticks.Count - 6)][1]);
                List<string[]> days = StubData.Rows("day/" + ex + id + ".txt").ToList();
                q.Prev = days.Count > 1 ? StockDA.Double(days[days.Count - 2][4]) : StockDA.Double(ticks[0][1]);
                string[] stock = StubData.Rows("stocks.txt").FirstOrDefault(r => r[0] == ex && r[1] == id);
                if (stock != null)
                {
                    q.Index = stock[3] == "Index";
                    q.Float = StockDA.Double(stock[6]);
                }
                return q;
            }

            /// <summary>换手 needs the float shares, 成交均价 is of indexes; the other lists take every security.</summary>
            public bool Listed(int type)
            {
                return type == 6 ? Float > 0 : type == 11 ? Index : true;
            }

            public double Value(int type)
            {
                switch (type)
                {
                    case 1:
                    case 4:
                        return (Last - Prev) / Prev * 100;
                    case 2:
                        return Amount;
                    case 3:
                        return Volume;
                    case 5:
                        return (High - Low) / Prev * 100;
                    case 6:
                        return Volume / Float * 100;
                    case 7:
                    case 10:
                        return (Last - Price5) / Price5 * 100;
                    case 8:
                        return Time;
                    case 9:
                        return (Buy - Sell) / (Buy + Sell);
                    case 11:
                        return Amount / Volume;
                    default:
                        return (Buy5 - Sell5) / (Buy5 + Sell5);
                }
            }
        }
    }
}
