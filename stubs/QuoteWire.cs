// Stand-in for the quote service's wire records, answers and topics, and the client's readers of them (BinaryUtility, UnicodeUtility).
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BRITEZA.RENRILIN.Entity
{
    /// <summary>An answer of the quote service: the command asked, whether it holds data, and the bytes.</summary>
    public class ResponseData
    {
        public int Command;
        public bool Usable;
        public byte[] Body;
    }

    public class ResponseEventArgs<T> : EventArgs
    {
        public ResponseEventArgs(T data) { Data = data; }
        public T Data { get; private set; }
    }

    /// <summary>Data of one security.</summary>
    public class StockItem<T>
    {
        public StockCode StockCode;
        public T Data;
    }

    /// <summary>One price of the day's price detail (commands 16 and 90016): volume, inner (sell) and outer (buy) volume.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PriceDetailItem
    {
        public float Price;
        public float Volumn;
        public float InnerVolume;
        public float OuterVolume;
    }

    /// <summary>One price of a futures or precious-metal price detail (command 20007).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PriceDetailItem_GZQH
    {
        public float Price;
        public float Volumn;
        public float InnerVolume;
        public float OuterVolume;
    }

    /// <summary>One trade (command 9): time HHmmss, price, quantity, 1 bought / -1 sold / 0.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TradeDetailItem
    {
        public int TradeTime;
        public float TradePrice;
        public float TradeQty;
        public int TradeType;
    }

    /// <summary>One futures trade (command 21006): NewQty is the open-interest change, TradeType 1..8 双开 双平 多开 空开 多平 空平 多换 空换.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TradeDetailItem_GZQH
    {
        public int TradeTime;
        public float TradePrice;
        public float TradeQty;
        public float NewQty;
        public int TradeType;
    }

    /// <summary>The day's trades summed (after the items of command 20007): volume, inner/outer volume, open-interest change, and the volume of each trade type.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TradeSummary
    {
        public float Volume;
        public float InnerVolume;
        public float OuterVolume;
        public float NewQty;
        public float DoubleOpen;
        public float DoubleClose;
        public float BullOpen;
        public float BearOpen;
        public float BullClose;
        public float BearClose;
        public float BullChange;
        public float BearChange;
    }

    /// <summary>One minute of a security's day: time HHmm, last price, volume.</summary>
    public struct MinuteDataItem
    {
        public int TimeStamp;
        public float LastPx;
        public float Volume;
    }
}

namespace BRITEZA.RENRILIN.Entity.Interface
{
    public static class StockQuoteTopicNames
    {
        public const string Responsed = "topic://BRITEZA.RENRILIN.Interface/StockQuote/Responsed";
        public const string MinuteDataResponsed = "topic://BRITEZA.RENRILIN.Interface/StockQuote/MinuteDataResponsed";
        public const string QuoteDataUpdate = "topic://BRITEZA.RENRILIN.Interface/StockQuote/QuoteDataUpdate";
    }
}

namespace BRITEZA.RENRILIN.Client.Common
{
    public static class UnicodeUtility
    {
        /// <summary>The text in UTF-16, cut or padded with zeros to length bytes.</summary>
        public static byte[] GetBytes(string text, int length)
        {
            byte[] bytes = new byte[length];
            byte[] b = Encoding.Unicode.GetBytes(text ?? "");
            Array.Copy(b, bytes, Math.Min(b.Length, length));
            return bytes;
        }
    }

    /// <summary>Reads records laid out as their struct is marshalled.</summary>
    public static class BinaryUtility
    {
        public static T GetObject<T>(byte[] data, int offset)
        {
            if (offset < 0 || offset + Marshal.SizeOf(typeof(T)) > data.Length)
                throw new ArgumentOutOfRangeException("offset");
            GCHandle h = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(new IntPtr(h.AddrOfPinnedObject().ToInt64() + offset), typeof(T));
            }
            finally
            {
                h.Free();
            }
        }

        public static T[] GetObjects<T>(byte[] data, int offset, int count)
        {
            int size = Marshal.SizeOf(typeof(T));
            T[] items = new T[count];
            for (int i = 0; i < count; i++)
                items[i] = GetObject<T>(data, offset + i * size);
            return items;
        }
    }
}
