/*
 * Shows twelve stock rankings for one exchange in a single panel. Request sends the ranking
 * command to the injected quote service. OnResponsed parses the binary reply into a Rank array
 * indexed by RankType, and OnDraw passes that array, with the caption and exchange, to a
 * RankDiagram. Requests go out on load, on each quote data update and whenever Exchange is set.
 * Arrow keys and clicks move a focus cell through MoveFocus, which clamps it and redraws; Enter or
 * a double-click publishes the focused stock to linked views.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.Controls;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Entity.Interface;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.MVC.EventBroker;

namespace BRITEZA.RENRILIN.AddIns
{
    [AddInPart("综合排名", "行情", "wangming", "1.0", "涨幅、跌幅、成交额、成交量、振幅、换手、涨速、委比等十二个排名", "综合排名")]
    public partial class RankPanel : JChart
    {
        #region 变量
        /// <summary>
        /// 综合排名的请求命令。包体是交易所一字节和 12 字节的空代码；应答在其后依次是十二个排名，
        /// 每个为 [类型:int32][个数:int32]，再是每个证券的 [代码:12 字节][最新价:float][数值:float]。
        /// </summary>
        const int RankCommand = 90012;
        /// <summary>
        /// 未设交易所时为 None：应答中的代码按首位数字归入深圳或上海。
        /// </summary>
        ExchangeType exchange = ExchangeType.None;
        string caption = "综合排名";
        /// <summary>
        /// Keeps the focus ranking and row between draws; OnDraw re-initialises its layout with the
        /// current ranks on every draw.
        /// </summary>
        RankDiagram diagram = new RankDiagram();
        /// <summary>
        /// 按 RankType 的值排列的十二个排名；应答到达之前是空的排名。
        /// </summary>
        Rank[] ranks = EmptyRanks();
        #endregion 变量

        #region 依赖组件
        /// <summary>
        /// Null until injected; before then Request returns without sending anything.
        /// </summary>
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
        #endregion 依赖组件

        #region 组件发布的事件
        [LinkageEventPublication("切换证券代码")]
        public event EventHandler<DataEventArgs<StockCode>> StockChanged;
        #endregion 组件发布的事件

        #region 参数
        [Browsable(false)]
        [AddInParameter]
        public ExchangeType Exchange
        {
            get { return exchange; }
            // Requests again even when the value is unchanged. The ranks already shown stay until
            // a reply for the new exchange arrives, because OnResponsed ignores replies for other
            // exchanges.
            set
            {
                exchange = value;
                Request();
            }
        }

        [Browsable(false)]
        [AddInParameter]
        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                Draw();
            }
        }
        #endregion 参数

        #region 请求与应答
        void Request()
        {
            if (stockQuote == null)
                return;
            // Byte 0 carries the exchange, and the remaining 12 bytes stay zero as the empty code.
            byte[] body = new byte[13];
            body[0] = (byte)exchange;
            stockQuote.Request(RankCommand, body);
        }

        [EventSubscription("topic://BRITEZA.RENRILIN.Interface/StockQuote/Responsed")]
        public void OnResponsed(object sender, ResponseEventArgs<ResponseData> e)
        {
            ResponseData rd = e.Data;
            // 每个应答都到达每个面板，只取本交易所的排名。
            if (rd.Command != RankCommand || !rd.Usable || (ExchangeType)rd.Body[0] != exchange)
                return;
            // Starts from empty ranks. If the reply repeats a type, the later copy wins and the
            // slot of the missing type stays empty.
            Rank[] list = EmptyRanks();
            // Skips the 13 request bytes echoed at the start of the body, before the first ranking
            // header.
            int offset = 13;
            for (int n = 0; n < list.Length; n++)
            {
                RankType type = (RankType)BitConverter.ToInt32(rd.Body, offset);
                // Each ranking has an 8-byte header followed by 20 bytes per item. A first ranking
                // with 10 items therefore has its items at 21..220 and the next header at 221.
                RankItem[] items = new RankItem[BitConverter.ToInt32(rd.Body, offset + 4)];
                offset += 8;
                for (int i = 0; i < items.Length; i++, offset += 20)
                {
                    // Encoding.Unicode reads the 12 bytes as six UTF-16 characters; shorter codes
                    // lose their trailing NULs.
                    items[i] = new RankItem(Encoding.Unicode.GetString(rd.Body, offset, 12).TrimEnd('\0'), BitConverter.ToSingle(rd.Body, offset + 12), BitConverter.ToSingle(rd.Body, offset + 16));
                }
                // A type outside 1..12 throws IndexOutOfRangeException here, and a body that is
                // too short throws from BitConverter. In either case ranks keeps its old value,
                // because it is only replaced below.
                list[(int)type - 1] = new Rank(type, items);
            }
            // Swaps in the whole array with one assignment, so a draw never sees a half-parsed
            // reply.
            ranks = list;
            // Re-clamps the current focus against the new item counts, which also redraws.
            MoveFocus(diagram.FocusModule, diagram.FocusRow);
        }

        [EventSubscription("topic://BRITEZA.RENRILIN.Interface/StockQuote/QuoteDataUpdate")]
        public void OnQuoteDataUpdate(object sender, EventArgs e)
        {
            Request();
        }

        /// <summary>
        /// Slot i holds type i + 1, the same mapping OnResponsed uses when it stores each ranking
        /// at (int)type - 1.
        /// </summary>
        static Rank[] EmptyRanks()
        {
            Rank[] list = new Rank[12];
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = new Rank((RankType)(i + 1), new RankItem[0]);
            }
            return list;
        }
        #endregion 请求与应答

        #region 重载基类事件
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // If StockQuote is not injected yet, nothing is sent until the next quote data update
            // or the next Exchange change.
            Request();
        }

        protected override void OnDraw(Graphics g, RectangleF bounds)
        {
            base.OnDraw(g, bounds);
            if (this.style == null)
                return;
            diagram.Exchange = exchange;
            diagram.Caption = caption;
            diagram.Init(bounds, style, ranks);
            diagram.Draw(g);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Returning true sends the arrows and Enter to OnKeyDown instead of letting them act
            // as dialog navigation keys.
            switch (keyData)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                case Keys.Enter:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Up and Down move the row, and Left and Right move the ranking. MoveFocus clamps, so
            // a move past an edge stays at the edge rather than wrapping.
            switch (e.KeyCode)
            {
                case Keys.Up:
                    MoveFocus(diagram.FocusModule, diagram.FocusRow - 1);
                    break;
                case Keys.Down:
                    MoveFocus(diagram.FocusModule, diagram.FocusRow + 1);
                    break;
                case Keys.Left:
                    MoveFocus(diagram.FocusModule - 1, diagram.FocusRow);
                    break;
                case Keys.Right:
                    MoveFocus(diagram.FocusModule + 1, diagram.FocusRow);
                    break;
                case Keys.Enter:
                    SendFocusStock();
                    break;
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // The diagram hit-tests the click and sets its focus; MoveFocus then clamps that focus
            // and redraws.
            diagram.OnMouseClick(e.X, e.Y, ClientRectangle);
            MoveFocus(diagram.FocusModule, diagram.FocusRow);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            SendFocusStock();
        }
        #endregion 重载基类事件

        /// <summary>
        /// 焦点排名限于 1..12，焦点行限于该排名画出的行数（有行情数据的证券），然后重画（重画时记下焦点证券）。
        /// </summary>
        void MoveFocus(int module, int row)
        {
            diagram.FocusModule = Math.Max(1, Math.Min(module, ranks.Length));
            // Rows counts only items with a non-empty code that StockDA knows. With 10 items of
            // which 2 are unknown, rows is 8 and row 9 is clamped to 8. With no rows, FocusRow
            // still ends at 1.
            int rows = ranks[diagram.FocusModule - 1].Items.Count(i => !string.IsNullOrEmpty(i.StockId) && StockDA.Get(diagram.GetStockCode(i.StockId)) != null);
            diagram.FocusRow = Math.Max(1, Math.Min(row, rows));
            Draw();
        }

        /// <summary>
        /// 焦点证券发给联动的视图，焦点排名成为它们翻页（PageUp/PageDown）的证券列表。
        /// </summary>
        void SendFocusStock()
        {
            StockCode sc = diagram.GetFocusStockCode();
            if (sc.IsEmpty)
                return;
            diagram.ResetStockList();
            if (StockChanged != null)
            {
                StockChanged(this, new DataEventArgs<StockCode>(sc));
            }
        }
    }
}
