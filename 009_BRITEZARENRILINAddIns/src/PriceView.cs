/*
 * Shows a price-volume breakdown for the current security. Request asks the injected quote service
 * for it, and OnResponsed parses the binary reply into rows sorted by descending price and passes
 * them to a PriceDetailDiagram. For the gzh exchange a different command is sent, and its reply
 * also carries a TradeSummary that is drawn in a 200-pixel band at the bottom. The diagram's
 * Count, StartIndex, EndIndex and CurrentIndex are shared with the scroll bar Value. After each
 * data change OnDataChanged recomputes them and then Draw repaints. Index securities go through
 * RequestMinuteData instead, and they refresh when the minute-data topic is published.
 */
using System;
using System.ComponentModel;
using System.Text;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Entity.Interface;
using BRITEZA.RENRILIN.Controls;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using BRITEZA.RENRILIN.MVC.EventBroker;
using System.Runtime.InteropServices;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.IoC;

namespace BRITEZA.RENRILIN.AddIns
{
    [AddInPart("F1价量明细", "行情", "JRJC", "1.0", "", "价量明细")]
    public partial class PriceView : JChart
    {
        /// <summary>
        /// Set through the injected StockQuote property. Request calls it whenever the control is
        /// visible, so it must be injected before the control loads or is shown.
        /// </summary>
        private IStockQuote stockQuote;
        /// <summary>
        /// Injected drawing style. Until it is set, OnDraw only toggles child visibility and paints
        /// nothing. The mouse-click handler reads its RowHeight.
        /// </summary>
        private Style style;
        /// <summary>
        /// Holds the rows, their Count, and the StartIndex, EndIndex and CurrentIndex window that
        /// the scroll bar, keys, wheel and clicks all move.
        /// </summary>
        private PriceDetailDiagram diagram = new PriceDetailDiagram();
        /// <summary>
        /// Row count at the previous OnDataChanged. If the count changes while the window ended on
        /// the old last row (EndIndex == preCount - 1), StartIndex moves forward by the number of
        /// added rows and CurrentIndex goes to the bottom visible row. For example, preCount 40,
        /// Count 45 and StartIndex 20 give StartIndex 25.
        /// </summary>
        private int preCount = 0;

        public PriceView()
        {
            // Creates the scroll bar and the trade summary view and hooks Scroll, MouseWheel and
            // MouseClick. Only the scroll bar is added to Controls; the summary view is painted
            // from OnDraw.
            InitializeComponent();
        }

        /// <summary>
        /// 数据有变化
        /// </summary>
        private void OnDataChanged()
        {
            //设置滚动条
            int rowCount = diagram.Count - diagram.MaxRowNum;
            // rowCount is the number of rows that do not fit. Count 50 with MaxRowNum 20 gives 30,
            // so Maximum is 30 and the thumb covers first-row indexes 0 to 30.
            if (rowCount > 0)
            {
                // Invoke runs the update synchronously on the thread that owns the scroll bar's
                // handle, whichever thread called OnDataChanged.
                this.vScrollBarPrice.Invoke(new MethodInvoker(() =>
                {
                    this.vScrollBarPrice.Visible = true;
                    this.vScrollBarPrice.Maximum = rowCount;
                }));
            }
            else
            {
                this.vScrollBarPrice.Invoke(new MethodInvoker(() =>
                {
                    this.vScrollBarPrice.Visible = false;
                }));
            }
            // Puts the thumb where the visible window is. With Maximum 30, Count 50 and EndIndex
            // 39, Value = 30 - (50 - 39 - 1) = 20. Also set on the scroll bar's own thread.
            this.vScrollBarPrice.Invoke(new MethodInvoker(() =>
            {
                if (diagram.StartIndex == 0)
                {
                    vScrollBarPrice.Value = 0;
                }
                else
                {
                    //滚动条跳转到最新
                    vScrollBarPrice.Value = vScrollBarPrice.Maximum - (diagram.Count - diagram.EndIndex - 1);
                }
            }));
            //如果显示的数据是最新的
            if (diagram.Count != preCount && diagram.EndIndex == (preCount - 1))
            {
                //添加滚动量
                diagram.StartIndex = diagram.StartIndex + (diagram.Count - preCount);

                //光标滚轴到底部
                diagram.CurrentIndex = diagram.StartIndex + (diagram.MaxRowNum) - 1;
            }
            //当前修改数据量
            preCount = diagram.Count;
        }

