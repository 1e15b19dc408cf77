using System.Drawing;
using System.Windows.Forms;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 指标标签：在右下角(时间标尺右侧)显示当前区域的指标名称，随区域选择和尺寸改变而更新
    /// </summary>
    internal class KLineIndexLabel
    {
        private KLineView chart;
        private KLineDiagram diagram;
        private Label label = new Label();

        public KLineIndexLabel(KLineView chart, KLineDiagram diagram)
        {
            this.chart = chart;
            this.diagram = diagram;
            label.BackColor = Color.Black;
            label.ForeColor = Color.Silver;
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.AutoEllipsis = true;
            chart.Controls.Add(label);
            chart.MouseClick += (sender, e) => Update();
            chart.Resize += (sender, e) => Update();
        }

        private void Update()
        {
            label.Bounds = new Rectangle(chart.ClientSize.Width - 60, chart.ClientSize.Height - 20, 60, 20);
            label.Text = diagram.Portions.CurrentItem.IdxName;
        }
    }
}
