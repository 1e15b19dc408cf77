/*
 * A chart add-in that hosts a ChipDiagram and redraws it when the stock code, the bar status or
 * visibility changes. The code can be set by the StockCode property, by a linkage subscription, or
 * by PageUp/PageDown; only the property path publishes StockChanged. SetXYStatus hands the bars
 * and status to the diagram when they belong to the current code. Each paint re-initializes the
 * diagram with the current bounds, style and code, and index securities get a blank frame.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Controls;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.IoC;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 筹码分布图
    /// </summary>
    [AddInPart("筹码分布", "行情", "JRJC", "1.0", "筹码分析\n即成本分析。基于流通盘是固定的,无论流通筹码在盘中怎样分布，累计量必然等于总流通盘。", "筹码分布")]
    public partial class ChipView : JChart
    {

        private Entity.Style style;
        /// <summary>
        /// Starts on the fixed code 600000 of ExchangeType.SH until another code is set.
        /// </summary>
        private Entity.StockCode stockCode = new BRITEZA.RENRILIN.Entity.StockCode(BRITEZA.RENRILIN.Entity.ExchangeType.SH, "600000");


        /// <summary>
        /// A single diagram is reused, so it keeps the last bars and status between paints.
        /// </summary>
        private ChipDiagram diagram = new ChipDiagram();

        public ChipView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 依赖属性
        /// </summary>
        [Dependency]
        public Entity.Style Style
        {
            // Injected by the container; OnDraw draws nothing until it is set.
            set { this.style = value; }
        }

        /// <summary>
        /// Backing delegate for the StockChanged accessors, raised only from the StockCode setter.
        /// </summary>
        private event EventHandler<DataEventArgs<StockCode>> StockChangedEvent;

        [LinkageEventPublication("切换证券代码")]
        public event EventHandler<DataEventArgs<StockCode>> StockChanged
        {
            add { StockChangedEvent += value; }
            remove { StockChangedEvent -= value; }
        }

        [LinkageEventSubscription("设置证券代码")]
        public void SetStock(object sender, DataEventArgs<StockCode> e)
        {
            // Writes the field rather than the StockCode property, so a code received from a
            // linked view is drawn but StockChanged is not raised.
            if (!stockCode.Equals(e.Data))
            {
                stockCode = e.Data;
                Draw();
            }
        }

        [AddInParameter]
        [System.ComponentModel.Browsable(false)]
        public StockCode StockCode
        {
             get { return this.stockCode; }
             set 
             {
                 // An unchanged code causes neither a redraw nor an event; otherwise the redraw
                 // happens before subscribers are told.
                 if (!stockCode.Equals(value))
                 {
                     stockCode = value;
                     Draw();
                     if (StockChangedEvent != null)
                     {
                         StockChangedEvent(this, new DataEventArgs<Entity.StockCode>(stockCode));
                     }
                 }
             }
        }

        // 设置 Current End - index  给筹码分布图使用
        [LinkageEventSubscription("设置XY状态")]
        public void SetXYStatus(object sender, DataEventArgs<KLineEntity> e)
        {
            StockItem<KLineData[]> kLinesItem = e.Data.Data;
            StockCode sCode = kLinesItem.StockCode;

            // Bar data for any other code is ignored, and the diagram keeps whatever it held
            // before.
            if (sCode.Equals(this.stockCode))
            {
                Entity.StockData stockData = Client.Common.StockDA.Get(stockCode);
                Entity.StockInfo stock = stockData.Get<Entity.StockInfo>();
                if (stock.IsIndex)
                    return;
                diagram.XYStatus = e.Data.XYStatus;

                diagram.kLineData = e.Data.Data;
                diagram.stockData = stockData;
                Draw();
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Redraws on becoming visible, since OnDraw returns early while hidden.
            if (this.Visible)
            {
                Draw();
            }
        }

        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="g"></param>
        /// <param name="bounds"></param>
        protected override void OnDraw(Graphics g, RectangleF bounds)
        {
            base.OnDraw(g, bounds);

            if (!Visible)
            {
                return;
            }

            if (style == null)
                return;

            if (style == null)
                return;
            // Index securities get only the cleared background and frame, matching what
            // ChipDiagram.Draw would leave.
            Entity.StockData stockData = Client.Common.StockDA.Get(stockCode);
            Entity.StockInfo stock = stockData.Get<Entity.StockInfo>();
            if (stock.IsIndex)
            {
                g.Clear(style.BackColor);
                style.DrawRectangle(bounds, style.ForeColor, g);
                return;
            }
            // Init runs on every paint, so the diagram follows resizes and style changes.
            diagram.Init(bounds, style,stockCode);
            diagram.Draw(g);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // PageUp and PageDown step one code back or forward through StockDA.Next, going
            // through the property so the change is published.
            switch (e.KeyCode)
            {
                case Keys.Prior:
                    this.StockCode = Client.Common.StockDA.Next(stockCode, -1);
                    break;
                case Keys.Next:
                    this.StockCode = Client.Common.StockDA.Next(stockCode, 1);
                    break;
                default:
                    break;
            }

        }

    }

}
