// Stand-in for the quote server's answers: trade detail, price detail and minute data, computed from the ticks of stubs/data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Entity.Interface;

namespace BRITEZA.RENRILIN.Client.Common
{
    public partial class StockQuoteService
    {
        /// <summary>
        /// Answers at once on the Responsed topic. A body starts with the exchange byte and the 12-byte code, and so
        /// does the answer; a security without ticks, or a command not known here, gets Usable = false. A blank code asks
        /// about the whole exchange.
        /// </summary>
        public void Request(int command, byte[] body)
        {
            StockCode code = new StockCode((ExchangeType)body[0], Encoding.Unicode.GetString(body, 1, 12).TrimEnd('\0'));
            List<Tick> ticks = Tick.Read(code);
            ResponseData rd = new ResponseData { Command = command };
            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(body, 0, 13);
                rd.Usable = (ticks.Count > 0 || code.IsEmpty) && Answer(command, ticks, body, ms);
                rd.Body = ms.ToArray();
            }
            broker.Publish(StockQuoteTopicNames.Responsed, this, new ResponseEventArgs<ResponseData>(rd));
        }

        /// <summary>Writes the answer to one command after the code; false for a command not known here.</summary>
        bool Answer(int command, List<Tick> ticks, byte[] body, MemoryStream ms)
        {
            switch (command)
            {
                case 9:
                    TradeDetail(ticks, body, ms);
                    return true;
                case 21006:
                    TradeDetailGZQH(ticks, body, ms);
                    return true;
                case 16:
                case 90016:
                    PriceDetail(ticks, body, ms);
                    return true;
                case 20007:
                    PriceDetailGZQH(ticks, ms);
                    return true;
                case 90012:
                    Ranks(body, ms);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Minute rows of the day into the security's StockData (Get&lt;MinuteDataItem[]&gt;), then the MinuteDataResponsed topic.</summary>
        public void RequestMinuteData(ExchangeType exchange, string stockId, int start)
        {
            StockCode code = new StockCode(exchange, stockId);
            MinuteDataItem[] rows = Tick.Read(code).Select(t => new MinuteDataItem { TimeStamp = t.Time / 100, LastPx = t.Price, Volume = t.Volume }).ToArray();
            StockData sd = StockDA.Get(code);
            if (sd != null)
                sd.Set(rows);
            broker.Publish(StockQuoteTopicNames.MinuteDataResponsed, this, new ResponseEventArgs<StockItem<int>>(new StockItem<int> { StockCode = code, Data = rows.Length }));
        }

        #region 命令
        /// <summary>9: [first][count] and the trades asked for (body: [start, -1 for the last][count]), newest first.</summary>
        void TradeDetail(List<Tick> ticks, byte[] body, MemoryStream ms)
        {
            Write(ms, Range(ticks, body, ms).Reverse().Select(t => new TradeDetailItem { TradeTime = t.Time, TradePrice = t.Price, TradeQty = t.Volume, TradeType = t.Buy ? 1 : -1 }));
        }

        /// <summary>21006: as 9, with the open-interest change and the trade type.</summary>
        void TradeDetailGZQH(List<Tick> ticks, byte[] body, MemoryStream ms)
        {
            Write(ms, Range(ticks, body, ms).Reverse().Select(t => new TradeDetailItem_GZQH { TradeTime = t.Time, TradePrice = t.Price, TradeQty = t.Volume, NewQty = t.NewQty, TradeType = t.TradeType }));
        }

        /// <summary>16 and 90016: [first][count] and the prices asked for, the last traded last.</summary>
        void PriceDetail(List<Tick> ticks, byte[] body, MemoryStream ms)
        {
            Write(ms, Range(Prices(ticks), body, ms));
        }

        /// <summary>20007: [count:uint32], every price, then the TradeSummary of the day.</summary>
        void PriceDetailGZQH(List<Tick> ticks, MemoryStream ms)
        {
            List<PriceDetailItem> prices = Prices(ticks);
            ms.Write(BitConverter.GetBytes((uint)prices.Count), 0, 4);
            Write(ms, prices.Select(p => new PriceDetailItem_GZQH { Price = p.Price, Volumn = p.Volumn, InnerVolume = p.InnerVolume, OuterVolume = p.OuterVolume }));
            TradeSummary s = new TradeSummary();
            foreach (Tick t in ticks)
            {
                s.Volume += t.Volume;
                if (t.Buy) s.OuterVolume += t.Volume; else s.InnerVolume += t.Volume;
                s.NewQty += t.NewQty;
                switch (t.TradeType)
                {
                    case 1: s.DoubleOpen += t.Volume; break;
                    case 2: s.DoubleClose += t.Volume; break;
                    case 3: s.BullOpen += t.Volume; break;
                    case 4: s.BearOpen += t.Volume; break;
                    case 5: s.BullClose += t.Volume; break;
                    case 6: s.BearClose += t.Volume; break;
                    case 7: s.BullChange += t.Volume; break;
                    default: s.BearChange += t.Volume; break;
                }
            }
            Write(ms, new[] { s });
        }
        #endregion

        #region 数据
        /// <summary>The rows that the body's [start][count] picks (start -1: the last count), after writing [first][count].</summary>
        static IEnumerable<T> Range<T>(List<T> rows, byte[] body, MemoryStream ms)
        {
            int start = BitConverter.ToInt32(body, 13), count = Math.Max(0, Math.Min(BitConverter.ToInt32(body, 17), rows.Count));
            int first = start < 0 ? rows.Count - count : Math.Min(start, rows.Count);
            count = Math.Min(count, rows.Count - first);
            ms.Write(BitConverter.GetBytes(first), 0, 4);
            ms.Write(BitConverter.GetBytes(count), 0, 4);
            return rows.GetRange(first, count);
        }

        /// <summary>Volume per price, inner volume sold and outer volume bought; ordered by the last trade at each price.</summary>
        static List<PriceDetailItem> Prices(List<Tick> ticks)
        {
            Dictionary<float, PriceDetailItem> prices = new Dictionary<float, PriceDetailItem>();
            Dictionary<float, int> last = new Dictionary<float, int>();
            for (int i = 0; i < ticks.Count; i++)
            {
                Tick t = ticks[i];
                PriceDetailItem p;
                prices.TryGetValue(t.Price, out p);
                p.Price = t.Price;
                p.Volumn += t.Volume;
                if (t.Buy) p.OuterVolume += t.Volume; else p.InnerVolume += t.Volume;
                prices[t.Price] = p;
                last[t.Price] = i;
            }
            return prices.Values.OrderBy(p => last[p.Price]).ToList();
        }

        /// <summary>Records as their struct is marshalled.</summary>
        static void Write<T>(MemoryStream ms, IEnumerable<T> items)
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] buffer = new byte[size];
            IntPtr p = Marshal.AllocHGlobal(size);
            try
            {
                foreach (T item in items)
                {
                    Marshal.StructureToPtr(item, p, false);
                    Marshal.Copy(p, buffer, 0, size);
                    ms.Write(buffer, 0, size);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }
        }

        /// <summary>One trade of stubs/data/ticks/&lt;EX&gt;&lt;code&gt;.txt: time HHmmss, price, volume, B or S, open-interest change.</summary>
        internal class Tick
        {
            public int Time;
            public float Price, Volume, NewQty;
            public bool Buy;

            /// <summary>1..8 双开 双平 多开 空开 多平 空平 多换 空换, from the open-interest change and the side that traded.</summary>
            public int TradeType
            {
                get
                {
                    if (NewQty == Volume) return 1;
                    if (NewQty == -Volume) return 2;
                    if (NewQty > 0) return Buy ? 3 : 4;
                    if (NewQty < 0) return Buy ? 6 : 5;
                    return Buy ? 7 : 8;
                }
            }

            /// <summary>The day's ticks of a security of stubs/data/stocks.txt; none for another code.</summary>
            public static List<Tick> Read(StockCode code)
            {
                string[] stock = StubData.Rows("stocks.txt").FirstOrDefault(r => StockCode.Parse(r[0] + ":" + r[1]).Equals(code));
                if (stock == null)
                    return new List<Tick>();
                return StubData.Rows("ticks/" + stock[0] + stock[1] + ".txt").Select(r => new Tick
                {
                    Time = int.Parse(r[0]), Price = StockDA.Float(r[1]), Volume = StockDA.Float(r[2]), Buy = r[3] == "B", NewQty = StockDA.Float(r[4]),
                }).ToList();
            }
        }
        #endregion
    }
}
