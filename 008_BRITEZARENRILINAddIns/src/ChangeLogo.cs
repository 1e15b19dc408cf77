/*
 * A two-row strip whose top label shows a given name followed by ▲ and whose bottom label shows
 * another name followed by ▼. Clicking a label raises UpChangedStocks or DownChangedStocks with
 * that label as sender, so the host reacts to the click while this control only displays the
 * names. The host calls Init again to rebuild the labels whenever the names change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.AddIns
{
    public partial class ChangeLogo : UserControl
    {
        public event System.EventHandler UpChangedStocks;
        public event System.EventHandler DownChangedStocks;

        public ChangeLogo()
        {
            InitializeComponent();
        }

        public void InitStyle(Style style)
        {
            BackColor = style.BackColor;
        }

        public void Init(string up,string down)
        {
            // Disposing a child also takes it out of Controls, so the loop shrinks the collection
            // until it is empty and no label from an earlier Init is left behind.
            while (tableLPChangeStocks.Controls.Count > 0)
                tableLPChangeStocks.Controls[0].Dispose();
            tableLPChangeStocks.Controls.Clear();
            Label lbUpStockName = new Label();
            lbUpStockName.ForeColor = Color.Yellow;
            lbUpStockName.TextAlign = ContentAlignment.MiddleCenter;
            lbUpStockName.Dock = DockStyle.Fill;
            lbUpStockName.Text = string.Format("{0}{1}", up, "▲");
            // The handler checks for subscribers each time it runs, so a click with no subscriber
            // does nothing.
            lbUpStockName.Click += delegate(object sender,EventArgs args)
            {
                if (null != UpChangedStocks)
                {
                    UpChangedStocks(sender, args);
                }
            };


            Label lbDownStockName = new Label();
            lbDownStockName.ForeColor = Color.Yellow;
            lbDownStockName.TextAlign = ContentAlignment.MiddleCenter;
            lbDownStockName.Dock = DockStyle.Fill;
            lbDownStockName.Text = string.Format("{0}{1}", down, "▼");
            lbDownStockName.Click += delegate(object sender, EventArgs args)
            {
                if (null != DownChangedStocks)
                {
                    DownChangedStocks(sender, args);
                }
            };           

            tableLPChangeStocks.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
            // Adding order decides placement: with one column, the first label goes into the top
            // row and the second into the bottom row.
            tableLPChangeStocks.Controls.Add(lbUpStockName);
            tableLPChangeStocks.Controls.Add(lbDownStockName);
        }
    }
}
