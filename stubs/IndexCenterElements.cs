// Stand-in for the formula engine's result types (BRITEZA.IndexCenterCore, .Common, BRITEZA.CoreManagement, BRITEZA.IRealTimeDataMgr, ToolCenter.Common).
using System;
using System.Collections.Generic;
using System.Drawing;
using BRITEZA.IndexCenterCore.Common;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.IndexCenterCore
{
    /// <summary>What the chart shows now, for formulas that read it.</summary>
    public static class Signal
    {
        public static float CurrentVisionHigh;
        public static float CurrentVisionLow;
        public static int CurrentCursorPosX;
    }
}

namespace BRITEZA.IndexCenterCore.Common
{
    public enum PaintingElementType { ET_OutputLine, ET_KLine, ET_StickLine, ET_Line, ET_SL, ET_PolyLine, ET_PartLine, ET_FillRgn, ET_Icon, ET_Text, ET_Bmp, ET_GBK, ET_VertLine }

    /// <summary>A series (TimeSeries) or one value (Time); each meaning has two spellings.</summary>
    public enum Value_Type { VT_TimeValue = 0, STABLE_VALUE = 0, VT_TimeSeriesValue = 1, CONTINUE_VALUE = 1 }

    /// <summary>How a line is drawn. The pen styles of the elements: solid 0, dash 1, dash-dot 2, dot 3, second dot 4.</summary>
    public enum LineStyle
    {
        LINE = 0,
        Dash = 1, Dashed = 1, LineDashed = 1, 重划线 = 1, MA = 1, LS_DASH = 1,
        DashDot = 2, LineChainDot = 2, 点划线 = 2, APOLINE = 2, LS_DASHDOT = 2,
        Dot = 3, Dotted = 3, LineDotted = 3, 点线 = 3, CIRCLEDOT = 3, LS_DOT = 3,
        Dots = 4, SDotted = 4, LineCricle = 4, 折线 = 4, WIRECROSS = 4, LS_POINT = 4,
        POINT = 10, CROSSDOT, DOTLINE, DASHLINE, DOTDASHLINE, COLORSTICK, STICK, VOL, VOLSTICK, CROSSSTICK,
    }

    /// <summary>How X_Pos/Y_Pos are read: pixels from the pane's corner, bar index and value, or percent of the pane.</summary>
    public enum PositionType
    {
        AbsoluteXY = 0, Absolute = 0, StockPrice = 0, Fixed = 0, PT_VALUE = 0,
        AbsoluteY = 1, Index = 1, Standard = 1, PT_INDEX = 1,
        RelativelyXY = 2, Relative = 2, Vision = 2, Rate = 2, PT_PERCENT = 2,
        Fill = 3,
    }

    public interface IPaintingElement
    {
        PaintingElementType ElementType { get; }
        /// <summary>Widens min and max by the values of bars offset..end.</summary>
        void GetRange(ref float min, ref float max, int offset, int end);
    }

    public class PositionElement
    {
        public PositionElement(float x, float y) { X_Pos = x; Y_Pos = y; }
        public float X_Pos;
        public float Y_Pos;
    }

    /// <summary>An element placed by positions; with PT_INDEX positions its Y values widen the range.</summary>
    public abstract class PositionedElement : IPaintingElement
    {
        public PositionType PositionType = PositionType.Index;
        public List<PositionElement> PositionList = new List<PositionElement>();
        public abstract PaintingElementType ElementType { get; }

        public virtual void GetRange(ref float min, ref float max, int offset, int end)
        {
            if (PositionType != PositionType.Index)
                return;
            foreach (PositionElement p in PositionList)
                if (p.X_Pos >= offset && p.X_Pos <= end)
                    Widen(p.Y_Pos, ref min, ref max);
        }

        internal static void Widen(float v, ref float min, ref float max)
        {
            if (float.IsNaN(v) || float.IsInfinity(v))
                return;
            if (v > max) max = v;
            if (v < min) min = v;
        }
    }

