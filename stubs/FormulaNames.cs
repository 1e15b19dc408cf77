// Stand-in for the formula engine's lists of formulas and the index toolbox's renaming of them (which raises IndexUpdate), and for the securities' ex-rights items (stubs/data/bonus.txt).
using System;
using System.Windows.Forms;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.Entity;
using ToolCenter.Common;

namespace BRITEZA.RENRILIN.Client.Common
{
    public static partial class Logic
    {
        // By group (KLine, Strategy): the built-in formulas and the names they go by now.
        static readonly string[][] formulas = { new[] { "MA", "VOL", "MACD", "决策生命线" }, new[] { "均线金叉" } };
        static readonly string[][] names = { (string[])formulas[0].Clone(), (string[])formulas[1].Clone() };

        /// <summary>The names of the indicators (KLine) or strategies (Strategy) the engine knows.</summary>
        public static string[] GetNames(GroupType group)
        {
            return (string[])names[(int)group].Clone();
        }

        /// <summary>The built-in formula that a name computes; null for a name the engine doesn't know.</summary>
        static string Formula(GroupType group, string name)
        {
            int i = Array.IndexOf(names[(int)group], name);
            return i < 0 ? null : formulas[(int)group][i];
        }

        /// <summary>Gives a formula a new name, as the index toolbox saves it, and tells the charts.</summary>
        public static void Rename(GroupType group, string oldName, string newName)
        {
            int i = Array.IndexOf(names[(int)group], oldName);
            if (i < 0 || string.IsNullOrEmpty(newName) || Formula(group, newName) != null)
                return;
            names[(int)group][i] = newName;
            IndexUpdateUtility.Update(new IndexUpdateEventArgs { UpdateType = group, IndexOldName = oldName, IndexNewName = newName });
        }
    }

    public static partial class StockDA
    {
        /// <summary>A security's ex-rights items by ex-date (stubs/data/bonus.txt); null when it has none.</summary>
        static StockBonus Bonus(StockCode code)
        {
            StockBonus sb = new StockBonus();
            foreach (string[] r in StubData.Rows("bonus.txt"))
            {
                if (StockCode.Parse(r[0] + ":" + r[1]).Equals(code))
                    sb.Items.Add(new StockBonusItem { ExDate = int.Parse(r[2]), Bonus = Float(r[3]), HandselRatio = Float(r[4]), ConvertRatio = Float(r[5]), MixPrice = Float(r[6]), MixRatio = Float(r[7]) });
            }
            sb.Items.Sort((a, b) => a.ExDate.CompareTo(b.ExDate));
            return sb.Items.Count > 0 ? sb : null;
        }
    }
}

namespace ToolCenter.IdxManageCenter
{
    /// <summary>The index toolbox's formula list: pick an indicator or strategy, type its new name, 改名.</summary>
    class FormulaRenamePanel : Panel
    {
        readonly ListBox list = new ListBox { Dock = DockStyle.Fill };
        readonly TextBox name = new TextBox { Dock = DockStyle.Bottom };

        public FormulaRenamePanel()
        {
            Button rename = new Button { Text = "改名", Dock = DockStyle.Bottom };
            rename.Click += delegate
            {
                string[] item = list.SelectedItem == null ? null : ((string)list.SelectedItem).Split(new[] { ' ' }, 2);
                if (item != null)
                    Logic.Rename(item[0] == "指标" ? GroupType.KLine : GroupType.Strategy, item[1], name.Text.Trim());
                Fill();
            };
            Controls.Add(list);
            Controls.Add(name);
            Controls.Add(rename);
            Fill();
        }

        void Fill()
        {
            list.Items.Clear();
            foreach (string n in Logic.GetNames(GroupType.KLine))
                list.Items.Add("指标 " + n);
            foreach (string n in Logic.GetNames(GroupType.Strategy))
                list.Items.Add("策略 " + n);
        }
    }
}
