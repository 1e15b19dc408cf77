// Stand-in for the client's 信息地雷 (news mine): the server's news service (RENRILINFactory.GetNewsMine) on stubs/data/newsmine.txt, its item types and its reading window.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.Remoting
{
    public class RENRILINFactory
    {
        public NewsMine GetNewsMine() { return new NewsMine(); }
    }

    /// <summary>Announcements, news and research notes of a security up to a date; columns: code, name, title, time, guid.</summary>
    public class NewsMine
    {
        public DataTable GetGongGao(string stockId, int date, bool all) { return Items("GongGao", stockId, date); }
        public DataTable GetNews(string stockId, int date, bool all) { return Items("XinWen", stockId, date); }
        public DataTable GetDianPing(string stockId, int date, bool all) { return Items("DianPing", stockId, date); }

        static DataTable Items(string type, string stockId, int date)
        {
            DataTable t = new DataTable();
            t.Columns.Add("code");
            t.Columns.Add("name");
            t.Columns.Add("title");
            t.Columns.Add("time", typeof(DateTime));
            t.Columns.Add("guid");
            foreach (string[] r in StubData.Rows("newsmine.txt"))
            {
                DateTime time = DateTime.ParseExact(r[2], "yyyyMMddHHmm", CultureInfo.InvariantCulture);
                if (r[0] == type && r[1] == stockId && int.Parse(r[2].Substring(0, 8)) <= date)
                    t.Rows.Add(r[1], r[5], r[3], time, r[4]);
            }
            return t;
        }
    }
}

namespace BRITEZA.RENRILIN.Client.Common
{
    public enum ClassicNewsMineType { GongGao, XinWen, YanBao }

    public class ClassicNewsMine
    {
        public string StockID, StockName, Title, PDateTime, Guid;
        public int PDate, PTime;
        public ClassicNewsMineType Type;
    }

    public class ClassicNewsMineList
    {
        public string StockID, StockName;
        public List<ClassicNewsMine> ClassicNewsMines = new List<ClassicNewsMine>();
    }

    /// <summary>Which kinds of items the chart shows; SwitchClicked when one is switched.</summary>
    public static class ClassicNewsMineManage
    {
        public static bool KGongGaoOpen = true, KXinWenOpen = true, KDianPingOpen = true;
        public static event EventHandler SwitchClicked;

        /// <summary>Shows (open) or hides a kind of items, as the reading window's switches do.</summary>
        public static void Switch(ClassicNewsMineType type, bool open)
        {
            if (type == ClassicNewsMineType.GongGao)
                KGongGaoOpen = open;
            else if (type == ClassicNewsMineType.XinWen)
                KXinWenOpen = open;
            else
                KDianPingOpen = open;
            if (SwitchClicked != null)
                SwitchClicked(null, EventArgs.Empty);
        }
    }

    /// <summary>The items of a security, the one of guid chosen.</summary>
    public class NewsMineView : Form
    {
        public NewsMineView(ClassicNewsMineList list, string guid, string stockId, StockData sd)
        {
            Text = "信息地雷 " + list.StockName;
            Width = 420;
            Height = 300;
            ListBox box = new ListBox { Dock = DockStyle.Fill };
            foreach (ClassicNewsMine m in list.ClassicNewsMines)
            {
                int i = box.Items.Add(m.PDateTime + " " + m.Title);
                if (m.Guid == guid)
                    box.SelectedIndex = i;
            }
            Controls.Add(box);
            // The switches of the kinds of items that the charts mark.
            FlowLayoutPanel switches = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 28 };
            string[] kinds = { "公告", "新闻", "研报" };
            bool[] open = { ClassicNewsMineManage.KGongGaoOpen, ClassicNewsMineManage.KXinWenOpen, ClassicNewsMineManage.KDianPingOpen };
            for (int i = 0; i < kinds.Length; i++)
            {
                ClassicNewsMineType type = (ClassicNewsMineType)i;
                CheckBox check = new CheckBox { Text = kinds[i], Checked = open[i], AutoSize = true };
                check.CheckedChanged += delegate { ClassicNewsMineManage.Switch(type, check.Checked); };
                switches.Controls.Add(check);
            }
            Controls.Add(switches);
        }
    }
}
