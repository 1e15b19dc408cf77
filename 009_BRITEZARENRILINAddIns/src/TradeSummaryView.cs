using System.Drawing;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 成交汇总: the day's trades of a precious-metal code summed (the TradeSummary after a 20007 reply).
    /// PriceView draws it below the price table; it is not a child control.
    /// </summary>
    class TradeSummaryView
    {
        private bool visible = false;
        private TradeSummary summary = new TradeSummary();

        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public TradeSummary Summary
        {
            set { summary = value; }
        }

        /// <summary>
        /// 绘制: a title row, then two columns of name and volume: 总量 增仓, 外盘 内盘, and the eight trade
        /// types in their colours.
        /// </summary>
        public void Draw(Graphics g, RectangleF bounds, Style style)
        {
            style.DrawRectangle(bounds, style.ForeColor, g);
            string[] names = { "总量", "增仓", "外盘", "内盘", "双开", "双平", "多开", "空开", "多平", "空平", "多换", "空换" };
            float[] values = { summary.Volume, summary.NewQty, summary.OuterVolume, summary.InnerVolume, summary.DoubleOpen, summary.DoubleClose,
                summary.BullOpen, summary.BearOpen, summary.BullClose, summary.BearClose, summary.BullChange, summary.BearChange };
            Color[] colors = { style.VolumeColor, style.GetUpDownColor(summary.NewQty), style.UpColor, style.DownColor, style.DoubleOpenColor, style.DoubleCloseColor,
                style.BullOpenColor, style.BearOpenColor, style.BullCloseColor, style.BearCloseColor, style.BullChangeColor, style.BearChangeColor };
            float height = style.RowHeight, width = (bounds.Width - 10) / 2;
            style.DrawString("成交汇总", style.TitleColor, new RectangleF(bounds.X, bounds.Y + 5, bounds.Width, height), StringAlignment.Center, g);
            for (int i = 0; i < names.Length; i++)
            {
                RectangleF cell = new RectangleF(bounds.X + 5 + (i % 2) * width, bounds.Y + 5 + (i / 2 + 1) * height, width - 5, height);
                style.DrawString(names[i], style.TagColor, cell, g);
                style.DrawString(string.Format("{0:F0}", values[i]), colors[i], cell, StringAlignment.Far, g);
            }
        }
    }
}
