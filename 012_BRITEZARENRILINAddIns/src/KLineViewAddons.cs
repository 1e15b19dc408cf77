/*
 * Appends two submenus to the K-line context menu. 策略 toggles each engine strategy on the main
 * portion. 叠加 toggles the market-index overlay and an overlay for each other stock visited in
 * StockDA order. Checked marks are read when the menu is built, and each click changes the diagram
 * and redraws.
 */
using System.Windows.Forms;

using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.Entity;
using ToolCenter.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    public partial class KLineView
    {
        #region 菜单

        /// <summary>
        /// 策略：主图加上或去掉引擎的策略；叠加：大盘指数和其他证券叠加到主图或去掉
        /// </summary>
        private void AppendStrategyAndAddonsMenu(ContextMenuStrip menu)
        {
            KLinePortion main = diagram.Portions[0];
            ToolStripMenuItem item = new ToolStripMenuItem("策略");
            foreach (string name in Logic.GetNames(GroupType.Strategy))
            {
                // Copied so each handler keeps its own name, whatever foreach capture rules the C#
                // version in use applies.
                string strategy = name;
                item.DropDownItems.Add(new ToolStripMenuItem(strategy, null, (sender, e) =>
                {
                    if (main.ContainStrategy(strategy))
                        main.RemoveStrategy(strategy);
                    else
                        main.CalculateStrategy(strategy, diagram);
                    Draw();
                }) { Checked = main.ContainStrategy(strategy) });
            }
            menu.Items.Add(item);

            KLineAddons addons = diagram.Addons;
            item = new ToolStripMenuItem("叠加");
            item.DropDownItems.Add(new ToolStripMenuItem("大盘指数", null, (sender, e) =>
            {
                addons.SetMainIndex(stockCode, !addons.MainIndex);
                Draw();
            }) { Checked = addons.MainIndex });
            // Walks from the current code's position one step at a time until Next returns to the
            // start. Each visited code except the current one gets an item.
            StockCode first = StockDA.Next(stockCode, 0), code = first;
            do
            {
                // Copied because code changes on each pass, and the handler must keep this pass's
                // stock.
                StockCode stock = code;
                if (!stock.Equals(stockCode))
                {
                    item.DropDownItems.Add(new ToolStripMenuItem(StockDA.Get(stock).Get<StockInfo>().Symbol, null, (sender, e) =>
                    {
                        if (addons.Contains(stock))
                            addons.Remove(stock);
                        else
                            addons.Add(stock);
                        Draw();
                    }) { Checked = addons.Contains(stock) });
                }
                code = StockDA.Next(code, 1);
            } while (!code.Equals(first));
            menu.Items.Add(item);
        }

        #endregion
    }
}
