/*
 * Keeps the state behind a candlestick chart for one stock and paints it: raw day and minute bar
 * arrays, the bar array for the selected period, the visible window and cursor held in XYStatus, a
 * stack of indicator panes, and three lists of attached diagrams. Bars arrive through the Data and
 * Periods setters, and both route through InitData. InitData derives the period array, reconciles
 * the window, rebuilds the HistoryKData served through IRealTimeDataMgr, and recalculates every
 * pane with this object as its data source. Init(bounds, style) must run before any painting,
 * because it stores the Style and lays out the rectangles and ranges that Draw, DrawCoordinate and
 * DrawActiveObjects read. Draw paints the static layer, while DrawActiveObjects paints the
 * cursor-dependent layer in a separate pass.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Client.Common;
using System.Drawing.Drawing2D;
using BRITEZA.IRealTimeDataMgr;
using BRITEZA.RENRILIN.AddIn;
using ToolCenter;
using ToolCenter.Common;
using System.Windows.Forms;
using BRITEZA.IndexCenterCore.Common;
using StockInfo = BRITEZA.RENRILIN.Entity.StockInfo;

using BRITEZA.CoreManagement;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// Implements IRealTimeDataMgr so that panes and index calculations, which receive this object
    /// in Calculate, can pull the quote data built in InitData.
    /// </summary>
    internal class KLineDiagram : BRITEZA.IRealTimeDataMgr.IRealTimeDataMgr
    {
        /// <summary>
        /// Minimum pixel gap between horizontal grid lines; grid builders divide the pane height by
        /// it and truncate, so a 200-pixel pane gets 5 intervals and a 90-pixel pane gets 2.
        /// </summary>
        private const int RowSpace = 40;

        KLineView chart;
        /// <summary>
        /// Shared window and cursor state; Current, Offset, End, N, Count, X and Y are read and
        /// written throughout, and diagrams receive this same instance in Init.
        /// </summary>
        XYStatus xyStatus = new XYStatus(120, 120, 0);
        /// <summary>
        /// Stock shown until the StockCode setter replaces it; every painting method looks its
        /// StockData up by this code.
        /// </summary>
        StockCode stockCode = new StockCode(ExchangeType.ShangHai, "600000");
        /// <summary>
        /// Bars for the selected period, rebuilt in InitData from dayK or minK; every index held in
        /// xyStatus refers to positions in this array.
        /// </summary>
        KLineData[] kd = null;
        Style style = null;
        RectangleF bounds = RectangleF.Empty;
        /// <summary>
        /// Stacked indicator panes; portions[0] is the price pane that carries OnlyKLine,
        /// strategies, the price tags and the add-on overlays.
        /// </summary>
        KLinePortionCollection portions;
        /// <summary>
        /// Diagrams reset with fresh StockData when the stock changes, initialised in Init and
        /// drawn once per visible bar in Draw.
        /// </summary>
        List<IDiagram> diagramList = new List<IDiagram>();
        /// <summary>
        /// Cursor-driven tools that are reset without data on stock change, add context-menu items
        /// and draw only in DrawActiveObjects.
        /// </summary>
        public List<IActiveDiagram> activeDiagramList = new List<IActiveDiagram>();
        /// <summary>
        /// Diagrams that can transform the day bars in InitData, draw a tip in the header, draw per
        /// bar and add context-menu items.
        /// </summary>
        private List<ISpecialDiagram> specialDiagramList = new List<ISpecialDiagram>();
        /// <summary>
        /// Overlay stocks; when any are present, Init switches the axis to Percent and the header
        /// lists their names.
        /// </summary>
        KLineAddons addons = new KLineAddons();
        OXDiagram ox = null;
        KLineIndexLabel kLineIndexLable = null;
        public PriceDifferenceDiagram priceDiffernceDiagram;

        /// <summary>
        /// Callback that writes one axis label for the value data at pixel row y; each coordinate
        /// mode supplies its own formatting.
        /// </summary>
        private delegate void DrawTag(float data, float y);

        /// <summary>
        /// Builds the attached diagrams, then wires three subscriptions: two relay internal events
        /// with this as sender, and one recomputes panes when an index or strategy definition
        /// changes.
        /// </summary>
        public KLineDiagram(KLineView chart)
        {
            this.chart = chart;
            portions = new KLinePortionCollection(chart);
            PortionsUtility.Load(portions);
            diagramList.Add(new NewsMineDiagram(chart, this));
           
            priceDiffernceDiagram = new PriceDifferenceDiagram(chart, this,style);
            diagramList.Add(priceDiffernceDiagram);
            ox = new OXDiagram(chart, this);
            kLineIndexLable = new KLineIndexLabel(chart, this);
            diagramList.Add(ox);
            activeDiagramList.Add(new ZoneZoomDiagram(chart, this));
            activeDiagramList.Add(new Split(chart, this));
            activeDiagramList.Add(new ZoneStatDiagram(chart, this));
            // The bonus diagram receives InitData as a callback, so it can force the period bars
            // and every pane to be recomputed.
            specialDiagramList.Add(new StockBonusDiagram(chart,InitData));
            // Relays cursor moves from XYStatus as XYStatusChanged, with this as the sender.
            xyStatus.CurrentIndexChanged += (sender, e) => 
            {
                if (XYStatusChanged != null)
                {
                    XYStatusChanged(this, new DataEventArgs<XYStatus>(xyStatus));
                }
            };
            // Relays pane layout changes from the collection as PortionBoundsChanged, with this as
            // the sender.
            portions.BoundsChanged += (sender, e) =>
            {
                if (PortionBoundsChanged != null)
                {
                    PortionBoundsChanged(this, EventArgs.Empty);
                }
            };
            IndexUpdateUtility.IndexUpdate += (sender, e) =>
            {
                // Only KLine and Strategy updates are handled; every other update type is ignored.
                switch (e.UpdateType)
                {
                    case GroupType.KLine:
                        // Every pane that currently shows the renamed index is retargeted, so one
                        // index shown in several panes is updated in all of them.
                        List<KLinePortion> pps = portions.FindAll(p => p.IdxName == e.IndexOldName);
                        if (pps != null)
                        {                      
                            foreach (var pp in pps)
                            {
                                BRITEZA.CoreManagement.IndexInfo indexInfo = Logic.SimpleIndexManager.GetIndexInfo(e.IndexNewName);
                                // The price pane may only host a main-image index; if the new
                                // definition is neither a main image nor a main-image add-in, that
                                // pane falls back to "MA", while other panes take the new name.
                                if (pp.Equals(portions[0])
                                    && !indexInfo.MainImage && !indexInfo.MainImageAddIn) {
                                    pp.IdxName = "MA";
                                }
                                else
                                {
                                    pp.IdxName = e.IndexNewName;
                                }
                                // Index info is reloaded for the new name before Calculate, so the
                                // computation uses the updated definition.
                                pp.InitIdxInfo();
                                pp.Calculate(this);
                            }
                            // Redraws the static layer, the cursor overlay and the tier, in that
                            // order.
                            chart.Draw();
                            chart.DrawActiveObjects();
                            chart.DrawTier();
                        }
                        break;
                    case GroupType.Strategy:
                        // Strategies live only on the price pane; nothing happens unless that pane
                        // already holds the old strategy name.
                        if (portions[0].ContainStrategy(e.IndexOldName))
                        {
                            // A renamed strategy drops its old entry first; when the name is
                            // unchanged, the strategy is just recalculated in place.
                            if (e.IndexOldName != e.IndexNewName)
                            {
                                portions[0].RemoveStrategy(e.IndexOldName);
                            }
                            portions[0].CalculateStrategy(e.IndexNewName, this);
                            chart.Draw();
                            chart.DrawActiveObjects();
                            chart.DrawTier();
                        }
                        break;
                    default:
                        break;
                }
            };
        }
        /// <summary>
        /// 是否只显示单K线图
        /// </summary>
        public bool OnlyKLine {
            // Delegates to the price pane, so it requires the collection to contain at least one
            // pane.
            get {
                return portions[0].OnlyKLine;
            }
            set {
                portions[0].OnlyKLine = value;
            }
        }

        /// <summary>
        /// Cursor-line mode is stored on the OX diagram and is passed to every pane in Draw and
        /// DrawActiveObjects.
        /// </summary>
        public bool Vernier
        {
            get
            {
                return ox.Vernier;
            }
            set
            {
                ox.Vernier = value;
            }
        }

        public event EventHandler PortionBoundsChanged;

        public event EventHandler PeriodsChanged;
        public event EventHandler<DataEventArgs<XYStatus>> XYStatusChanged;
        public KLinePortionCollection Portions
        {
            get
            {
                return portions;
            }
        }

        public RectangleF Bounds
        {
            get 
            {
                return bounds;
            }
        }

        public XYStatus XYStatus
        {
            get
            {
                return xyStatus;
            }
        }

        public KLineAddons Addons
        {
            get
            {
                return addons;
            }
        }

        /// <summary>
        /// Switching stock does not recompute kd or the panes; new bars must still come through
        /// Data.
        /// </summary>
        public StockCode StockCode
        {
            get 
            {
                return stockCode;
            }
            set 
            {
                stockCode = value;
                // Refreshes the main-index overlay for the new stock only when that overlay is
                // switched on.
                if (addons.MainIndex)
                {
                    addons.SetMainIndex(stockCode, true);
                }
                //只恢复股票映象
                foreach (var diagram in activeDiagramList)
                {
                    // Active tools are reset first so that none of them keeps a selection that
                    // belongs to the previous stock.
                    diagram.Reset();
                }
                if (priceDiffernceDiagram != null)
                {
                    priceDiffernceDiagram.StockCode = value;
                }
                // Runs last, so data-bound diagrams reload for the code already stored above.
                InitDiagramList();
            }
        }

        /// <summary>
        /// Public entry that lets the owner reload the data-bound diagrams for the current stock
        /// without changing it.
        /// </summary>
        public void Init()
        {
            InitDiagramList();
        }

        private void InitDiagramList()
        {
            // When no StockData exists for the code, the diagrams are left as they were.
            StockData sd = StockDA.Get(stockCode);
            if (sd != null)
            {
                foreach (var diagram in diagramList)
                {
                    diagram.Reset(sd);
                }
            }
        }

        /// <summary>
        /// A 25 by 20 box at the top-right of the outer bounds, set in Init and painted by
        /// DrawHideTag.
        /// </summary>
        private RectangleF hideBounds = RectangleF.Empty;
        /// <summary>
        /// 隐藏流通区域的绘制边界
        /// </summary>
        public RectangleF HideBound {
            get {
                return hideBounds;
            }
        }

        bool isHideFlow = false;
        /// <summary>
        /// 是否隐藏流通区域
        /// </summary>
        public bool IsHideFlow {
            get {
                return isHideFlow;
            }
            set {
                isHideFlow = value;
            }
        }

        bool isShowHideFlowTag = true;
        /// <summary>
        /// 是否显示折叠标志
        /// </summary>
        public bool IsShowHideFlowTag {
            get
            {
                return isShowHideFlowTag;
            }
            set
            {
                isShowHideFlowTag = value;
            }
        }

        /// <summary>
        /// 获取当前日期K线数据
        /// </summary>
        /// <param name="ki"></param>
        /// <param name="preLastPx"></param>
        /// <param name="sc"></param>
        public void GetKDataItem(out KLineData ki, out float preLastPx, out StockCode sc) {

            if (kd != null && kd.Length > xyStatus.Current)
            {
                ki = kd[xyStatus.Current];
                if (stockCode.Exchange == ExchangeType.CombinationIndex) {
                    if (xyStatus.Current > 0)
                    {
                        preLastPx = kd[xyStatus.Current - 1].FinalPx;
                    }
                    else
                    {
                        preLastPx = 0f;
                    }
                }
                else
                {
                    preLastPx = xyStatus.Current > 0 ? kd[xyStatus.Current - 1].LastPx : kd[0].OpenPx;
                }
                sc = stockCode;
            }
            else
            {
                ki = new KLineData();
                preLastPx = 0f;
                sc = new StockCode();
            }
        }

        /// <summary>
        /// Raw bars are stored by period type: type 1 goes into dayK and type 2 into minK. A value
        /// for any other type is dropped, but InitData still runs.
        /// </summary>
        public KLineData[] Data
        {
            set 
            {
                switch (KLineDataUtility.GetPeriodsType(periods)) 
                {
                    // Special diagrams are initialised with the day bars before InitData runs,
                    // since InitData passes those bars through each special diagram.
                    case 1:
                        dayK = value;
                        StockData sd = StockDA.Get(stockCode);
                        foreach (var specialDiagram in specialDiagramList) {
                            specialDiagram.Init(dayK, sd, xyStatus); //启动初始化  先执行 天线 的初始化
                        }
                        break;
                    // For minute periods the special diagrams get no bars and no stock data, which
                    // leaves them with nothing to draw.
                    case 2:
                        minK = value;
                        foreach (var specialDiagram in specialDiagramList) {
                            specialDiagram.Init(null, null, xyStatus);
                        }
                        break;
                }                
                InitData();
            }
            get
            {
                // Returns the raw array for the current period type; for any other type it returns
                // the derived kd.
                switch (KLineDataUtility.GetPeriodsType(periods)) 
                {
                    case 1:
                        return dayK;
                    case 2:
                        return minK;
                    default:
                        return kd;
                }
            }
        }

        /// <summary>
        /// 当前周期的K线数据(XYStatus的索引指向它)
        /// </summary>
        public KLineData[] PeriodData
        {
            get
            {
                return kd;
            }
        }

        KLineData[] dayK = null;
        KLineData[] minK = null;
        /// <summary>
        /// Defaults to Day, so a Data assignment made before Periods is set is stored as day bars.
        /// </summary>
        KLineDataPeriods periods = KLineDataPeriods.Day;
        /// <summary>
        /// 数据周期
        /// </summary>
        public KLineDataPeriods Periods
        {
            // Assigning the current value does nothing. A real change rebuilds kd before
            // PeriodsChanged fires, so listeners see the new bars, and it then resets only the
            // zone statistics tool.
            set
            {
                if (periods != value) {
                    periods = value;
                    InitData();
                    if (PeriodsChanged != null)
                    {
                        PeriodsChanged(this, EventArgs.Empty);
                    }

                    foreach (var diagram in activeDiagramList)
                    {
                        if (diagram is ZoneStatDiagram)
                        {
                            diagram.Reset();
                        }
                    }
                }
            }
            get
            {
                return periods;
            }
        }

        /// <summary>
        /// Quote data built from the period's raw source bars, queried with the baseData code;
        /// served as CurrentBaseQuoteData.
        /// </summary>
        HistoryKData provideBaseKData = null;
        /// <summary>
        /// Quote data built from the derived kd; served by GetCurrentQuoteData.
        /// </summary>
        HistoryKData provideKData = null;
        /// <summary>
        /// 计算K线
        /// </summary>
        private void InitData()
        {
            KLineData[] k = dayK;
            //加载其他数据生成器
            foreach (ISpecialDiagram specialDiagram in specialDiagramList) {
                // For non-day period types, k is set back to dayK on every pass, but it is not
                // used afterwards because minK is chosen below.
                k = KLineDataUtility.GetPeriodsType(periods) == 1 ? specialDiagram.GetKLineData(k) : dayK;
            }
            provideBaseKData = Logic.GetProvideKData(stockCode, KLineDataUtility.GetPeriodsType(periods) == 1 ? k : minK, TransFSPeriods, true);
            kd = KLineDataUtility.GetKLineData(KLineDataUtility.GetPeriodsType(periods) == 1 ? k : minK, periods);
            if (kd != null) 
            {
                //根据k线数据初始化xyStatus
                if (kd.Length > 1)//当本地化数据在服务器返回数据之前加载时，如果使用全部数据，K线显示后会延时刷新
                {
                    // A change in bar count resets the window: Count follows the data, the width N
                    // is raised to at least 120 bars, and the cursor jumps to the newest bar.
                    if (kd.Length != xyStatus.Count)
                    {
                        xyStatus.Count = kd.Length;
                        if (xyStatus.N < 120)
                        {
                            xyStatus.N = 120;
                        }
                        xyStatus.Current = xyStatus.Count - 1;
                    }
                    // When the window already ends at the newest bar, it stays pinned to the right
                    // edge; for example, 500 bars with N at 120 give an Offset of 380.
                    if (kd.Length == xyStatus.End + 1)
                    {
                        xyStatus.Offset = kd.Length - xyStatus.N;
                    }
                    else  if (kd.Length < xyStatus.Count)
                    {
                        xyStatus.Offset = 0;
                        xyStatus.Current = 0;
                    }
                }
                else
                {
                    // With zero or one bar, a shrink in data resets the window to its 120-bar
                    // start state at index 0.
                    if (kd.Length < xyStatus.Count)
                    {
                        xyStatus.Count = 120;
                        xyStatus.N = 120;
                        xyStatus.Offset = 0;
                        xyStatus.Current = 0;
                    }
                }
            }
            // Built after the window is settled, so it reflects the final kd.
            provideKData = Logic.GetProvideKData(stockCode, kd, TransFSPeriods, false);
            portions.ForEach(p =>
            {
                // Panes whose index is not allowed for the current period code are cleared instead
                // of calculated, so they show nothing rather than stale values.
                if (Logic.IsForbidenType(p.IndexInfo, TransFSPeriods))
                {
                    p.Reset();
                }
                else
                {
                    p.Calculate(this);//算法计算
                }
            });
        }

        /// <summary>
        /// 基础数据是否复权(true 基礎數據沒有復權)
        /// 复权：将多个数据作除权除息计算成一个并记录成一个新数据叫复权。
        /// </summary>
        /// <param name="baseData"></param>
        /// <returns></returns>
        public int TransFSPeriods(bool baseData)
        { 
            if(baseData)//沒有復權
            {
                switch (periods)
            {
                case KLineDataPeriods.Day:
                case KLineDataPeriods.Week:
                case KLineDataPeriods.Month:
                case KLineDataPeriods.Year:
                        return 9;
                case KLineDataPeriods.M5:
                case KLineDataPeriods.M10:
                case KLineDataPeriods.M15:
                case KLineDataPeriods.M30:
                case KLineDataPeriods.M60:
                        return 4;
                default:
                        return 9;
                    }
            }
            switch (periods)
            {
                case KLineDataPeriods.Day:
                    return 9;
                case KLineDataPeriods.Week:
                    return 10;
                case KLineDataPeriods.Month:
                    return 11;
                case KLineDataPeriods.Year:
                    return 12;
                case KLineDataPeriods.M5:
                    return 4;
                case KLineDataPeriods.M10:
                    return 5;
                case KLineDataPeriods.M15:
                    return 6;
                case KLineDataPeriods.M30:
                    return 7;
                case KLineDataPeriods.M60:
                    return 8;
                default:
                    return 9;
            }
        }

        /// <summary>
        /// Lays out the chart inside the outer rectangle and fixes each pane's value range for the
        /// visible window; it must run before Draw, which depends on style and bounds.
        /// </summary>
        public void Init(RectangleF bounds, Style style)
        {
            hideBounds = new RectangleF(
                        bounds.Right - 25,
                        bounds.Top,
                        25,
                        20);
            this.style = style;
            float widthRightHide = 60;
            float leftHightValue=this.style.RowHeight;
            // One RowHeight is taken off the top for the header and one off the bottom for the
            // time ruler, plus 60 px on the right for axis labels; for outer bounds of
            // (0,0,800,600) and a RowHeight of 20, this gives (0,20,740,560).
            this.bounds = new RectangleF(//图形主区域
                        bounds.X,
                        bounds.Y + leftHightValue,
                        bounds.Width - widthRightHide,//右指标宽度
                        bounds.Height - leftHightValue -leftHightValue);

            RectangleF boundsOfIndex= new RectangleF();
            boundsOfIndex = this.bounds;
            // The price-difference strip is activated only for codes starting with "IF" when it is
            // visible, and its height is taken from the bottom of the pane area.
            if (stockCode.StockId.StartsWith("IF") && priceDiffernceDiagram.Visible)
            {
                priceDiffernceDiagram.IsActivated = true;
                boundsOfIndex.Height = this.bounds.Height - priceDiffernceDiagram.Height;
            }
            else
            {
                priceDiffernceDiagram.IsActivated = false;
            }
                portions.SetBounds(boundsOfIndex);//大区域包含子区域并记录子区域绘制边界
                // Ranges are set only when bars exist; the start is clamped to at least 0 and the
                // end to at most the last bar.
                if (kd != null && kd.Length > 0) //初始化数值
                {
                    float max = 0f;
                    float min = float.MaxValue;
                    // With overlay stocks, their combined max and min over the window are computed
                    // and the axis switches to Percent; it stays Percent until CoordinateType is
                    // set again.
                    if (this.addons.Count > 0) {
                        this.addons.Calc(kd, periods, xyStatus.Offset, xyStatus.End, ref max, ref min);
                        coordinate = CoordinateType.Percent;
                    }
                    int i = 0;
                portions.ForEach(p =>
                    { 
                            // Only the first pane, the price pane, gets the callback that supplies
                            // the overlay max and min; the others receive null and set their own
                            // range.
                            p.InitRange(xyStatus.Offset > 0 ? xyStatus.Offset : 0,
                                xyStatus.End < kd.Length ? xyStatus.End : kd.Length - 1,
                                i == 0 ? (KLinePortion.SetRange)((ref float maxValue, ref float minValue) => {
                                maxValue = max;
                                minValue = min;
                            }) : null);
                        i++;
                });
                }
                StockData sd = StockDA.Get(stockCode);
                foreach (var diagram in diagramList) {
                    // Data-bound diagrams are reinitialised on every layout pass with the current
                    // bars, stock data and shared window.
                    diagram.Init(kd, sd, xyStatus); //初始化绘制实体
                }
        }

        /// <summary>
        /// 设定当前坐标(x值表示从屏幕上划过的值)
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public bool SetXY(int x, int y)
        {
            if (xyStatus.X != x || xyStatus.Y != y)
            {
                xyStatus.X = x;
                xyStatus.Y = y;
                //根据从屏幕上划过的X值计算屏X
                xyStatus.Current = XYUtility.GetIndex((float)x, xyStatus.N, xyStatus.Offset, bounds);
                return true;
            }
            else return false;
        }

        public int CurrentIndex {
            get {
                return xyStatus.Current;
            }
        }

        /// <summary>
        /// 缩放
        /// </summary>
        /// <param name="zoom">缩放方向</param>
        /// <returns></returns>
        public bool Zoom(bool zoom)
        {
            if (xyStatus.Zoom(zoom))
            {
                if (kd != null && kd.Length < xyStatus.N)
                {
                    xyStatus.Offset = 0;
                    xyStatus.Current = 0;
                }
                unitWidth = XYUtility.GetSpaceX(xyStatus.N, bounds);
                if (XYStatusChanged != null)
                {
                    XYStatusChanged(this, new DataEventArgs<XYStatus>(xyStatus));
                }
                if (priceDiffernceDiagram != null)
                {
                    priceDiffernceDiagram.Zoom(zoom);
                }
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Shifts the cursor by n bars. The action is invoked only when Current actually changes,
        /// and it receives true when the window moved, detected as Offset falling or End rising.
        /// </summary>
        public void Move(int n,Action<bool> action)
        {
            int oldOffset = xyStatus.Offset, oldEnd = xyStatus.End;
            int old = xyStatus.Current;
            xyStatus.Current += n;
            if (old != xyStatus.Current)
            {
                action(xyStatus.Offset < oldOffset || xyStatus.End > oldEnd);
            }
        }

        /// <summary>
        /// Jumps the cursor to the first visible bar; returns false when it is already there.
        /// </summary>
        public bool MoveToFirst()
        {
            if (xyStatus.Current > xyStatus.Offset)
            {
                xyStatus.Current = xyStatus.Offset;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Jumps the cursor to the last visible bar; returns false when it is already there.
        /// </summary>
        public bool MoveToLast()
        {
            if (xyStatus.Current < xyStatus.End)
            {
                xyStatus.Current = xyStatus.End;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// The x coordinate comes from the cursor bar, while y is the last mouse y stored by SetXY.
        /// </summary>
        public System.Drawing.PointF GetPoint()
        {
            return new System.Drawing.PointF(XYUtility.GetX(xyStatus.Current, xyStatus.N, xyStatus.Offset, bounds), xyStatus.Y);
        }

        CoordinateType coordinate = CoordinateType.Common;
        public CoordinateType CoordinateType {
            get {
                return coordinate;
            }
            set {
                coordinate = value;
            }
        }
        #region 绘制
        /// <summary>
        /// 绘制坐标
        /// </summary>
        /// <param name="g"></param>
        private void DrawCoordinate(Graphics g)
        {
            StockData sc = StockDA.Get(stockCode);
            StockInfo si = sc.Get<StockInfo>();
            float h = style.RowHeight;
            DrawTag drawTag1 = null;
            DrawTag drawTag2 = null;

            // A new drawTag is declared on each pass, so the ?? assignments below create a fresh
            // label callback for every pane.
            for (int i = 0; i < portions.Count; i++)
            {
                DrawTag drawTag = null;
                // Panes whose DrawAxises returns true have drawn their own axes and are skipped.
                if (portions[i].DrawAxises()) continue;
                PortionInfo pi = portions[i].Portion;
                if (i == 0)
                {
                    float prePrice;
                    switch (coordinate)
                    {
                        case CoordinateType.Common:
                            DrawCoordinateBase(
                                g,
                                pi.Range,
                                pi.Offset,
                                pi.Bounds,
                                drawTag1 = drawTag1 ?? ((float data, float y) =>
                                {
                                    style.DrawString(
                                        string.Format("{0:F" + si.Decimals + "}", data),
                                        style.ForeColor,
                                        new RectangleF(bounds.Right, y - h / 2, 0, 0),
                                        g);
                                }));
                            break;
                        case CoordinateType.GoldenSection:
                            DrawCoordinateGoldenSection(
                                g,
                                pi.Range,
                                pi.Offset,
                                pi.Bounds,
                                drawTag2 = drawTag2 ?? ((float data, float y) =>
                                {
                                    style.DrawString(
                                        string.Format("{0:F" + si.Decimals + "}", data),
                                        style.ForeColor,
                                        new RectangleF(bounds.Right, y - h / 2, 0, 0),
                                        g);
                                }));
                            break;
                        case CoordinateType.Percent:
                            // Percent labels use no decimals when |Range/Offset| exceeds 0.1 and
                            // two decimals otherwise.
                            DrawTag drawTag0 = delegate(float data, float y)
                            {
                                style.DrawString(
                                    string.Format(Math.Abs(pi.Range / pi.Offset) > 0.1 ? "{0:F0}%" : "{0:F2}%", data),
                                    style.ForeColor,
                                    new RectangleF(bounds.Right, y - h / 2, 0, 0),
                                    g);
                            };
                            // The percent base is the open price of the first visible bar, or 0
                            // when that bar is missing.
                            DrawCoordinatePrecent(
                                g,
                                kd != null && kd.Length > xyStatus.Offset ? kd[xyStatus.Offset].OpenPx : 0f,
                                pi.Range,
                                pi.Offset,
                                pi.Bounds,
                                drawTag = drawTag ?? drawTag0);
                            break;
                        case CoordinateType.Log:
                            // The log base is LastPx of the bar just before End.
                            prePrice = kd != null && kd.Length > xyStatus.End - 1 ? kd[xyStatus.End - 1].LastPx : 0f;
                                // Writes two labels per line: the price above it and the percent
                                // change from prePrice below it.
                                DrawTag drawTag3 = delegate(float data, float y)
                                {
                                    style.DrawString(
                                        string.Format("{0:F" + si.Decimals + "}", data),
                                        style.ForeColor,
                                        new RectangleF(bounds.Right, y - h, 0, 0),
                                        g);
                                    this.style.DrawString(
                                        string.Format(Math.Abs(pi.Range/ pi.Offset) > 0.1 ? "{0:F0}%" : "{0:F2}%", (data - prePrice) / prePrice * 100),
                                        style.ForeColor,
                                        new RectangleF(bounds.Right, y, 0, 0),
                                        StringAlignment.Near,
                                        SystemFonts.DefaultFont,
                                        g);
                                };
                            DrawCoordinateLog(
                                g,
                                prePrice,
                                pi.Range,
                                pi.Offset,
                                pi.Bounds,
                                drawTag3);
                            break;
                    }
                }
                else
                {
                    DrawCoordinateBase(
                                g,
                                pi.Range,
                                pi.Offset,
                                pi.Bounds,
                                drawTag = drawTag ?? ((float data, float y) =>
                                {
                                    // Sub-pane labels are skipped when their top edge would rise
                                    // above the pane, and values of 10000 or more are shown in
                                    // units of 万, so 123456 becomes "12万".
                                    if (y - h / 2 >= pi.Bounds.Top)
                                    {
                                        style.DrawString(
                                            Math.Abs(data) >= 10000 ? string.Format("{0:F0}万", data / 10000) : string.Format("{0:F" + si.Decimals + "}", data),
                                            style.ForeColor,
                                            new RectangleF(bounds.Right, y - h / 2, 0, 0),
                                            g);
                                    }
                                }));
                }
            }
            //绘制当前显示图的外边框
            style.DrawRectangle(portions.CurrentItem.Portion.Bounds, style.HotColor, DashStyle.Dot, g);
            //绘制股指坐标
            priceDiffernceDiagram.DrawCoordinate(portions.CurrentItem.Portion.Bounds, style, g);
        }

        /// <summary>
        /// 绘制矩形坐标(4边)
        /// </summary>
        /// <param name="g"></param>
        /// <param name="range">Y轴范围</param>
        /// <param name="offset">Y轴偏移</param>
        /// <param name="bounds">绘制范围</param>
        /// <param name="drawTag">绘制文本回调方法</param>
        private void DrawCoordinateBase(Graphics g, float range, float offset, RectangleF bounds, DrawTag drawTag)
        {
            this.style.DrawRectangle(bounds, style.ForeColor, g);
            // Skips the grid for a flat or negative range, leaving only the border.
            if (range > 0.0001) //Y轴坐标大于0.0001
            {
                float min = XYUtility.GetData(bounds.Bottom, range, offset, bounds);
                float max = XYUtility.GetData(bounds.Y, range, offset, bounds);
                float delta = range / (int)(bounds.Height / (RowSpace));
                float scaleNum = 1;
                //一个划分区间的大小
                delta = JMath.Trim(delta, out scaleNum);
                //刚好大于当前数的划分区间
                float temp = JMath.Trim2(max, scaleNum);
                float y = XYUtility.GetY(temp, range, offset, bounds);
                // Lines are drawn only strictly inside the pane, and the loop stops as soon as the
                // next value falls outside it.
                do
                {
                    if (bounds.Y < y && bounds.Bottom > y)
                    {
                        this.style.DrawHLine(y, bounds, style.ForeColor, System.Drawing.Drawing2D.DashStyle.Dot, g);
                        if (drawTag != null)
                        {
                            drawTag(range > 0 ? temp : 0, y);
                        }
                    }
                    temp = temp - delta;
                    y = XYUtility.GetY(temp, range, offset, bounds);
                }
                while (bounds.Y < y && bounds.Bottom > y);
            }
        }

        /// <summary>
        /// 绘制黄金分割坐标(3基线)
        /// </summary>
        /// <param name="g"></param>
        /// <param name="range">Y轴范围</param>
        /// <param name="offset">Y轴偏移</param>
        /// <param name="bounds">绘制范围</param>
        /// <param name="drawTag">绘制文本回调方法</param>
        private void DrawCoordinateGoldenSection(Graphics g, float range, float offset, RectangleF bounds, DrawTag drawTag)
        {
            this.style.DrawRectangle(bounds, style.ForeColor, g);
            // Value at the bottom edge; every label is measured up from it.
            float min = XYUtility.GetData(bounds.Bottom, range, offset, bounds);
            float max = XYUtility.GetData(bounds.Y, range, offset, bounds);

            float[] percents = { 0f, 0.191f, 0.382f, 0.5f, 0.618f, 0.809f, 1.0f };
            float percent;
            float data;

            foreach (float list in percents)
            {
                percent = (float)list;
                data = bounds.Bottom - ((bounds.Bottom - bounds.Y) * percent);
                this.style.DrawHLine(data, bounds, style.ForeColor, System.Drawing.Drawing2D.DashStyle.Dot, g);
                if (drawTag != null)
                {
                    drawTag(range > 0 ? min + (range * percent) : 0, data);
                }
            }
        }

        /// <summary>
        /// 绘制百分比坐标(1基线)
        /// </summary>
        /// <param name="g"></param>
        /// <param name="openPx">开盘价格</param>
        /// <param name="range">Y轴范围</param>
        /// <param name="offset">Y轴偏移</param>
        /// <param name="bounds">绘制范围</param>
        /// <param name="drawTag">绘制文本回调方法</param>
        private void DrawCoordinatePrecent(Graphics g, float openPx, float range, float offset, RectangleF bounds, DrawTag drawTag)
        {
            this.style.DrawRectangle(bounds, style.ForeColor, g);
            if (range > 0)
            {
                float max = ((XYUtility.GetData(bounds.Bottom, range, offset, bounds) - openPx) / openPx) * 100;
                float min = ((XYUtility.GetData(bounds.Y, range, offset, bounds) - openPx) / openPx) * 100;
                range = min - max;
                offset = -max;

                //横线距离
                float delta = range / (int)(bounds.Height / (RowSpace));
                float scaleNum = 1;
                //一个划分区间的大小
                delta = JMath.Trim(delta, out scaleNum);

                //刚好大于当前数的划分区间
                float temp = JMath.Trim2(0f, scaleNum);
                float y = XYUtility.GetY(temp, range, offset, bounds);
                do
                {
                    if (bounds.Y < y && bounds.Bottom > y)
                    {
                        this.style.DrawHLine(y, bounds, style.ForeColor, System.Drawing.Drawing2D.DashStyle.Dot, g);
                        if (drawTag != null)
                        {
                            drawTag(range > 0 ? temp : 0, y);
                        }
                    }
                    temp = temp - delta;
                    y = XYUtility.GetY(temp, range, offset, bounds);
                }
                while (bounds.Y < y && bounds.Bottom > y);

                //从最小的划分区间计算
                temp = JMath.Trim2(0f, scaleNum);
                y = XYUtility.GetY(temp, range, offset, bounds);
                do
                {
                    if (bounds.Y < y && bounds.Bottom > y)
                    {
                        this.style.DrawHLine(y, bounds, style.ForeColor, System.Drawing.Drawing2D.DashStyle.Dot, g);
                        if (drawTag != null)
                        {
                            drawTag(range > 0 ? temp : 0, y);
                        }
                    }
                    temp = temp + delta;
                    y = XYUtility.GetY(temp, range, offset, bounds);
                }
                while (bounds.Y < y && bounds.Bottom > y);
            }
        }

        /// <summary>
        /// Spaces lines in pixels rather than values, stepping from the y of prePrice. The step is
        /// the pixel height of a 10% move of prePrice at height/range pixels per unit. Labels are
        /// read back from each y through GetData.
        /// </summary>
        private void DrawCoordinateLog(Graphics g, float prePrice, float range, float offset, RectangleF bounds, DrawTag drawTag)
        {
            this.style.DrawRectangle(bounds, style.ForeColor, g);
            if (range > 0)
            {
                float max = XYUtility.GetData(bounds.Bottom, range, offset, bounds);
                float min = XYUtility.GetData(bounds.Y, range, offset, bounds);
                // As in the percent grid, max holds the bottom value and min the top, so range is
                // the span and offset is minus the bottom value.
                range = min - max;
                offset = -max;
                float delta = prePrice / 10 / range * bounds.Height;
                // A step under 60 px is replaced by its largest multiple not above 60; for
                // example, 25 becomes 50, and 7 becomes 56.
                if (delta < 60)
                {
                    delta = ((int)(60 / delta) * delta);
                }
                float data = XYUtility.GetY(prePrice, range, offset, bounds);
                float temp = data;
                do
                {
                    if (bounds.Y < temp && bounds.Bottom > temp)
                    {
                        this.style.DrawHLine(temp, bounds, style.ForeColor, System.Drawing.Drawing2D.DashStyle.Dot, g);
                        if (drawTag != null)
                        {
                            drawTag(range > 0 ? XYUtility.GetData(temp, range, offset, bounds) : 0, temp);
                        }
                    }
                    temp = temp - delta;
                }
                while (bounds.Y < temp && bounds.Bottom > temp);
                // The upward sweep starts one step from the base line, so the prePrice line is not
                // drawn twice.
                temp = data + delta;
                do
                {
                    if (bounds.Y < temp && bounds.Bottom > temp)
                    {
                        this.style.DrawHLine(temp, bounds, style.ForeColor, System.Drawing.Drawing2D.DashStyle.Dot, g);
                        if (drawTag != null)
                        {
                            drawTag(range > 0 ? XYUtility.GetData(temp, range, offset, bounds) : 0, temp);
                        }
                    }
                    temp = temp + delta;
                }
                while (bounds.Y < temp && bounds.Bottom > temp);
            }
        }

        /// <summary>
        /// Rounding helpers that turn a raw grid step or start value into a readable number.
        /// </summary>
        private static class JMath
        {
            /// <summary>
            /// 圆整至额定位数
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            public static float Trim(float value)
            {
                float scale = 1;
                return Trim(value, out scale);
            }

            /// <summary>
            /// Divides by scale, rounds to a whole unit when the quotient rounds above 0 at a tenth
            /// of its size, otherwise to the nearest half, then multiplies back. For example, with
            /// a scale of 10, 74 gives 7.4, which rounds to 7 and returns 70, while 37 gives 3.7,
            /// which rounds to 3.5 and returns 35. Math.Round here uses the default rounding of
            /// midpoints to even.
            /// </summary>
            public static float Trim2(float value, float scale)
            {
                value = value / scale;
                if (Math.Round(value / 10) > 0)
                {
                    value = (float)Math.Round(value);
                }
                else
                {
                    value = value * 2;
                    value = (float)Math.Round(value) / 2;
                }
                value = value * scale;
                return value;
            }

            /// <summary>
            /// 圆整至额定位数
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            public static float Trim(float value, out float scale)
            {
                scale = 1;
                if (value > 10)
                {
                    int n = 0;
                    // The infinity test stops the loop when the step was divided by a zero row
                    // count.
                    while (value > 10 && !float.IsInfinity(value))
                    {
                        value = value / 10;
                        n++;
                    }
                    scale = (float)Math.Pow(10, n);
                    value = value * scale;
                    return Trim2(value, scale);
                }
                else if (value < 1)
                {
                    int n = 0;
                    while (value > 0 && value < 1 && !float.IsInfinity(value))
                    {
                        value = value * 10;
                        n++;
                    }
                    scale = (float)Math.Pow(0.1, n);
                    value = value * scale;
                    return Trim2(value, scale);
                }
                else
                {
                    return Trim2(value, 1);
                }
            }
        }

        /// <summary>
        /// Pixel width of one bar, refreshed in Zoom and Draw and exposed through UnitWidth.
        /// </summary>
        float unitWidth;

        /// <summary>
        /// 绘制头部
        /// </summary>
        /// <param name="g"></param>
        private void DrawHeader(Graphics g)
        {
            StockData sd = StockDA.Get(stockCode);
            StockInfo si = sd.Get<StockInfo>();
            RectangleF rect = new RectangleF(bounds.X, bounds.Y - style.RowHeight, bounds.Width, style.RowHeight);
            string tag = string.Format("{0}[{1}]:{2}K线", si.Symbol, si.StockId, KLineDataUtility.GetPeriodsSymbol(periods));
            style.DrawString(tag, style.TitleColor, rect, g);
            rect.X += g.MeasureString(tag, style.DefaultFont).Width;
            if (addons.Count > 0 && KLineDataUtility.GetPeriodsType(periods) == 1)
            {
                int i = 1;
                addons.ForEach(stock =>
                    {
                        StockData s = StockDA.Get(stock);
                        tag = string.Format("[{0}]", s == null ? stock.ToString() : s.Get<StockInfo>().Symbol);
                        style.DrawString(tag, style.DefineColors[i], rect, g);
                        rect.X += g.MeasureString(tag, style.DefaultFont).Width;
                        ++i;
                    });
            }

            foreach (var specialDiagram in specialDiagramList)
            {
                rect.X += specialDiagram.DrawTip(rect, style, g);
            }

            if (kd != null && kd.Length > 1)
            {
                // The custom numeric format splits an eight-digit yyyymmdd integer into year,
                // month and day groups; the count is End minus Offset plus 1, so an Offset of 380
                // and an End of 499 give 120. A "*" marks periods that are not type 1.
                tag = string.Format("{0:0000年00月00日}～{1:0000年00月00日}({2}{3}{4})", kd.Length >= xyStatus.Offset ? kd[xyStatus.Offset].TradeDate : 0, kd[(kd.Length > xyStatus.End ? xyStatus.End : kd.Length - 1)].TradeDate,
                   (kd.Length > xyStatus.End ? xyStatus.End : kd.Length - 1) - (kd.Length >= xyStatus.Offset ? xyStatus.Offset : 0) + 1, KLineDataUtility.GetPeriodsType(periods) == 1 ? string.Empty : "*", KLineDataUtility.GetPeriodsSymbol(periods));
                // The date range is drawn only if it fits after the left-hand text. It is then
                // right-aligned across the full width, by resetting X and using Far alignment.
                if (rect.X + g.MeasureString(tag, style.DefaultFont).Width < bounds.Right)
                {
                    rect.X = bounds.X;
                    style.DrawString(tag, style.TitleColor, rect, StringAlignment.Far, g);
                }
            }
        }

        /// <summary>
        /// 绘制时间表
        /// </summary>
        /// <param name="g"></param>
        private void DrawTimeRuler(Graphics g)
        {
            //横坐标时间是按照日K线数据绘制的
            if (kd != null && xyStatus.Current < kd.Length && xyStatus.Count <= kd.Length)
            {
                if (KLineDataUtility.GetPeriodsType(periods) == 1)
                {
                    // When the visible years differ by more than 2, labels gain a two-digit year,
                    // giving "07.3" instead of "3".
                    int minYear = kd[xyStatus.Offset].TradeDate / 10000;
                    int maxYear = kd[xyStatus.End].TradeDate / 10000;
                    bool showYear = false;
                    if (maxYear - minYear > 2)
                    {
                        showYear = true;
                    }
                    float pointX = bounds.X, x;
                    for (int i = xyStatus.Offset; i <= xyStatus.End; i++)
                    {
                        if (i > 0)
                        {
                            int month = kd[i].TradeDate % 10000 / 100;
                            int preMonth = kd[i - 1].TradeDate % 10000 / 100;
                            if (month != preMonth)//月份不同，月份要变化
                            {
                                x = XYUtility.GetX(i, xyStatus.N, xyStatus.Offset, bounds);
                                // A tick is placed at each month change, but only if it lies more
                                // than 60 px right of the last tick; the first change always gets
                                // one.
                                if (pointX == bounds.X || x - pointX > 60)
                                {
                                    pointX = x;
                                    this.style.DrawVLine(pointX, new RectangleF(
                                         pointX,
                                         bounds.Bottom,
                                         0,
                                         3), style.ForeColor, g);
                                    string s = string.Format("{0}", month);
                                    if (showYear)
                                    {
                                        int year = kd[i].TradeDate / 10000 % 100;
                                        if (year < 10)
                                        {
                                            s = string.Format("0{0}.{1}", year, month);
                                        }
                                        else
                                        {
                                            s = string.Format("{0}.{1}", year, month);
                                        }
                                    }
                                    this.style.DrawString(s, style.ForeColor, new RectangleF(
                                            pointX,
                                            bounds.Bottom,
                                            0, 0), g);
                                }
                            }
                        }
                    }
                }
                else if (KLineDataUtility.GetPeriodsType(periods) == 2)
                { 
                    int minTime = kd[xyStatus.Offset].TradeDate;
                    int maxTime = kd[xyStatus.End].TradeDate;
                    int minYear = minTime / 10000;
                    int minMonth = minTime / 100 % 100;
                    int minDay = minTime % 100;
                    int maxYear = maxTime / 10000;
                    int maxMonth = maxTime / 100 % 100;
                    int maxDay = maxTime % 100;
                    DateTime minDate = new DateTime(minYear, minMonth, minDay);
                    DateTime maxdate =  new DateTime(maxYear, maxMonth, maxDay);
                    string dote =string.Empty;
                    bool showDay = false;
                    // From 5 days of span upward, ticks are labelled "M.DD" from the trade date,
                    // so a date ending in 0315 gives "3.15". A label repeating the previous one is
                    // skipped, which leaves one label per day.
                    if ((maxdate - minDate).Days >= 5)
                    {
                        showDay = true;
                    }
                    float pointX = bounds.X, x;
                    for (int i = xyStatus.Offset; i <= xyStatus.End; i++)
                    {
                        if (i > 0)
                        {
                            string tempTimeStr = string.Format("{0:0000}", kd[i].TradeTime);
                            string timeStr = tempTimeStr.Substring(0, tempTimeStr.Length-2).TrimStart('0');
                            string tempLastTimeStr = string.Format("{0:0000}", kd[i - 1].TradeTime);
                            string lastTimeStr = tempLastTimeStr.Substring(0, tempLastTimeStr.Length - 2).TrimStart('0');
                            if (timeStr != lastTimeStr)
                            {
                                x = XYUtility.GetX(i, xyStatus.N, xyStatus.Offset, bounds);
                                if (pointX == bounds.X || x - pointX > 60)
                                {
                                    pointX = x;
                                    this.style.DrawVLine(pointX, new RectangleF(
                                         pointX,
                                         bounds.Bottom,
                                         0,
                                         3), style.ForeColor, g);
                                    string s = kd[i].TradeTime.ToString();
                                    s = s.Insert(s.Length - 2, ":");
                                    if (showDay)
                                    {
                                        tempTimeStr = kd[i].TradeDate.ToString();
                                        timeStr = tempTimeStr.Substring(tempTimeStr.Length - 4, 2).TrimStart('0') + "." + tempTimeStr.Substring(tempTimeStr.Length - 2, 2);
                                        if (timeStr != dote)
                                        {
                                            this.style.DrawString(timeStr, style.ForeColor, new RectangleF(
                                                pointX,
                                                bounds.Bottom,
                                                0, 0), g);
                                        }
                                        dote = timeStr;
                                    }
                                    else {
                                        this.style.DrawString(s, style.ForeColor, new RectangleF(
                                            pointX,
                                            bounds.Bottom,
                                            0, 0), g);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 绘制价格标识
        /// </summary>
        /// <param name="g"></param>
        /// <param name="x">极端值位置(x轴)</param>
        /// <param name="data">极端值(y轴)</param>
        private void DrawPriceTag(Graphics g, float x, float data, bool max)
        {
            if (x >= 0)
            {
                StockData sd = StockDA.Get(stockCode);
                StockInfo si = sd.Get<StockInfo>();
                float y = XYUtility.GetY(data, portions[0].Portion.Range, portions[0].Portion.Offset, portions[0].Portion.Bounds);
                String v = string.Format("{0:F" + si.Decimals + "}", data);
                if (x > (portions[0].Portion.Bounds.X + portions[0].Portion.Bounds.Right) / 2)
                {
                    this.style.DrawHLine(y, new RectangleF(
                        x - 20,
                        y,
                        20,
                        0), style.TagColor, g);
                    if (max)
                    {
                        this.style.DrawLine(new PointF(x, y), new PointF(x - 5, y - 4), style.TagColor, g);
                        y -= style.RowHeight;
                    }
                    else
                    {
                        this.style.DrawLine(new PointF(x, y), new PointF(x - 5, y + 4), style.TagColor, g);
                    }
                    this.style.DrawString(v, style.TagColor, new RectangleF(x-20-g.MeasureString(v, style.DefaultFont).Width, y, 0, 0), g);
                }
                else{
                    this.style.DrawHLine(y, new RectangleF(
                        x,
                        y,
                        20,
                        0), style.TagColor, g);
                    if (max)
                    {
                        this.style.DrawLine(new PointF(x, y), new PointF(x + 5, y - 4), style.TagColor, g);
                        y -= style.RowHeight;
                    }
                    else
                    {
                        this.style.DrawLine(new PointF(x, y), new PointF(x + 5, y + 4), style.TagColor, g);
                    }
                    this.style.DrawString(v, style.TagColor, new RectangleF(x+20, y, 0, 0), g);
                }
            }
        }

        public float UnitWidth
        {
            get
            {
                return unitWidth;
            }
        }

        /// <summary>
        /// Draws the fold button in hideBounds, showing "&lt;&lt;" while the flow area is hidden
        /// and "&gt;&gt;" while it is shown.
        /// </summary>
        private void DrawHideTag(Graphics g)
        {
            if (isShowHideFlowTag)
            {
                this.style.FillRectangle(hideBounds, style.ForeColor, g);
                if (isHideFlow)
                {
                    this.style.DrawString("<<", style.EqualColor, hideBounds, StringAlignment.Center, style.DefaultFont, g);
                }
                else
                {
                    this.style.DrawString(">>", style.EqualColor, hideBounds, StringAlignment.Center, style.DefaultFont, g);
                }
            }
        }

        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="g"></param>
        public void Draw(Graphics g)
        {
            g.Clear(style.BackColor);
            StockData sd = StockDA.Get(stockCode);
            if (sd == null)
                return;
            DrawHideTag(g);
            foreach (var specialDiagram in specialDiagramList)
            {
                specialDiagram.Reset();
            }
            DrawCoordinate(g);//绘制图形坐标
            DrawHeader(g);
            DrawTimeRuler(g);
            StockInfo si = sd.Get<StockInfo>();
            if (kd != null && kd.Length > 0)
            {
                float maxPrice = float.MinValue, minPrice = float.MaxValue; //显示屏限制条件index 
                float maxX=-1, minX=-1;//最大值index
                int offset = xyStatus.Offset > 0 ? xyStatus.Offset : 0;
                int end = xyStatus.End < kd.Length ? xyStatus.End : kd.Length - 1;
                List<float> xx = new List<float>();
                // One pass over the window records the highest HighPx and lowest LowPx with their
                // x positions, and collects the x of every bar on screen for the later GetX
                // lookups.
                for (int i = offset; i <= end; i++)
                {
                    float x = XYUtility.GetX(i, xyStatus.N, xyStatus.Offset, bounds);
                    if (x >= 0)
                    {
                        xx.Add(x);
                    }
                    if (kd[i].HighPx > maxPrice)
                    {
                        maxPrice = kd[i].HighPx;
                        maxX = x;
                    }
                    if (kd[i].LowPx < minPrice)
                    {
                        minPrice = kd[i].LowPx;
                        minX = x;
                    }
                }
                unitWidth = XYUtility.GetSpaceX(xyStatus.N, bounds);
                portions.ForEach(p =>
                    {
                        // Panes map a bar index to x through the collected list, offset by the
                        // window start, so a bar without a position gets -1.
                        p.Draw(Vernier, kd, offset, end, i => GetX(i - offset, xx), unitWidth, style, g);
                    });
                addons.Draw(xyStatus, portions[0].Portion, unitWidth, style, g);
                foreach (var specialDiagram in specialDiagramList)
                {
                    for (int i = offset; i <= end; i++)
                    {
                        float x = GetX(i - offset, xx);
                        if (x >= 0)
                        {
                            specialDiagram.DrawElement(i, x, portions[0].Portion.Bounds, style,g);
                        }
                    }
                }
                DrawPriceTag(g, maxX, maxPrice, true);
                DrawPriceTag(g, minX, minPrice, false);

                // Publishes the visible high, visible low and cursor index to static Signal
                // fields, where code outside this class can read them.
                BRITEZA.IndexCenterCore.Signal.CurrentVisionHigh = maxPrice;
                BRITEZA.IndexCenterCore.Signal.CurrentVisionLow = minPrice;
                BRITEZA.IndexCenterCore.Signal.CurrentCursorPosX = xyStatus.Current;
                foreach (var diagram in diagramList)
                {
                    for (int i = offset; i <= end; i++)
                    {
                        float x = GetX(i - offset, xx);
                        // Per-bar drawing of data-bound diagrams requires a strictly positive x,
                        // while special diagrams above accept 0.
                        if (x > 0)
                        {
                            diagram.DrawElement(i, x, unitWidth, style, g);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up a bar's x by its position within the window and returns -1 when the position is
        /// negative, past the list or the list is null.
        /// </summary>
        private float GetX(int i, IList<float> list)
        {
            if (i >= 0 && list != null && list.Count > i)
            {
                return list[i];
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Paints the cursor-dependent layer in a fixed order: panes, special diagrams, active
        /// tools, then data-bound diagrams. The cacheRectange callback is passed unchanged to each
        /// of them.
        /// </summary>
        public void DrawActiveObjects(Graphics g,Action<System.Drawing.Rectangle> cacheRectange)
        {
            portions.ForEach(p =>
            {
                p.DrawActiveObject(Vernier, xyStatus, bounds,cacheRectange, style, g);
            });
            foreach (var activeObject in specialDiagramList)
            {
                activeObject.DrawActiveObject(cacheRectange, style, g);
            }
            foreach (var diagram in activeDiagramList)
            {
                diagram.DrawActiveObject(cacheRectange, style, g);
            }
            foreach (var diagram in diagramList)
            {
                diagram.DrawActiveObject(cacheRectange, style, g);
            }
        }
        #endregion

        /// <summary>
        /// 追加菜单实现
        /// </summary>
        /// <param name="menu"></param>
        public void AppendContextMenuStrip(ContextMenuStrip menu)
        {
            foreach (var specialDiagram in specialDiagramList)
            {
                specialDiagram.AppendContextMenuStrip(menu);
            }
            foreach (var diagram in activeDiagramList)
            {
                diagram.AppendContextMenuStrip(menu);
            }
        }

        #region IRealTimeDataMgr 成员

        /// <summary>
        /// Returns the quote data from the last InitData built with the baseData period code; it is
        /// null until InitData has run.
        /// </summary>
        public HistoryKData CurrentBaseQuoteData
        {
            get {
                return provideBaseKData;
            }
        }

        /// <summary>
        /// Returns the quote data derived from kd in the last InitData; it is null until then.
        /// </summary>
        public HistoryKData GetCurrentQuoteData()
        {
            return provideKData;
        }

        public RealTimeData GetCurrentQuoteLatestData()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public HistoryKData GetSpecifiedQuoteData(BRITEZA.IndexCenterCore.Common.StockInfo info)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