        /// <summary>
        /// 行情服务
        /// </summary>
        [Dependency]
        public IStockQuote StockQuote
        {
            set { this.stockQuote = value; }
        }

        /// <summary>
        /// 样式
        /// </summary>
        [Dependency]
        public Style Style
        {
            set { this.style = value; }
        }

        /// <summary>
        /// 股票代码改变事件
        /// </summary>
        [BRITEZA.RENRILIN.AddIn.LinkageEventPublication("切换证券代码")]
        public event EventHandler<DataEventArgs<StockCode>> StockChanged;

        /// <summary>
        /// 响应股票改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [LinkageEventSubscription("设置证券代码")]
        public void SetStock(object sender, DataEventArgs<StockCode> e)
        {
            // A code equal to the current one does nothing, so repeated linkage events do not
            // resend the request.
            if (!this.stockCode.Equals(e.Data))
            {
                this.stockCode = e.Data;
                // The exchange is pushed to the diagram before the reset and redraw below.
                diagram.Exchange = this.stockCode.Exchange;

                // Old rows are dropped, with their scroll bar, and IsFirstLoad is set before the new
                // request goes out.
                diagram.Data = null;
                diagram.IsFirstLoad=true;
                diagram.Count = 0;
                OnDataChanged();
                this.Draw();
                // Unlike the StockCode setter, this path never raises StockChanged, so a code
                // received through the linkage is not published back.
                Request();
            }
        }

        /// <summary>
        /// Starts with a fixed non-null code so the first Equals call and Request have a value to
        /// work with.
        /// </summary>
        private StockCode stockCode = new StockCode(ExchangeType.sh, "600000");

        /// <summary>
        /// 当前分析的证券代码
        /// </summary>
        [AddInParameter]
        [Browsable(false)]
        public StockCode StockCode
        {
            get
            {
                return this.stockCode;
            }
            set
            {
                // Same reset as SetStock. StockChanged is raised with the new code only after the
                // request has gone out, and a value equal to the current one raises nothing.
                if (!this.stockCode.Equals(value))
                {
                    this.stockCode = value;
                    diagram.Exchange = this.stockCode.Exchange;
                    diagram.Data = null;
                    diagram.IsFirstLoad = true;
                    diagram.Count = 0;
                    OnDataChanged();
                    this.Draw();
                    Request();
                    if (this.StockChanged != null)
                    {
                        this.StockChanged(this, new DataEventArgs<StockCode>(this.stockCode));
                    }
                }
            }
        }