    public class OutputLines : IPaintingElement
    {
        public string Name;
        public Value_Type ValueType = Value_Type.VT_TimeSeriesValue;
        public float CurrentValue;
        public float[] CurrentValues;
        public int Offset;
        public int Precision = 2;
        public Color LineColor = Color.White;
        public LineStyle LineStyle = LineStyle.LINE;
        public float Width = 1;
        public PaintingElementType ElementType { get { return PaintingElementType.ET_OutputLine; } }
        /// <summary>Lines widen the range through IndexResultSet.Lines.</summary>
        public void GetRange(ref float min, ref float max, int offset, int end) { }
    }

    public class KLINEElement : IPaintingElement
    {
        public Color KLineColor = Color.Empty;
        public List<float> Opens = new List<float>(), Closes = new List<float>(), Lows = new List<float>(), Highs = new List<float>();
        public PaintingElementType ElementType { get { return PaintingElementType.ET_KLine; } }
        public void GetRange(ref float min, ref float max, int offset, int end)
        {
            for (int i = Math.Max(offset, 0); i <= end && i < Highs.Count; i++)
            {
                PositionedElement.Widen(Highs[i], ref min, ref max);
                PositionedElement.Widen(Lows[i], ref min, ref max);
            }
        }
    }

    public class STICKLINEElement : PositionedElement
    {
        public Color StickLineColor = Color.White;
        public float LineWidth = 1, StickWidth = 8;
        public LineStyle Style;
        public List<float> Price2 = new List<float>();
        public int Type;
        public override PaintingElementType ElementType { get { return PaintingElementType.ET_StickLine; } }
        public override void GetRange(ref float min, ref float max, int offset, int end)
        {
            base.GetRange(ref min, ref max, offset, end);
            for (int i = 0; i < PositionList.Count && i < Price2.Count; i++)
                if (PositionList[i].X_Pos >= offset && PositionList[i].X_Pos <= end)
                    Widen(Price2[i], ref min, ref max);
        }
    }

    public class LineElement : PositionedElement
    {
        public Color LineColor = Color.White;
        public float LineWidth = 1;
        public LineStyle Style;
        public int ExtendTag;
        public override PaintingElementType ElementType { get { return PaintingElementType.ET_Line; } }
    }

    public class SLElement : PositionedElement
    {
        public Color LineColor = Color.White;
        public float LineWidth = 1;
        public LineStyle Style;
        public List<float> Lengths = new List<float>(), Slopes = new List<float>();
        public int ExtendTag;
        public override PaintingElementType ElementType { get { return PaintingElementType.ET_SL; } }
    }

    public class POLYLINEElement : PositionedElement
    {
        public Color PolyLineColor = Color.White;
        public float LineWidth = 1;
        public LineStyle Style;
        public override PaintingElementType ElementType { get { return PaintingElementType.ET_PolyLine; } }
    }

    public class PARTLINEElement : PositionedElement
    {
        public Color PartLineColor = Color.White;
        public float LineWidth = 1;
        public LineStyle Style;
        public override PaintingElementType ElementType { get { return PaintingElementType.ET_PartLine; } }
    }

    public class FILLRGNElement : PositionedElement
    {
        public Color RGNColor = Color.White;
        public List<float> Line1 = new List<float>(), Line2 = new List<float>();
        public override PaintingElementType ElementType { get { return PaintingElementType.ET_FillRgn; } }
    }

    public class IconElement : PositionedElement
    {
        public int IconTag, Align, Offset;
        public string CustomIconName;
        public override PaintingElementType ElementType { get { return PaintingElementType.ET_Icon; } }
    }

    public class TEXTElement : PositionedElement
    {
        public Color TextColor = Color.White;
        public string Text;
        public int Align, Offset;
        public override PaintingElementType ElementType { get { return PaintingElementType.ET_Text; } }
    }

    public class BMPElement : IPaintingElement
    {
        public string BmpName;
        public PaintingElementType ElementType { get { return PaintingElementType.ET_Bmp; } }
        public void GetRange(ref float min, ref float max, int offset, int end) { }
    }

