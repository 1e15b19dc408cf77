/*
 * A dialog form that lists a security's bonus and rights records in a details ListView, one row
 * per item in bonus.Items. It preselects the row at the position FindIndex returns for tradeDate.
 */
using System.Windows.Forms;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 复权记录：证券的权息变动资料，选中交易日所在的一项
    /// </summary>
    public class BonusView : Form
    {
        public BonusView(StockBonus bonus, StockInfo info, int tradeDate)
        {
            Text = string.Format("复权记录 {0}[{1}]", info.Symbol, info.StockId);
            Width = 520;
            Height = 300;
            StartPosition = FormStartPosition.CenterParent;
            // HideSelection false keeps the preselected row highlighted while the list does not
            // have focus.
            ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
            foreach (string column in new string[] { "除权日", "派息(每股)", "送股(每10股)", "转增(每10股)", "配股价", "配股(每10股)" })
            {
                list.Columns.Add(column, 80);
            }
            int selected = bonus.FindIndex(tradeDate);
            for (int i = 0; i < bonus.Items.Count; i++)
            {
                StockBonusItem item = bonus.Items[i];
                // Marks only the row whose position equals selected; a value that matches no
                // position leaves every row unselected.
                list.Items.Add(new ListViewItem(new string[] { item.ExDate.ToString(), item.Bonus.ToString(), item.HandselRatio.ToString(), item.ConvertRatio.ToString(), item.MixPrice.ToString(), item.MixRatio.ToString() }) { Selected = i == selected });
            }
            Controls.Add(list);
        }
    }
}
