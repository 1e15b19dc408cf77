/*
 * Shows an instrument's code and name as two stacked yellow labels, code on top. Init rebuilds
 * both labels on every call, so the host calls it again whenever the instrument changes; InitStyle
 * only sets the background.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.AddIns
{
    public partial class NavLogo : UserControl
    {
        public NavLogo()
        {
            InitializeComponent();
        }

        public void InitStyle(Style style)
        {
            BackColor = style.BackColor;
        }

        public void Init(string securityId, string securityName)
        {            
            Label[] navStockDatas = new Label[2];

            // Each Dispose also removes the child from Controls, so the loop runs until no label
            // from an earlier Init is left.
            while (tableLayoutPanelLogo.Controls.Count > 0)
                tableLayoutPanelLogo.Controls[0].Dispose();
            tableLayoutPanelLogo.Controls.Clear();

            // Index 0 gets securityId and index 1 securityName; adding them in that order puts the
            // code in the top row and the name below.
            for (int i = 0; i < 2; i++)
            {
                navStockDatas[i] = new Label();
                navStockDatas[i].ForeColor = Color.Yellow;
                navStockDatas[i].TextAlign = ContentAlignment.MiddleCenter;
                navStockDatas[i].Dock = DockStyle.Fill;
                if (i == 0)
                {
                    navStockDatas[i].Text = securityId;
                }
                if (i == 1)
                {
                    navStockDatas[i].Text = securityName;
                }
                tableLayoutPanelLogo.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
                tableLayoutPanelLogo.Controls.Add(navStockDatas[i]);
            }
        }
    }
}
