/*
 * Puts the trade-detail table on screen as a chart add-in and keeps it current by polling the
 * quote service. Its dependencies are set through [Dependency] properties. A code change arrives
 * from the linkage event, the StockCode property or PageUp/PageDown. Each change replaces the
 * diagram's code, which empties its rows, then sets the poll interval and sends a request.
 * Responses for commands 9 and 21006 are parsed, checked against the current code and passed to
 * the diagram's Data, then redrawn. OnDraw hands the current bounds to the diagram and records how
 * many rows fit, and the next request asks for that many.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;


using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Entity.Interface;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.MVC.EventBroker;
using BRITEZA.RENRILIN.Remoting;
using BRITEZA.RENRILIN.Controls;

using BRITEZA.RENRILIN.Client.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    [AddInPart("成交明细", "行情", "JRJC", "1.0", "成交明细\n成交明细列表中的买盘/卖盘：“买盘”表示以比市价低的价格进行委托买入，并正在排队的量，代表外盘；“卖盘”表示以比市价高的价格进行委托卖出，并正在排队的量，代表内盘；\u3000“主动成交”：以卖一价向上成交为外盘；以买一价向下成交为内盘。即：场外资金进场接盘为“外”；场内资金外逃为“内”；\n\n注意：跌停版价成交一律计入外盘；涨停版价成交计入内盘。", "成交明细")]
    public class TradeDetailView : JChart
    {
        public TradeDetailView()
        {
            InitializeComponent();
        }

        #region Member Variables

        /// <summary>
        /// Created enabled at 1000 ms; OnLoad and each code change then reset its interval.
        /// </summary>
        Timer timer;

        IRemoting remoting;
        IStockQuote stockQuote;
        Style style;

        IAddInContainer addInContainer;

        TradeDetailDiagram diagram = new TradeDetailDiagram();

        /// <summary>
        /// Rows asked for in each request, recomputed on every OnDraw from the visible height.
        /// </summary>
        int maxRowCount = 10;
        /// <summary>
        /// SH market info fetched on each tick; its Closed flag stops polling.
        /// </summary>
        private MarketInfo mi_sh;
        #endregion
        #region Dispose

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: a 1-second timer that starts enabled, double buffering and a minimum
        /// width of 200.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Interval = 1000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // TradeDetailView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.DoubleBuffered = true;
            this.MinimumSize = new System.Drawing.Size(200, 0);
            this.Name = "TradeDetailView";
            this.Size = new System.Drawing.Size(300, 500);
            this.ResumeLayout(false);
        }
        #endregion

        #region Remoting

        /// <summary>
        /// Set by the container; RequestData and OnResponsed do not check these for null, so they
        /// need injection before loading.
        /// </summary>
        [Dependency]
        public IRemoting Remoting
        {
            set { remoting = value; }
        }

        #endregion

        #region StockQuote

        [Dependency]
        public IStockQuote StockQuote
        {
            set { stockQuote = value; }
        }
        #endregion

        #region Style

        [Dependency]
        public Style Style
        {
            set { style = value; }
        }
        #endregion

        #region AddInContainer
        [Dependency]
        public IAddInContainer AddInContainer
        {
            set { addInContainer = value; }
        }
        #endregion

        #region 当前证券变化事件
        /// <summary>
        /// 当证券改变是引发此事件
        /// </summary>
        [LinkageEventPublication("切换证券代码")]
        public event EventHandler<DataEventArgs<StockCode>> StockChanged;
        #endregion
        #region 切换证券

        /// <summary>
        /// Handles the incoming linkage event; unlike the StockCode setter it does not raise
        /// StockChanged, and an equal code is ignored.
        /// </summary>
        [LinkageEventSubscription("设置证券代码")]
        public void SetStock(object sender, DataEventArgs<StockCode> e)
        {
            StockCode source = diagram.StockCode;
            if (!source.Equals(e.Data))
            {
                diagram.StockCode = e.Data;
                source = diagram.StockCode;
                // GZQH codes are polled every 500 ms and everything else every 3000 ms, which
                // replaces the Level1 setting from OnLoad.
                if (source.Exchange == ExchangeType.GZQH) timer.Interval = 500;
                else timer.Interval = 3000;
                Request();
            }
        }
        #endregion

        #region StockCode
        /// <summary>
        /// 级联代码
        /// 
        /// 格式：交易所:证券代码
        /// 如上证A股:600000
        /// 系统自动定制
        /// </summary>
        [AddInParameter]
        [Browsable(false)]
        public StockCode StockCode
        {
            get { return diagram.StockCode; }
            set
            {
                StockCode source = diagram.StockCode;
                // Same change sequence as SetStock, plus a StockChanged publication carrying the
                // new code.
                if (!source.Equals(value))
                {
                    diagram.StockCode = value;
                    source = diagram.StockCode;
                    if (source.Exchange == ExchangeType.GZQH) timer.Interval = 500;
                    else timer.Interval = 3000;
                    Request();
                    if (StockChanged != null)
                    {
                        StockChanged(this, new DataEventArgs<StockCode>(diagram.StockCode));
                    }
                }
            }
        }
        #endregion
        #region Method

        #region Override
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                Request();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Level1 users poll every 3 seconds; other levels keep the designer interval until a
            // code change resets it.
            if (remoting.Identity.Right.DataLevel == UserDataLevel.Level1) timer.Interval = 3000;
            Request();
        }
        #endregion

        #region Private
        /// <summary>
        /// 请求成交明细
        /// </summary>
        private void Request()
        {
            // Redraws with what is already held before asking for fresh data, so the table is not
            // blank while the request is pending.
            if (!Visible) return;
            Draw();

            RequestData();
        }

        private void RequestData()
        {
            if (!Visible) return;
            StockData sd = StockDA.Get(StockCode);
            if (sd == null) return;

            // Index stocks ask for minute data instead; the diagram draws that from StockData when
            // OnMinuteDataResponsed triggers a redraw.
            if (sd.Get<StockInfo>().IsIndex)
            {
                stockQuote.RequestMinuteData(StockCode.Exchange, StockCode.StockId, 0);
                return;
            }

            // Request body: exchange byte, 12-byte stock id, int32 -1, then int32 row count, 21
            // bytes in the machine's byte order; the two branches differ only in command number.
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                if (StockCode.Exchange == ExchangeType.GZQH)
                {
                    stream.WriteByte((byte)StockCode.Exchange);
                    stream.Write(UnicodeUtility.GetBytes(StockCode.StockId, 12), 0, 12);
                    stream.Write(BitConverter.GetBytes(-1), 0, 4);
                    stream.Write(BitConverter.GetBytes(maxRowCount), 0, 4);
                    stockQuote.Request(21006, stream.ToArray());
                }
                else
                {
                    stream.WriteByte((byte)StockCode.Exchange);
                    stream.Write(UnicodeUtility.GetBytes(StockCode.StockId, 12), 0, 12);
                    stream.Write(BitConverter.GetBytes(-1), 0, 4);
                    stream.Write(BitConverter.GetBytes(maxRowCount), 0, 4);
                    stockQuote.Request(9, stream.ToArray());
                }
            }
        }
        #endregion

        #region Event Handle
        [EventSubscription(StockQuoteTopicNames.Responsed)]
        public void OnResponsed(object sender, ResponseEventArgs<ResponseData> e)
        {
            ResponseData info = e.Data;
            // Unusable or empty command-9 responses are ignored and the old rows stay on screen.
            if (info.Command == 9 && info.Usable)
            {
                if (info.Body.Length > 0)
                {
                    int startIndex = 0;
                    ExchangeType et = (ExchangeType)(info.Body[startIndex]);
                    startIndex += 1;
                    // The 12-byte code field is decoded as UTF-16, six characters, and responses
                    // for any other code are dropped.
                    string code = System.Text.Encoding.Unicode.GetString(info.Body, startIndex, 12);
                    startIndex += 12;
                    if (StockCode.Equals(et, code))
                    {
                        // Skips the int32 after the code; the count is at offset 17 and the items
                        // start at offset 21.
                        startIndex += 4;
                        int count = BitConverter.ToInt32(info.Body, startIndex);
                        startIndex += 4;
                        if (count > 0)
                        {
                            diagram.Data = BinaryUtility.GetObjects<TradeDetailItem>(info.Body, startIndex, count);
                            Draw();
                        }
                        else
                        {
                            diagram.Data = new TradeDetailItem[0];
                            Draw();
                        }
                    }
                }
            }
            else if (info.Command == 21006)
            {
                // An unusable 21006 response clears the table and redraws at once, without
                // checking which code it was for.
                if (!info.Usable)
                {
                    diagram.Data = new TradeDetailItem_GZQH[0];
                    Draw();
                    return;
                }
                if (info.Body.Length > 0)
                {
                    int startIndex = 0;
                    ExchangeType et = (ExchangeType)(info.Body[startIndex]);
                    startIndex += 1;
                    string code = System.Text.Encoding.Unicode.GetString(info.Body, startIndex, 12);
                    startIndex += 12;
                    if (StockCode.Equals(et, code))
                    {
                        int firstIndex = BitConverter.ToInt32(info.Body, startIndex);
                        startIndex += 4;
                        int count = BitConverter.ToInt32(info.Body, startIndex);
                        startIndex += 4;
                        if (count > 0)
                        {
                            diagram.Data = BinaryUtility.GetObjects<TradeDetailItem_GZQH>(info.Body, startIndex, count);
                            Draw();
                        }
                        else
                        {
                            diagram.Data = new TradeDetailItem_GZQH[0];
                            Draw();
                        }
                    }
                }
            }
        }
        #endregion
        #region Event Handler
        /// <summary>
        /// Only redraws; the minute data itself is read through StockDA when the diagram draws.
        /// </summary>
        [EventSubscription(StockQuoteTopicNames.MinuteDataResponsed)]
        public void OnMinuteDataResponsed(object sender, ResponseEventArgs<StockItem<int>> e)
        {
            if (StockCode.Equals(e.Data.StockCode))
            {
                Draw();
            }
        }

        protected override void OnDraw(Graphics g, RectangleF bounds)
        {
            base.OnDraw(g, bounds);
            // Nothing is drawn until Style has been injected.
            if (style == null) return;
            diagram.Init(bounds, style, StockDA.Get(StockCode));
            // Rows that fit, e.g. 500 px height over 20 px rows gives 25, used by the next
            // request; this uses the unclamped height, as the diagram does.
            maxRowCount = (int)(bounds.Height / style.RowHeight);
            diagram.Draw(g);
        }


        #region Chart Operation

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            switch (e.KeyCode)
            {
                case Keys.PageUp:
                    // Steps to the previous or next code through the property setter, so a request
                    // and StockChanged follow.
                    StockCode = StockDA.Next(StockCode, -1);
                    break;
                case Keys.PageDown:
                    StockCode = StockDA.Next(StockCode, 1);
                    break;
            }
        }

        #endregion

        #region 添加F1快捷帮助功能
        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            // Double-click opens a document through the add-in container, using the value
            // VersionUtility returns for "F1".
            addInContainer.LoadDocument(VersionUtility.GetObject<string>("F1"));
        }
        #endregion

        private void timer_Tick(object sender, EventArgs e)
        {
            mi_sh = StockDA.Get(ExchangeType.SH);
            // Polling stops while the SH market is closed; a tick only requests data and does not
            // redraw first.
            if (mi_sh.Closed) return;
            RequestData();

        }
        #endregion
        #endregion
    }
}
