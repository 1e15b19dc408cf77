/*
 * Shows a row of clickable titles, one per IndexRecord, in a one-row table, and tracks which title
 * is selected. Init rebuilds the labels and selects the first one without raising OnTitleClick.
 * Clicks and OnTitleKeyDown go through Select, which highlights first and then raises the event.
 * InitStyle only changes the colours that later SetIndex calls paint, so labels already painted
 * keep their colours until the selection changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.XTrend.Core;

namespace BRITEZA.RENRILIN.AddIns
{
    public partial class TitleLogo : UserControl
    {
        /// <summary>
        /// 选中标题时引发(点击标题或按键切换分类)
        /// </summary>
        public event System.EventHandler OnTitleClick;

        private Label[] titles = new Label[0];
        private int index = -1;
        private Color hotColor = Color.FromArgb(0, 0, 128);

        public TitleLogo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 选中的标题序号,没有标题时小于0
        /// </summary>
        public int Index
        {
            get { return index; }
        }

        public void InitStyle(Style style)
        {
            BackColor = style.BackColor;
            hotColor = style.HotColor;
        }

        public void Init(int count, IndexRecord[] records)
        {
            // Clears the old labels and column styles first, so repeated Init calls do not stack
            // columns.
            Clear();
            // records must hold at least count entries.
            titles = new Label[count];
            tableLayoutPanelTitle.ColumnCount = count;
            for (int i = 0; i < count; i++)
            {
                // Gives each column an equal percent share, for example 25 each for four titles.
                tableLayoutPanelTitle.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F / count));
                titles[i] = new Label();
                titles[i].ForeColor = Color.Yellow;
                titles[i].TextAlign = ContentAlignment.MiddleCenter;
                titles[i].Dock = DockStyle.Fill;
                titles[i].Text = records[i].Title;
                // The click handler reads its position from Tag rather than from i. All handlers
                // would share i, and it ends at count.
                titles[i].Tag = i;
                titles[i].Click += delegate(object sender, EventArgs args)
                {
                    Select((int)((Label)sender).Tag);
                };
                tableLayoutPanelTitle.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
                tableLayoutPanelTitle.Controls.Add(titles[i], i, 0);
            }
            // Uses SetIndex rather than Select, so building the titles raises no OnTitleClick.
            SetIndex(count > 0 ? 0 : -1);
        }

        public void Clear()
        {
            tableLayoutPanelTitle.Controls.Clear();
            tableLayoutPanelTitle.ColumnStyles.Clear();
            titles = new Label[0];
            index = -1;
        }

        /// <summary>
        /// 退格键/←到上一分类,空格键/→到下一分类(到头后从另一头开始)
        /// </summary>
        public void OnTitleKeyDown(KeyEventArgs e)
        {
            // Without titles nothing happens, which also keeps the modulo below from dividing by
            // zero.
            if (titles.Length == 0)
            {
                return;
            }
            if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Left)
            {
                // With four titles, index 0 gives (0 - 1 + 4) % 4 = 3, which wraps to the last
                // title.
                Select((index - 1 + titles.Length) % titles.Length);
            }
            else if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Right)
            {
                // With four titles, index 3 gives 0.
                Select((index + 1) % titles.Length);
            }
        }

        private void Select(int i)
        {
            SetIndex(i);
            // Raised after SetIndex, so handlers read the new Index.
            if (OnTitleClick != null)
            {
                OnTitleClick(this, EventArgs.Empty);
            }
        }

        private void SetIndex(int i)
        {
            index = i;
            for (int j = 0; j < titles.Length; j++)
            {
                titles[j].BackColor = j == index ? hotColor : Color.Transparent;
                titles[j].ForeColor = j == index ? Color.White : Color.Yellow;
            }
        }
    }
}
