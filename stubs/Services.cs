// Stand-in for the client's services: the quote service's connection (IStockQuote), login (IBusiness) and the user (IRemoting).
using System;
using System.Linq;
using System.Windows.Forms;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Entity.Interface;
using BRITEZA.RENRILIN.MVC.EventBroker;

namespace BRITEZA.RENRILIN.Entity.Interface
{
    public interface IStockQuote
    {
        bool IsAuthenicated { get; }
        void Disconnect();
        void Request(int command, byte[] body);
        void RequestMinuteData(ExchangeType exchange, string stockId, int start);
    }

    public interface IBusiness
    {
        void Login();
        void CommunicationSetting();
    }
}

namespace BRITEZA.RENRILIN.Remoting
{
    public interface IRemoting
    {
        Identity Identity { get; }
        RENRILINFactory RENRILINFactory { get; }
    }

    public class Identity
    {
        public string UserID;
        public string UserName;
        public Right Right;
    }

    public class Right
    {
        public UserDataLevel DataLevel;
    }

    public enum UserDataLevel { Level1 = 1, Level2 = 2 }

    /// <summary>The signed-in user: the row of stubs/data/users.txt named by STUB_USER, else the first.</summary>
    public class Remoting : IRemoting
    {
        public Remoting()
        {
            string wanted = Environment.GetEnvironmentVariable("STUB_USER");
            string[] row = StubData.Rows("users.txt").FirstOrDefault(r => string.IsNullOrEmpty(wanted) || r[0] == wanted);
            Identity = new Identity { UserID = row[0], UserName = row[1], Right = new Right { DataLevel = (UserDataLevel)Enum.Parse(typeof(UserDataLevel), row[2]) } };
        }

        public Identity Identity { get; private set; }
        public RENRILINFactory RENRILINFactory { get; } = new RENRILINFactory();
    }
}

namespace BRITEZA.RENRILIN.Client.Common
{
    /// <summary>The quote service; connecting is in-process, the answers come from stubs/data (QuoteService.cs).</summary>
    public partial class StockQuoteService : IStockQuote
    {
        public const string Topic = "topic://BRITEZA.RENRILIN.Interface/StockQuote/";
        readonly EventHub broker;

        public StockQuoteService(EventHub broker)
        {
            this.broker = broker;
            // Choosing another server drops the connection; the client logs in again to the new one.
            XTrendConfig.StockQuoteServerChanged += (s, e) =>
            {
                if (IsAuthenicated)
                {
                    IsAuthenicated = false;
                    broker.Publish(Topic + "Disconnected2", this, EventArgs.Empty);
                }
            };
        }

        public bool IsAuthenicated { get; private set; }

        public void Connect()
        {
            IsAuthenicated = true;
            broker.Publish(Topic + "Authenicated", this, EventArgs.Empty);
            broker.Publish(StockQuoteTopicNames.QuoteDataUpdate, this, EventArgs.Empty);
        }

        public void Disconnect()
        {
            IsAuthenicated = false;
            broker.Publish(Topic + "Disconnected", this, EventArgs.Empty);
        }
    }

    /// <summary>Login connects the quote service; the communication setting is a plain dialog of the servers.</summary>
    public class Business : IBusiness
    {
        readonly StockQuoteService stockQuote;

        public Business(StockQuoteService stockQuote) { this.stockQuote = stockQuote; }

        public void Login()
        {
            if (!stockQuote.IsAuthenicated)
                stockQuote.Connect();
        }

        public void CommunicationSetting()
        {
            using (Form f = new Form { Text = "通讯设置", Width = 320, Height = 200, StartPosition = FormStartPosition.CenterParent })
            {
                ListBox list = new ListBox { Dock = DockStyle.Fill };
                foreach (StockQuoteServerItem item in StockQuote.Server.Item)
                    list.Items.Add(string.Format("{0}({1}:{2})", item.Name, item.Host, item.Port));
                list.SelectedItem = XTrendConfig.StockQuoteServerName;
                Button ok = new Button { Text = "确定", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                f.Controls.Add(list);
                f.Controls.Add(ok);
                f.AcceptButton = ok;
                if (f.ShowDialog() == DialogResult.OK && list.SelectedItem != null)
                    XTrendConfig.StockQuoteServerName = (string)list.SelectedItem;
            }
        }
    }
}
