/*
 * Hosts the K-line chart. KLineView owns a KLineDiagram holding the data, periods, zoom and
 * cursor, plus a DrawAnalysisLine that paints drawn lines on the tier layer. Setting StockCode or
 * Periods reloads data through LoadData, redraws and publishes the cursor's XYStatus to linked
 * views. Mouse moves and arrow keys move the cursor and repaint only the active objects, unless
 * the view scrolled. The context menu is rebuilt on each opening from period, coordinate and
 * K-line-only items plus the strategy, overlay, diagram and line-drawing menus.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.MVC.EventBroker;
using BRITEZA.RENRILIN.Remoting;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// K线图：KLineDiagram绘制图形，DrawAnalysisLine在图层上绘制画线
    /// </summary>
    [AddInPart("K线图", "行情", "JRJC", "1.0", "K线图\n按日、周、月、年及分钟周期显示K线、主图指标和附图指标。", "K线图")]
    public partial class KLineView : TierChart
    {
        #region 成员变量

        Style style;
        /// <summary>
        /// Starts as the diagram's default code, so the setter's equality check treats that code as
        /// already loaded.
        /// </summary>
        StockCode stockCode;
        ActionStatus actionStatus = ActionStatus.None;
        KLineDiagram diagram;
        DrawAnalysisLine drawLines;

        #endregion

        public KLineView()
        {
            // The diagram is built first because stockCode and drawLines both read from it.
            diagram = new KLineDiagram(this);
            stockCode = diagram.StockCode;
            drawLines = new DrawAnalysisLine(this, diagram);
            // Any cursor change in the diagram is republished to linked views.
            diagram.XYStatusChanged += (sender, e) => PublishXYStatus();
            ContextMenuStrip = new ContextMenuStrip();
            // The menu is rebuilt on each opening, so the checks reflect the current periods,
            // coordinates and overlays.
            ContextMenuStrip.Opening += (sender, e) => AppendContextMenuStrip(ContextMenuStrip);
            // 代码即图形的默认代码，只给数据；信息地雷在首次绘制时(依赖属性已设)请求
            diagram.Data = StockDA.Load<KLineData>(stockCode);
        }

        #region 依赖属性

        [Dependency]
        public Style Style
        {
            set { style = value; }
        }

        [Dependency]
        public IRemoting Remoting { get; set; }

        #endregion

        #region 属性

        /// <summary>
        /// 鼠标动作状态，各图形共用
        /// </summary>
        public ActionStatus ActionStatus
        {
            get { return actionStatus; }
            set { actionStatus = value; }
        }

        [AddInParameter]
        [Browsable(false)]
        public StockCode StockCode
        {
            get { return stockCode; }
            set
            {
                // An unchanged code does nothing: no reload, no redraw and no StockChanged, so a
                // SetStock carrying the current code raises nothing.
                if (!stockCode.Equals(value))
                {
                    stockCode = value;
                    // The new code is loaded and drawn before StockChanged is raised, and the
                    // cursor status for the new data is published last.
                    LoadData();
                    Draw();
                    if (StockChanged != null)
                    {
                        StockChanged(this, new DataEventArgs<StockCode>(stockCode));
                    }
                    PublishXYStatus();
                }
            }
        }

        /// <summary>
        /// 数据周期
        /// </summary>
        public KLineDataPeriods Periods
        {
            get { return diagram.Periods; }
            set
            {
                // Equal periods do nothing. A new period reloads data, because LoadData picks its
                // load argument from the period type.
                if (diagram.Periods != value)
                {
                    diagram.Periods = value;
                    LoadData();
                    Draw();
                    PublishXYStatus();
                }
            }
        }

        #endregion

        #region 联动

        [LinkageEventPublication("切换证券代码")]
        public event EventHandler<DataEventArgs<StockCode>> StockChanged;

        /// <summary>
        /// 光标移动后发出当前周期的K线和XYStatus，供筹码分布使用
        /// </summary>
        [LinkageEventPublication("切换XY状态")]
        public event EventHandler<DataEventArgs<KLineEntity>> XYStatusChanged;

        [LinkageEventSubscription("设置证券代码")]
        public void SetStock(object sender, DataEventArgs<StockCode> e)
        {
            // Goes through the setter, so a new code reloads, redraws and raises StockChanged in
            // turn.
            StockCode = e.Data;
        }

        /// <summary>
        /// 文档加载完成后发出XYStatus，后打开的视图也能得到K线
        /// </summary>
        [EventSubscription("topic://BRITEZA.RENRILIN.Interface/AddIn/OnLoad")]
        public void OnLoad(object sender, DataEventArgs<ProgressData> e)
        {
            // Publishes only on the final progress report, where Current equals Count.
            if (e.Data.Current == e.Data.Count)
            {
                PublishXYStatus();
            }
        }

        private void PublishXYStatus()
        {
            // Nothing is sent without subscribers or before PeriodData exists.
            if (XYStatusChanged != null && diagram.PeriodData != null)
            {
                XYStatusChanged(this, new DataEventArgs<KLineEntity>(new KLineEntity(new StockItem<KLineData[]> { StockCode = stockCode, Data = diagram.PeriodData }, diagram.XYStatus)));
            }
        }

        #endregion

        /// <summary>
        /// 加载当前证券和周期的K线(先设周期再给数据)
        /// </summary>
        private void LoadData()
        {
            // The diagram gets the code before the data so the two match. The second Load argument
            // is 0 when GetPeriodsType returns 1, and 5 otherwise.
            diagram.StockCode = stockCode;
            diagram.Data = StockDA.Load<KLineData>(stockCode, KLineDataUtility.GetPeriodsType(diagram.Periods) == 1 ? 0 : 5);
        }

        #region 绘制

        public void SetXY(Point p)
        {
            // Repaints only the active-object layer, and only when SetXY reports that the cursor
            // changed.
            if (diagram.SetXY(p.X, p.Y))
            {
                DrawActiveObjects();
            }
        }

        /// <summary>
        /// 当前图像(含图层)中r区域的复本
        /// </summary>
        public Image CloneImage(Rectangle r)
        {
            Bitmap bmp = GetImage();
            if (bmp == null)
                return null;
            // Clips r to the bitmap: with an 800x600 image, r at (700,500) sized 200x200 becomes
            // 100x100. A rectangle wholly outside the image gives null.
            r.Intersect(new Rectangle(Point.Empty, bmp.Size));
            return r.IsEmpty ? null : bmp.Clone(r, bmp.PixelFormat);
        }

        protected override void OnDraw(Graphics g, RectangleF bounds)
        {
            base.OnDraw(g, bounds);
            if (style == null)
                return;
            // Re-initialises the diagram with the current bounds on every draw, so size changes
            // take effect here.
            diagram.Init(bounds, style);
            diagram.Draw(g);
        }

        protected override void OnDrawActiveObjects(Graphics g, Action<Rectangle> cacheRectangle)
        {
            // Skipped until the style is injected and the diagram has non-empty bounds.
            if (style != null && !diagram.Bounds.IsEmpty)
            {
                diagram.DrawActiveObjects(g, cacheRectangle);
            }
        }

        protected override void OnDrawTier(Graphics g, RectangleF bounds)
        {
            drawLines.Draw(g);
        }

        #endregion

        #region 鼠标和键盘

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            SetXY(e.Location);
        }

        /// <summary>
        /// 双击指标标题设置参数，确定后重新计算
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.Button != MouseButtons.Left)
                return;
            // Finds the first portion whose parameter area contains the click. Recalculation and
            // redraw happen only when SetParms returns true.
            KLinePortion portion = diagram.Portions.Find(p => p.AllowSetParms(e.Location));
            if (portion != null && portion.AllowSetParms() && portion.SetParms())
            {
                portion.Calculate(diagram);
                Draw();
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            drawLines.ResetDrawObjsEvents();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Claims the arrow keys so they reach OnKeyDown instead of moving focus between
            // controls.
            switch (keyData)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Leaves alone any key that a KeyDown subscriber has already handled.
            if (e.Handled)
                return;
            switch (e.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                    // Zoom gets true for Up and false for Down, and the chart is redrawn only when
                    // it reports a change.
                    if (diagram.Zoom(e.KeyCode == Keys.Up))
                    {
                        Draw();
                    }
                    break;
                case Keys.Left:
                case Keys.Right:
                    // Moves by -1 for Left and 1 for Right. The callback redraws the whole chart
                    // only if the view scrolled, and always repaints the active objects.
                    diagram.Move(e.KeyCode == Keys.Left ? -1 : 1, scrolled =>
                    {
                        if (scrolled)
                        {
                            Draw();
                        }
                        DrawActiveObjects();
                    });
                    break;
                case Keys.Home:
                    // Home and End repaint only the active objects, and only when the cursor
                    // actually moved.
                    if (diagram.MoveToFirst())
                        DrawActiveObjects();
                    break;
                case Keys.End:
                    if (diagram.MoveToLast())
                        DrawActiveObjects();
                    break;
                case Keys.PageUp:
                    // PageUp and PageDown step through StockDA's list via the setter, which
                    // reloads, redraws and raises StockChanged.
                    StockCode = StockDA.Next(stockCode, -1);
                    break;
                case Keys.PageDown:
                    StockCode = StockDA.Next(stockCode, 1);
                    break;
            }
        }

        #endregion

        #region 菜单

        /// <summary>
        /// 周期、坐标和只显示K线，其后是各图形和画线的菜单项
        /// </summary>
        private void AppendContextMenuStrip(ContextMenuStrip menu)
        {
            // Cleared first because Opening fires on every open and would otherwise stack
            // duplicate items.
            menu.Items.Clear();
            ToolStripMenuItem item = new ToolStripMenuItem("周期");
            foreach (KLineDataPeriods p in Enum.GetValues(typeof(KLineDataPeriods)))
            {
                KLineDataPeriods periods = p;
                // Checked marks the current period. Picking that period again does nothing,
                // because the setter ignores equal periods.
                item.DropDownItems.Add(new ToolStripMenuItem(KLineDataUtility.GetPeriodsSymbol(p), null, (sender, e) => Periods = periods) { Checked = p == Periods });
            }
            menu.Items.Add(item);
            item = new ToolStripMenuItem("坐标");
            foreach (CoordinateType c in Enum.GetValues(typeof(CoordinateType)))
            {
                CoordinateType coordinate = c;
                // Each handler keeps its own coordinate copy. Unlike periods, choosing the current
                // coordinate type still redraws.
                item.DropDownItems.Add(new ToolStripMenuItem(KLineDataUtility.GetCoordinateSymbol(c), null, (sender, e) =>
                {
                    diagram.CoordinateType = coordinate;
                    Draw();
                }) { Checked = c == diagram.CoordinateType });
            }
            menu.Items.Add(item);
            menu.Items.Add(new ToolStripMenuItem("只显示K线", null, (sender, e) =>
            {
                diagram.OnlyKLine = !diagram.OnlyKLine;
                Draw();
            }) { Checked = diagram.OnlyKLine });
            // Built-in items come first, then strategies and overlays, then the diagram's and
            // drawLines' own items.
            AppendStrategyAndAddonsMenu(menu);
            diagram.AppendContextMenuStrip(menu);
            drawLines.AppendContextMenuStrip(menu);
        }

        #endregion
    }
}
