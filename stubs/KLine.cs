// Stand-in for the client's chart entities (KLineData, XYStatus, PortionInfo, StockBonus, KLineEntity), StockDA.Load, DataConfig and Utilities.ExecuteAsync.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.Entity
{
    /// <summary>One bar: TradeDate yyyyMMdd, TradeTime HHmm (0 for a day bar).</summary>
    public struct KLineData
    {
        public int TradeDate;
        public int TradeTime;
        public float OpenPx, HighPx, LowPx, LastPx, FinalPx, TradeQty, TradeValue, HoldQty;

        /// <summary>A bar without prices.</summary>
        public bool IsEmpty { get { return OpenPx == 0 && HighPx == 0 && LowPx == 0 && LastPx == 0; } }

        public DateTime GetDate()
        {
            return new DateTime(TradeDate / 10000, TradeDate / 100 % 100, TradeDate % 100, TradeTime / 100, TradeTime % 100, 0);
        }

        /// <summary>yyyyMMddHHmm.</summary>
        public long GetLongDateTime()
        {
            return TradeDate * 10000L + TradeTime;
        }
    }

    /// <summary>
    /// The chart's view of a series of Count bars: N bars are shown from Offset on (End is the last shown),
    /// Current is the bar under the cursor, X and Y the cursor's point.
    /// </summary>
    public class XYStatus
    {
        int offset, current, count;

        public XYStatus(int n, int count, int offset)
        {
            N = n;
            Count = count;
            Offset = offset;
        }

        public event EventHandler CurrentIndexChanged;

        public int X { get; set; }
        public int Y { get; set; }
        public int N { get; set; }
        public int Count
        {
            get { return count; }
            set { count = value; Offset = offset; }
        }

        /// <summary>The first bar shown, kept within the bars.</summary>
        public int Offset
        {
            get { return offset; }
            set { offset = Math.Max(0, Math.Min(value, Count - 1)); }
        }

        /// <summary>The last bar shown.</summary>
        public int End
        {
            get { return Math.Min(offset + N, Count) - 1; }
        }

        /// <summary>The cursor's bar, kept within the bars; the view scrolls to keep it shown.</summary>
        public int Current
        {
            get { return current; }
            set
            {
                value = Math.Max(0, Math.Min(value, Count - 1));
                if (value < offset)
                    Offset = value;
                else if (value > End)
                    Offset = value - N + 1;
                if (current != value)
                {
                    current = value;
                    if (CurrentIndexChanged != null)
                        CurrentIndexChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>Shows fewer bars (true, down to 10) or more (false, while not all are shown), keeping the last bar shown in place.</summary>
        public bool Zoom(bool zoomIn)
        {
            int n = zoomIn ? Math.Max(10, N * 2 / 3) : N * 3 / 2;
            if (n == N || (!zoomIn && N >= Count))
                return false;
            int end = End;
            N = n;
            Offset = end - n + 1;
            if (current < offset || current > End)
                Current = current;
            return true;
        }
    }

    /// <summary>A pane of the chart: its bounds and its value scale (Range values over the height, Offset added to each).</summary>
    public class PortionInfo
    {
        public RectangleF Bounds { get; set; }
        public float Range { get; set; }
        public float Offset { get; set; }
    }

    public class StockBonusItem
    {
        public int ExDate;
        /// <summary>Cash per share; shares given and converted, and shares offered at MixPrice, per 10 shares.</summary>
        public float Bonus, HandselRatio, ConvertRatio, MixPrice, MixRatio;
    }

    /// <summary>A security's ex-rights items, by ex-date.</summary>
    public class StockBonus
    {
        public List<StockBonusItem> Items = new List<StockBonusItem>();

        /// <summary>The first item on or after date; -1 when none.</summary>
        public int FindIndex(int date)
        {
            return Items.FindIndex(i => i.ExDate >= date);
        }
    }

    /// <summary>The bars a chart shows and its cursor status.</summary>
    public class KLineEntity
    {
        public KLineEntity(StockItem<KLineData[]> data, XYStatus xyStatus) { Data = data; XYStatus = xyStatus; }
        public StockItem<KLineData[]> Data { get; set; }
        public XYStatus XYStatus { get; set; }
    }
}

namespace BRITEZA.RENRILIN.Client.Common
{
    public static partial class StockDA
    {
        static readonly Dictionary<string, KLineData[]> bars = new Dictionary<string, KLineData[]>();

        /// <summary>A security's bars: day bars (stubs/data/day), or with minutes 5 the 5-minute bars (stubs/data/min5); null when there are none.</summary>
        public static T[] Load<T>(StockCode code, int minutes = 0)
        {
            // The files are named by the exchange as stocks.txt writes it.
            string[] row = StubData.Rows("stocks.txt").FirstOrDefault(r => StockCode.Parse(r[0] + ":" + r[1]).Equals(code));
            if (row == null)
                return null;
            string file = (minutes == 5 ? "min5/" : "day/") + row[0] + row[1] + ".txt";
            KLineData[] kd;
            lock (bars)
            {
                if (!bars.TryGetValue(file, out kd))
                {
                    kd = StubData.Rows(file).Select(r => minutes == 5
                        ? new KLineData { TradeDate = int.Parse(r[0]), TradeTime = int.Parse(r[1]), OpenPx = Float(r[2]), HighPx = Float(r[3]), LowPx = Float(r[4]), LastPx = Float(r[5]), TradeQty = Float(r[6]), TradeValue = Float(r[7]) }
                        : new KLineData { TradeDate = int.Parse(r[0]), OpenPx = Float(r[1]), HighPx = Float(r[2]), LowPx = Float(r[3]), LastPx = Float(r[4]), TradeQty = Float(r[5]), TradeValue = Float(r[6]) }).ToArray();
                    bars[file] = kd = kd.Length == 0 ? null : kd;
                }
            }
            return kd == null ? null : (T[])(object)kd.Clone();
        }
    }

    /// <summary>The client's settings store; starts from stubs/data/settings.txt and keeps what is set while the program runs.</summary>
    public static class DataConfig
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>(VersionUtility.Settings);

        public static string GetValue(string key)
        {
            string v;
            return values.TryGetValue(key, out v) ? v : null;
        }

        public static void SetValue(string key, string value)
        {
            values[key] = value;
        }
    }
}

namespace BRITEZA.RENRILIN.AddIn
{
    public static class Utilities
    {
        /// <summary>Runs work on a pool thread, then completed (or onError with what work threw) on sync's thread once it has a window.</summary>
        public static void ExecuteAsync(System.Action work, System.Action completed, Action<Exception> onError, Control sync)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                Exception error = null;
                try { work(); }
                catch (Exception e) { error = e; }
                System.Action done = () =>
                {
                    if (error == null) completed();
                    else if (onError != null) onError(error);
                };
                if (sync == null)
                {
                    done();
                    return;
                }
                // A control closed meanwhile takes no answer.
                if (sync.IsDisposed)
                    return;
                if (sync.IsHandleCreated)
                {
                    try { sync.BeginInvoke(done); }
                    catch (InvalidOperationException) { }
                    return;
                }
                EventHandler created = null;
                created = (s, e) => { sync.HandleCreated -= created; sync.BeginInvoke(done); };
                sync.HandleCreated += created;
            });
        }
    }
}