    public class GBKElement : IPaintingElement
    {
        public int Tag;
        public Color FromColor, ToColor;
        public PositionType PositionType = PositionType.Fill;
        public PaintingElementType ElementType { get { return PaintingElementType.ET_GBK; } }
        public void GetRange(ref float min, ref float max, int offset, int end) { }
    }

    public class VERTLINEElement : PositionedElement
    {
        public Color VertLineColor = Color.White;
        public float LineWidth = 1;
        public LineStyle Style;
        public override PaintingElementType ElementType { get { return PaintingElementType.ET_VertLine; } }
        public override void GetRange(ref float min, ref float max, int offset, int end) { }
    }

    /// <summary>An indicator's result: what to paint, the output lines and the fixed axis values.</summary>
    public class IndexResultSet
    {
        public List<float> Axises = new List<float>();
        public List<IPaintingElement> PaintingElements = new List<IPaintingElement>();
        public List<OutputLines> Lines = new List<OutputLines>();
        /// <summary>The bottom of the scale when set (NaN: from the values).</summary>
        public float MinValue = float.NaN;
    }
}

namespace BRITEZA.CoreManagement
{
    public class Paras_Def
    {
        public string ParasName;
        public float MinValue, MaxValue, DefaultValue;
    }

    public class IndexInfo
    {
        public string Name;
        public List<Paras_Def> ParasList = new List<Paras_Def>();
        public string ParasDescription;
        public string Comment;
        /// <summary>MainImage: the indicator is a main chart itself; MainImageAddIn: it is drawn with the candles.</summary>
        public bool MainImage, MainImageAddIn, NoCoordinateLine;
    }

    public enum StrategyShow { Established = 0, SS_FLAG = 0, Failed = 1, SS_CHANGE_INTERVAL = 1, BuyOrSell, StrategyProcess }
    public enum StrategyShowPos { HighPrice, LowPrice, AreaTop, AreaBottom }

    public class SellerResult
    {
        public long date;
    }

    public class BuyerResult
    {
        public long BuyerDate;
        public List<SellerResult> DependentSellerDates = new List<SellerResult>();
    }

    public class SelectedDates
    {
        public List<BuyerResult> BuyerDates = new List<BuyerResult>();
        public List<long> IndependentSellerDates = new List<long>();
    }

    /// <summary>A strategy's signals (dates as yyyyMMddHHmm) and how to show them.</summary>
    public class StrategyResult
    {
        public StrategyShow ShowStyle;
        public string Comment;
        public Color CommentColor = Color.Silver;
        public SelectedDates SelectedDates = new SelectedDates();
        public int IconId;
        public Color IconColor = Color.Red;
        public StrategyShowPos Type;
    }
}

namespace BRITEZA.IRealTimeDataMgr
{
    /// <summary>The bars a formula is computed on.</summary>
    public class HistoryKData
    {
        public StockCode StockCode;
        public KLineData[] Data;
        /// <summary>The period code: 4-8 the minute periods (5 to 60), 9-12 day, week, month, year.</summary>
        public int Periods;
    }

    public class RealTimeData
    {
    }

    /// <summary>What the engine asks the chart for.</summary>
    public interface IRealTimeDataMgr
    {
        HistoryKData CurrentBaseQuoteData { get; }
        HistoryKData GetCurrentQuoteData();
        RealTimeData GetCurrentQuoteLatestData();
        HistoryKData GetSpecifiedQuoteData(BRITEZA.IndexCenterCore.Common.StockInfo info);
    }
}

namespace ToolCenter.Common
{
    public enum GroupType { KLine, Strategy }

    public class IndexUpdateEventArgs : EventArgs
    {
        public GroupType UpdateType;
        public string IndexOldName, IndexNewName;
    }

    /// <summary>The formula tools tell the charts here that an indicator or strategy was edited.</summary>
    public static class IndexUpdateUtility
    {
        public static event EventHandler<IndexUpdateEventArgs> IndexUpdate;

        /// <summary>Raises IndexUpdate: the tool that edited a formula calls it.</summary>
        public static void Update(IndexUpdateEventArgs e)
        {
            if (IndexUpdate != null)
                IndexUpdate(null, e);
        }
    }
}