        /// <summary>
        /// Request sends nothing while hidden, so becoming visible triggers the fetch for a code
        /// that changed while the control was hidden.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.Visible)
            {
                Request();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // A zero width or height skips layout entirely.
            if (this.Width != 0 && this.Height != 0)
            {
                // Keeps the 17-pixel scroll bar against the right edge of the client area.
                vScrollBarPrice.Location = new Point(this.ClientSize.Width - 17, 0);
                //设置滚动条
                if (diagram != null && vScrollBarPrice != null)
                {
                    // Same visibility and Maximum rule as OnDataChanged, but set directly because
                    // size events arrive on the UI thread. Value is not adjusted here.
                    int rowCount = diagram.Count - diagram.MaxRowNum;
                    if (rowCount > 0)
                    {
                        vScrollBarPrice.Visible = true;
                        vScrollBarPrice.Maximum = rowCount;
                    }
                    else
                    {
                        vScrollBarPrice.Visible = false;
                    }
                }
                this.Draw();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Request();
        }

        protected override void OnDraw(Graphics g, RectangleF bounds)
        {
            base.OnDraw(g, bounds);
            //贵金属现货
            if (this.stockCode.Exchange == ExchangeType.gzh)
            {
                if (!this.tradeSummaryView.Visible)
                    this.tradeSummaryView.Visible = true;
                if (vScrollBarPrice.Visible)
                    vScrollBarPrice.Size = new Size(17, this.ClientSize.Height - 200);
            }
            //非贵金属现货
            else
            {
                if (tradeSummaryView.Visible)
                    tradeSummaryView.Visible = false;
                if (vScrollBarPrice.Visible)
                    vScrollBarPrice.Size = new Size(17, this.ClientSize.Height);
            }

            // Visibility is settled before this return, so the layout is right even before a style
            // is injected.
            if (style == null)
                return;
            RectangleF diagramBounds = bounds;

            // The diagram loses the 200-pixel band when the summary is shown. Bounds 500 high give
            // a 300-high diagram, and the band takes the last 200. Init is called on every paint
            // with these bounds, the style and the stock's StockData.
            if (tradeSummaryView.Visible)
                diagramBounds.Height -= 200;

            //绘制价量分布
            diagram.Init(diagramBounds, style, StockDA.Get(this.stockCode));
            diagram.Draw(g);

            //绘制成交汇总
            if (tradeSummaryView.Visible)
            {
                // The band is the last 200 pixels of bounds, matching the height taken from
                // diagramBounds.
                RectangleF tradeSumBounds = new RectangleF(bounds.Left, bounds.Bottom - 200
                    , bounds.Width, 200);
                this.tradeSummaryView.Draw(g, tradeSumBounds, style);

            }

        }

        /// <summary>
        /// 发送请求
        /// </summary>
        private void Request()
        {
            // Hidden controls send nothing; OnVisibleChanged sends the request once the control is
            // shown.
            if (!this.Visible)
            {
                return;
            }
            else
            {
                StockData sd = StockDA.Get(this.stockCode);
                // With no StockData for the code, nothing is requested.
                if (sd != null)
                {
                    // Index securities are fetched with RequestMinuteData, last argument 0. Their
                    // reply comes through OnMinuteDataResponsed, not OnResponsed.
                    if (sd.Get<StockInfo>().IsIndex)
                    {
                        //请求价量明细
                        this.stockQuote.RequestMinuteData(this.stockCode.Exchange, this.stockCode.StockId, 0);
                    }
                    else
                    {
                        //请求价量明细
                        MemoryStream ms = new MemoryStream();
                        try
                        {
                            //贵金属现货
                            if (stockCode.Exchange == ExchangeType.gzh)
                            {
                                // gzh uses command 20007 with just these 13 bytes.
                                ms.WriteByte((byte)ExchangeType.gzh);
                                ms.Write(UnicodeUtility.GetBytes(this.stockCode.StockId, 12), 0, 12);
                                this.stockQuote.Request(20007, ms.ToArray());
                            }
                            else
                            {
                                // Other exchanges use command 90016, with two 4-byte ints after
                                // the 13-byte header, 21 bytes in all.
                                ms.WriteByte((byte)this.stockCode.Exchange);
                                ms.Write(UnicodeUtility.GetBytes(this.stockCode.StockId, 12), 0, 12);
                                ms.Write(BitConverter.GetBytes((int)-1), 0, 4);
                                ms.Write(BitConverter.GetBytes((int)100000), 0, 4);
                                this.stockQuote.Request(90016, ms.ToArray());
                            }

                        }
                        finally
                        {
                            // The stream is disposed in finally, so it is released even if the
                            // quote service throws.
                            if (ms != null)
                                ms.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 请求响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [EventSubscription("topic://BRITEZA.RENRILIN.Interface/StockQuote/Responsed")]
        public void OnResponsed(object sender, ResponseEventArgs<ResponseData> e)
        {
            // Both commands start with the same header: the exchange byte at offset 0 and a
            // 12-byte UTF-16 id (6 characters) at offsets 1 to 12. Replies for any code other than
            // the current one are ignored.
            ResponseData data = e.Data;
            //当前从头读数数据
            int bodyIndex = 0;
            //价量明细数据
            if (data.Command == 90016)
            {
                //数据不可用，没有数据；（数据改变：设置数据滚动条，更新游标，更新绘画）
                if (!data.Usable)
                {
                    // An unusable reply empties the list and redraws, so rows from an earlier code
                    // do not stay on screen.
                    diagram.Data = new PriceDetailItem[0];
                    diagram.Count = 0;
                    //数据改变：设置数据滚动条，更新游标，更新绘画
                    OnDataChanged();
                    this.Draw();
                    return;
                }
                ExchangeType exchange = (ExchangeType)data.Body[bodyIndex];
                bodyIndex += 1;
                string stockId = (Encoding.Unicode.GetString(data.Body, bodyIndex, 12));
                bodyIndex += 12;
                if (this.stockCode.Equals(exchange, stockId))
                {
                    //跳过起始索引
                    bodyIndex += 4;
                    // After the header and the skipped 4-byte start index, the item count sits at
                    // offset 17 and the items start at offset 21.
                    int sum = BitConverter.ToInt32(data.Body, bodyIndex);
                    bodyIndex += 4;
                    //如果有数据
                    if (sum > 0)
                    {
                        PriceDetailItem[] items = BinaryUtility.GetObjects<PriceDetailItem>(data.Body, bodyIndex, sum);
                        // The comparer negates the price comparison, so prices 10.5, 10.2 and 10.8
                        // sort to 10.8, 10.5, 10.2. Equal prices compare as 0, and Array.Sort is
                        // unstable, so they keep no fixed order.
                        Array.Sort(items, delegate(PriceDetailItem p1, PriceDetailItem p2)
                        {
                            int result = p1.Price.CompareTo(p2.Price);

                            if (result != 0)
                            {
                                //从大到小
                                return -result;
                            }
                            else
                            {
                                return p1.Price.CompareTo(p2.Price);
                            }
                        });
                        // Data and Count are set before OnDataChanged, which compares Count with
                        // preCount to move the window.
                        diagram.Data = items;
                        diagram.Count = items.Length;
                        //数据改变：设置数据滚动条，更新游标，更新绘画
                        OnDataChanged();
                        this.Draw();
                    }
                    else
                    {
                        diagram.Data = new PriceDetailItem[0];
                        diagram.Count = 0;
                        //数据改变：设置数据滚动条，更新游标，更新绘画
                        OnDataChanged();
                        this.Draw();
                    }
                }
            }
            else if (data.Command == 20007)//贵金属
            {
                //数据不可用，没有数据；（数据改变：设置数据滚动条，更新游标，更新绘画）
                if (!data.Usable)
                {
                    // Clearing the gzh view also resets the summary band to an empty TradeSummary.
                    diagram.Data = new PriceDetailItem_GZQH[0];
                    tradeSummaryView.Summary = new TradeSummary();
                    diagram.Count = 0;
                    //数据改变：设置数据滚动条，更新游标，更新绘画
                    OnDataChanged();
                    this.Draw();
                    return;
                }

                ExchangeType exchange = (ExchangeType)data.Body[bodyIndex];
                bodyIndex += 1;
                string stockId = (Encoding.Unicode.GetString(data.Body, bodyIndex, 12));
                bodyIndex += 12;

                if (StockCode.Equals(exchange, stockId))
                {
                    // This reply has no start-index field, so the count is read as unsigned at
                    // offset 13 and the items start at offset 17. Convert.ToInt32 throws
                    // OverflowException for a count above int.MaxValue.
                    int sum = Convert.ToInt32(BitConverter.ToUInt32(data.Body, bodyIndex));
                    bodyIndex += 4;
                    if (sum > 0)
                    {
                        PriceDetailItem_GZQH[] items = BinaryUtility.GetObjects<PriceDetailItem_GZQH>(data.Body, bodyIndex, sum);
                        Array.Sort(items, delegate(PriceDetailItem_GZQH p1, PriceDetailItem_GZQH p2)
                        {
                            int result = p1.Price.CompareTo(p2.Price);

                            if (result != 0)
                            {
                                //从大到小
                                return -result;
                            }
                            else
                            {
                                return p1.Price.CompareTo(p2.Price);
                            }
                        });
                        diagram.Data = items;
                        diagram.Count = items.Length;
                    }
                    else
                    {
                        diagram.Data = new PriceDetailItem_GZQH[0];
                        diagram.Count = 0;
                    }

                    //期货价量信息
                    bodyIndex += sum * Marshal.SizeOf(typeof(PriceDetailItem_GZQH));

                    // The TradeSummary follows the items, so the offset moves past sum *
                    // Marshal.SizeOf(PriceDetailItem_GZQH) bytes. With 3 items of size S it is
                    // read at 17 + 3S, and at 17 when sum is 0.
                    TradeSummary tradeSummary = BinaryUtility.GetObject<TradeSummary>(data.Body, bodyIndex);

                    // Rows and summary are both replaced before the single OnDataChanged and
                    // redraw.
                    tradeSummaryView.Summary = tradeSummary;
                    //数据改变：设置数据滚动条，更新游标，更新绘画
                    OnDataChanged();
                    this.Draw();
                }
            }
        }

        /// <summary>
        /// 分时数据响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [EventSubscription("topic://BRITEZA.RENRILIN.Interface/StockQuote/MinuteDataResponsed")]
        public void OnMinuteDataResponsed(object sender, ResponseEventArgs<StockItem<int>> e)
        {
            // Refreshes only for the current code. Rows are not set here; OnDraw passes the
            // stock's StockData to diagram.Init on each paint.
            if (this.stockCode.Equals(e.Data.StockCode))
            {
                //数据改变：设置数据滚动条，更新游标，更新绘画
                OnDataChanged();
                this.Draw();
            }
        }

        /// <summary>
        /// 数据更新响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [EventSubscription("topic://BRITEZA.RENRILIN.Interface/StockQuote/QuoteDataUpdate")]
        public void OnQuoteDataUpdate(object sender, EventArgs e)
        {
            //数据改变：设置数据滚动条，更新游标，更新绘画
            OnDataChanged();
            //请求新的数据
            Request();
        }

        //数据滚动条
        private void vScrollBarPrice_Scroll(object sender, ScrollEventArgs e)
        {
            //当数据大于一屏并且滚动滚动条的在有效显示范围
            if (diagram.MaxRowNum < diagram.Count && vScrollBarPrice.Value >= 0
                && vScrollBarPrice.Value <= (diagram.Count - diagram.MaxRowNum))
            {
                //设置第一个显示的行号
                diagram.StartIndex = vScrollBarPrice.Value;
                // Keeps the last page full: with Count 50 and MaxRowNum 20, the first visible row
                // never goes past 30.
                if (diagram.StartIndex + diagram.MaxRowNum >= diagram.Count)
                {
                    diagram.StartIndex = diagram.Count - diagram.MaxRowNum;
                }
                this.Draw();
            }
        }

        //方向键判断
        protected override bool IsInputKey(Keys keyData)
        {
            // Up and Down are claimed as input keys so they reach OnKeyDown instead of moving
            // focus to another control.
            switch (keyData)
            {
                case Keys.Up:
                    return true;
                case Keys.Down:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }

        //鼠标键盘偏移方向判断
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Up:
                    // Moves the cursor up one row, stopping at 0. If the cursor leaves the top of
                    // the window, the scroll bar Value is set to its index and StartIndex copies
                    // it, so the cursor row becomes the first visible row.
                    diagram.CurrentIndex--;
                    if (diagram.CurrentIndex < 0)
                    {
                        diagram.CurrentIndex = 0;
                    }
                    if (diagram.CurrentIndex < diagram.StartIndex)
                    {
                        vScrollBarPrice.Value = diagram.CurrentIndex;
                        diagram.StartIndex = vScrollBarPrice.Value;
                    }
                    this.Draw();
                    break;
                case Keys.Down:
                    // Down stops at Count - 1. When the cursor passes EndIndex, the window scrolls
                    // one row by bumping the scroll bar Value, and StartIndex copies that Value so
                    // both stay equal.
                    diagram.CurrentIndex++;
                    if (diagram.CurrentIndex > (diagram.Count - 1))
                    {
                        diagram.CurrentIndex = diagram.Count - 1;
                    }
                    if (diagram.CurrentIndex > diagram.EndIndex)
                    {
                        vScrollBarPrice.Value++;
                        diagram.StartIndex = vScrollBarPrice.Value;
                    }
                    this.Draw();
                    break;
                case Keys.PageUp:
                    // Page Up moves back MaxRowNum rows, clamped at 0, and puts the cursor on the
                    // new first row. With 20 rows per page, StartIndex 25 goes to 5 and StartIndex
                    // 10 goes to 0.
                    if (diagram.StartIndex != 0)
                    {
                        diagram.StartIndex -= diagram.MaxRowNum;
                        if (diagram.StartIndex < 0)
                        {
                            diagram.StartIndex = 0;
                        }
                        vScrollBarPrice.Value = diagram.StartIndex;
                        diagram.CurrentIndex = diagram.StartIndex;
                        this.Draw();
                    }
                    break;
                case Keys.PageDown:
                    // Page Down scrolls only when rows overflow and the last row is not yet shown.
                    // With Count 50 and MaxRowNum 20, StartIndex 20 becomes 40, which is clamped
                    // to 30.
                    if (diagram.Count > diagram.MaxRowNum && diagram.EndIndex != (diagram.Count - 1))
                    {
                        diagram.StartIndex += diagram.MaxRowNum;
                        if (diagram.StartIndex > (diagram.Count - diagram.MaxRowNum))
                        {
                            diagram.StartIndex = diagram.Count - diagram.MaxRowNum;
                        }
                        vScrollBarPrice.Value = diagram.StartIndex;
                    }
                    // The cursor goes to the last visible row, or to the last row if the window
                    // reaches the end. In that example 30 + 20 >= 50, so CurrentIndex is 49. This
                    // line runs even when no scroll happened.
                    diagram.CurrentIndex = (diagram.StartIndex + diagram.MaxRowNum) >= diagram.Count ? diagram.Count - 1 : diagram.StartIndex + diagram.MaxRowNum - 1;
                    this.Draw();
                    break;
                // Left and Right are accepted but do nothing.
                case Keys.Left:
                    break;
                case Keys.Right:
                    break;
            }
        }

        //鼠标滚动事件
        private void panel1_MouseWheel(object sender, MouseEventArgs e)
        {
            // A negative Delta (wheel turned toward the user) scrolls down one row and a positive
            // one scrolls up one row, whatever Delta's size. StartIndex copies the scroll bar
            // Value.
            if (e.Delta < 0)//下滚动
            {
                vScrollBarPrice.Value++;
                diagram.StartIndex = vScrollBarPrice.Value;
                this.Draw();
            }
            if (e.Delta > 0)//上滚动
            {
                vScrollBarPrice.Value--;
                diagram.StartIndex = vScrollBarPrice.Value;
                this.Draw();
            }
        }

        private void panel1_MouseClick(object sender, MouseEventArgs e)
        {
            //如果是左键，光标位置，变前景色
            if (e.Button == MouseButtons.Left)
            {
                // The clickable area starts below one header row and a 5-pixel margin, and is as
                // tall as the rows currently shown.
                int displayRow = diagram.EndIndex - diagram.StartIndex + 1;
                RectangleF area = new RectangleF(0, 5 + style.RowHeight, base.Bounds.Width, displayRow * style.RowHeight);
                // The row is found by integer division. With RowHeight 20 and a click at Y 68, (68
                // - 20 - 5) / 20 = 2, so the cursor goes to StartIndex + 2.
                if (area.Contains(new PointF(e.X, e.Y)))
                {
                    //计算光标位置
                    int res = (e.Y - style.RowHeight - 5) / style.RowHeight;
                    diagram.CurrentIndex = diagram.StartIndex + res;
                    this.Draw();
                }
            }
        }
    }
}
