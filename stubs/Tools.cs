// Stand-in for the client's other tools (index toolbox, strategy centre, data load) and their tool broker.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BRITEZA.IndexCenterCore.Common;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.Entity;
using StockInfo = BRITEZA.IndexCenterCore.Common.StockInfo;

namespace BRITEZA.RENRILIN.MVC.ToolBroker
{
    /// <summary>The tools' broker; the add-ins import its namespace and call nothing of it.</summary>
    public static class ToolBroker
    {
    }
}

namespace ToolCenter.IdxManageCenter
{
    public class IdxToolCenterForm : Form
    {
        public IdxToolCenterForm()
        {
            Text = "指数工具箱";
            Controls.Add(new FormulaRenamePanel { Dock = DockStyle.Fill });
        }
    }
}

namespace DataLoad
{
    public class Form1 : Form
    {
        public Form1()
        {
            Text = "数据加载";
            Controls.Add(new Label { Text = Text, Dock = DockStyle.Fill });
        }
    }
}

namespace ToolCenter.StgyManageCenter
{
    public class BoardShowEventArgs : EventArgs
    {
        public BoardShowEventArgs(IList<StockInfo> stockList) { StockList = stockList; }
        public IList<StockInfo> StockList { get; private set; }
    }

    /// <summary>The strategy centre: the SH and SZ securities of stubs/data to tick, and a button that sends the ticked ones to a board.</summary>
    public class StgyToolCenterForm : Form
    {
        public event EventHandler<BoardShowEventArgs> ShowInStockBoard;
        readonly CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
        readonly List<StockInfo> stocks = new List<StockInfo>();

        public StgyToolCenterForm()
        {
            Text = "策略管理中心";
            StockCode first = StockDA.Next(default(StockCode), 0), code = first;
            do
            {
                if (code.Exchange == ExchangeType.SH || code.Exchange == ExchangeType.SZ)
                {
                    StockInfo si = new StockInfo { MarketType = code.Exchange == ExchangeType.SH ? MarketType.SHSE : MarketType.SZSE, StockCode = code.StockId };
                    stocks.Add(si);
                    list.Items.Add(si.MarketType + " " + si.StockCode + " " + StockDA.Get(code).Get<BRITEZA.RENRILIN.Entity.StockInfo>().Symbol);
                }
                code = StockDA.Next(code, 1);
            } while (!code.Equals(first));
            Button send = new Button { Text = "发送到板块", Dock = DockStyle.Bottom };
            send.Click += delegate
            {
                List<StockInfo> picked = new List<StockInfo>();
                for (int i = 0; i < stocks.Count; i++)
                    if (list.GetItemChecked(i))
                        picked.Add(stocks[i]);
                if (ShowInStockBoard != null)
                    ShowInStockBoard(this, new BoardShowEventArgs(picked));
            };
            Controls.Add(list);
            Controls.Add(send);
        }
    }
}
