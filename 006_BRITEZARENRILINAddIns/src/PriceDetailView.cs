/*
 * A chart add-in that shows the trade detail of one stock code through a PriceDetailDiagram. A
 * code change, whether from the linkage subscription, the StockCode property or PageUp/PageDown,
 * updates the diagram's exchange and calls Request. Request redraws and sends a binary request
 * through the injected quote service. OnResponsed decodes replies for the current code into the
 * diagram's Data and redraws, and OnDraw re-initialises the diagram with the current bounds before
 * every draw.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Entity.Interface;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.MVC.EventBroker;
using System.IO;
using BRITEZA.RENRILIN.Controls;
using System.Text;

namespace BRITEZA.RENRILIN.AddIns
{
    [AddInPart("价量明细", "行情", "wangming", "1.0", "成交价格与成交量明细", "价量明细")]
    public partial class PriceDetailView : JChart
    {
        #region 变量

        /// <summary>
        /// Starting code. Both code-changing paths compare against it, so assigning the same code
        /// again sends no request.
        /// </summary>
        StockCode stockCode = new StockCode(ExchangeType.SHSE, "600000");
        PriceDetailDiagram diagram = new PriceDetailDiagram();
        #endregion  变量

        #region 依赖组件
        IStockQuote stockQuote;
        [Dependency]
        public IStockQuote StockQuote
        {
            set { this.stockQuote = value; }
        }
        Style style;
        [Dependency]
        public Style Style
        {
            set { this.style = value; }
        }

        IAddInContainer addInContainer;
        [Dependency]
        public IAddInContainer AddInContainer
        {
            set { this.addInContainer = value; }
        }
        #endregion 依赖组件

        #region 组件发布的事件
        /// <summary>
        /// Raised only by the StockCode setter: PageUp/PageDown and direct assignment publish the
        /// new code, while codes received through SetStock are not sent back out.
        /// </summary>
        [LinkageEventPublication("切换证券代码")]
        public event EventHandler<DataEventArgs<StockCode>> StockChanged;
        #endregion 组件发布的事件

        #region 组件订阅的事件
        [LinkageEventSubscription("设置证券代码")]
        public void SetStock(object sender, DataEventArgs<StockCode> e)
        {
            if (!this.stockCode.Equals(e.Data))
            {
                this.stockCode = e.Data; // 避免事件互相激发
                // The exchange is set before Request so the next draw takes the matching branch
                // and decimal count. Data still holds the previous code's rows until a matching
                // reply replaces them.
                this.diagram.Exchange = this.stockCode.Exchange;
                Request();
            }
        }
        #endregion 组件订阅的事件

        public PriceDetailView()
        {
            InitializeComponent();
        }

        [Browsable(false)]
        [AddInParameter]
        public StockCode StockCode
        {
            get
            {
                return this.stockCode;
            }
            set
            {
                if (!this.stockCode.Equals(value))
                {
                    this.stockCode = value;
                    this.diagram.Exchange = stockCode.Exchange;
                    Request();
                    // Fires after the request has been sent, and only when the code actually
                    // changed.
                    if (StockChanged != null)
                    {
                        StockChanged(this, new DataEventArgs<StockCode>(this.stockCode));
                    }
                }
            }
        }

        #region 重载基类事件
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.Visible)
            {
                // A hidden view sent nothing, so becoming visible requests fresh data.
                Request();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Request();
        }

        void Request()
        {
            // Hidden views neither redraw nor request; OnVisibleChanged catches up.
            if (!Visible)
            {
                return;
            }

            base.Draw();

            // Codes for which StockDA returns null send no request.
            StockData sd = StockDA.Get(this.stockCode);
            if (sd != null)
            {
                if (sd.Get<StockInfo>().IsIndex)
                {
                    // For an index only minute data is requested, and OnMinuteDataResponsed
                    // answers it; the diagram draws no rows for an index.
                    this.stockQuote.RequestMinuteData(stockCode.Exchange, stockCode.StockId, 0);
                }
                else
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        if (stockCode.Exchange == ExchangeType.GZQH)
                        {
                            // The body is one exchange byte and the stock id as 12 bytes. The
                            // command 16 body adds two 4-byte integers, -1 and 50, giving 21 bytes
                            // instead of 13.
                            ms.WriteByte((byte)ExchangeType.GZQH);
                            ms.Write(UnicodeUtility.GetBytes(stockCode.StockId, 12), 0, 12);
                            stockQuote.Request(20007, ms.ToArray());
                        }
                        else
                        {
                            ms.WriteByte((byte)stockCode.Exchange);
                            ms.Write(UnicodeUtility.GetBytes(stockCode.StockId, 12), 0, 12);
                            ms.Write(BitConverter.GetBytes(-1), 0, 4);
                            ms.Write(BitConverter.GetBytes(50), 0, 4);
                            stockQuote.Request(16, ms.ToArray());
                        }
                    }
                }
            }
        }

        [EventSubscription("topic://BRITEZA.RENRILIN.Interface/StockQuote/Responsed")]
        public void OnResponsed(object sender, ResponseEventArgs<ResponseData> e)
        {
            ResponseData rd = e.Data;
           
            // Both replies start with the same 13-byte code header as the request, and a reply for
            // any other code is ignored.
            if (rd.Command == 16 && rd.Usable) // 实时行情
            {
                int offset = 0;
                ExchangeType exchange = (ExchangeType)rd.Body[offset++];
                // The 12 id bytes are decoded as UTF-16, so they hold six characters.
                string stockId = Encoding.Unicode.GetString(rd.Body, offset, 12);
                offset += 12;
                if (this.stockCode.Equals(exchange, stockId))
                {
                    // Two 4-byte integers follow the header; the second gives how many items
                    // GetObjects reads from the remaining bytes.
                    int berfore = BitConverter.ToInt32(rd.Body, offset);
                    offset += 4;
                    int after = BitConverter.ToInt32(rd.Body, offset);
                    offset += 4;
                    if (after > 0)
                    {
                        diagram.Data = BinaryUtility.GetObjects<PriceDetailItem>(rd.Body, offset, after);
                        this.Draw();
                    }
                    else
                    {
                        // An empty array rather than null, so rows from an earlier reply disappear
                        // and only the frame is drawn.
                        diagram.Data = new PriceDetailItem[0];
                        this.Draw();
                    }
                }
            }
            else if (rd.Command == 20007 && rd.Usable) // 国债行情
            {
                int offset = 0;
                ExchangeType exchange = (ExchangeType)rd.Body[offset++];
                string stockId = Encoding.Unicode.GetString(rd.Body, offset, 12);
                offset += 12;
                if (this.stockCode.Equals(exchange, stockId))
                {
                    // This reply has a single 4-byte item count after the header.
                    int after = BitConverter.ToInt32(rd.Body, offset);
                    offset += 4;
                    if (after > 0)
                    {
                        diagram.Data = BinaryUtility.GetObjects<PriceDetailItem_GZQH>(rd.Body, offset, after);
                        this.Draw();
                    }
                    else
                    {
                        diagram.Data = new PriceDetailItem_GZQH[0];
                        this.Draw();
                    }
                }
            }
        }

        [EventSubscription("topic://BRITEZA.RENRILIN.Interface/StockQuote/MinuteDataResponsed")]
        public void OnMinuteDataResponsed(object sender, ResponseEventArgs<StockItem<int>> e)
        {
            // Redraws only when the minute data is for the current code.
            if (this.stockCode.Equals(e.Data.StockCode))
            {
                this.Draw();
            }
        }
        #endregion 重载基类事件

        protected override void OnDraw(Graphics g, RectangleF bounds)
        {
            base.OnDraw(g, bounds);
            // Without the injected Style the diagram is not drawn at all.
            if (this.style == null)
                return;
            
            // Init runs on every draw, so a resize recomputes the width clamp and MaxRowNum. A
            // null StockData leaves only the frame.
            this.diagram.Init(bounds, this.style, StockDA.Get(this.stockCode));
            diagram.Draw(g);
        }

        [EventSubscription("topic://BRITEZA.RENRILIN.Interface/StockQuote/QuoteDataUpdate")]
        public void OnQuoteDataUpdate(object sender, EventArgs e)
        {
            // Every quote update re-requests, and so redraws, while the view is visible.
            Request();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            switch (e.KeyCode)
            {
                #region PageUp
                case Keys.Prior:
                    // Assigning through the property rather than the field raises StockChanged and
                    // requests the neighbouring code.
                    StockCode = StockDA.Next(stockCode, -1);
                    break;
                #endregion

                #region PageDown
                case Keys.Next:
                    StockCode = StockDA.Next(stockCode, 1);
                    break;
                #endregion

                default:
                    break;
            }
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            addInContainer.LoadDocument(VersionUtility.GetObject<string>("F1"));
        }
    }
}
