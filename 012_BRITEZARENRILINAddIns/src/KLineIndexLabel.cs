/*
 * Keeps a row of labels, one per K-line indicator name from Logic, along the bottom-right of a
 * KLineView, with the current portion's indicator shown in white. Update re-reads the names and
 * lays the labels out again on each click, resize and indicator update. Clicking a label runs
 * SetIndex, which recalculates the current portion with that indicator, saves the portions and
 * redraws.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BRITEZA.RENRILIN.Client.Common;
using ToolCenter.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 指标标签：右下角(时间标尺右端)一排引擎所知指标的标签，当前区域的指标高亮；
    /// 点击标签为当前区域换指标(主图只换主图指标)，并保存各区域的指标供下次启动
    /// </summary>
    internal class KLineIndexLabel
    {
        private KLineView chart;
        private KLineDiagram diagram;
        private List<Label> labels = new List<Label>();

        public KLineIndexLabel(KLineView chart, KLineDiagram diagram)
        {
            this.chart = chart;
            this.diagram = diagram;
            chart.MouseClick += (sender, e) => Update();
            chart.Resize += (sender, e) => Update();
            // 指标改名后标签随之改名，图形关闭后不再跟随
            System.EventHandler<IndexUpdateEventArgs> update = (sender, e) => Update();
            IndexUpdateUtility.IndexUpdate += update;
            // IndexUpdate is reached through the type, so the handler is removed on dispose to
            // stop updates to a closed chart.
            chart.Disposed += (sender, e) => IndexUpdateUtility.IndexUpdate -= update;
        }

        private void Update()
        {
            string[] names = Logic.GetNames(GroupType.KLine);
            // Labels are only ever added; surplus ones are hidden below rather than removed.
            while (labels.Count < names.Length)
            {
                Label label = new Label { BackColor = Color.Black, TextAlign = ContentAlignment.MiddleCenter, AutoSize = false };
                // label is declared inside the loop, so each handler reads its own label's Text at
                // click time, after Update has renamed it.
                label.Click += (sender, e) => SetIndex(label.Text);
                labels.Add(label);
                chart.Controls.Add(label);
            }
            int right = chart.ClientSize.Width;
            // Lays the labels out right to left. With a 600-pixel width and a last name measuring
            // 40, that label spans 552..600 and the next one ends at 552.
            for (int i = labels.Count - 1; i >= 0; i--)
            {
                Label label = labels[i];
                label.Visible = i < names.Length;
                if (!label.Visible)
                    continue;
                label.Text = names[i];
                int width = TextRenderer.MeasureText(names[i], label.Font).Width + 8;
                right -= width;
                label.Bounds = new Rectangle(right, chart.ClientSize.Height - 20, width, 20);
                label.ForeColor = names[i] == diagram.Portions.CurrentItem.IdxName ? Color.White : Color.Gray;
            }
        }

        private void SetIndex(string name)
        {
            KLinePortion portion = diagram.Portions.CurrentItem;
            BRITEZA.CoreManagement.IndexInfo info = Logic.SimpleIndexManager.GetIndexInfo(name);
            // Unknown names are ignored. The main portion, index 0, accepts only indicators
            // flagged MainImage or MainImageAddIn.
            if (info == null || (portion == diagram.Portions[0] && !info.MainImage && !info.MainImageAddIn))
                return;
            // Portions are saved and redrawn only when the calculation succeeds; Update runs
            // either way to refresh the highlight.
            if (portion.CalculateIdx(name, diagram))
            {
                PortionsUtility.Save(diagram.Portions);
                chart.Draw();
                chart.DrawTier();
            }
            Update();
        }
    }
}
