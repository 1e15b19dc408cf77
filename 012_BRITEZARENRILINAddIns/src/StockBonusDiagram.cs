/*
 * Marks ex-rights dates on a K-line chart and switches its price adjustment mode. bonusIndex holds
 * both the mode and its anchor: 0 means none, a positive value means forward and a negative value
 * means backward adjustment, and GetKLineData hands it to KLineDataUtility to build the bars that
 * are drawn. Init flags the bars that carry a bonus item, and DrawElement paints a triangle on
 * each flagged bar and adds it to path. The mouse handlers hit-test path to show an owner-drawn
 * tooltip and a menu that anchors the adjustment at a marker. Mode changes from Ctrl keys or menus
 * go through SetBonusIndex, which calls initData and saves the mode in DataConfig.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Client.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    internal class StockBonusDiagram : ISpecialDiagram
    {
        /// <summary>
        /// One flag per bar of kd, true where an ex-date falls. It stays null for index instruments
        /// or when there are no bars or no bonus items, which also turns off the tip text and the
        /// menu.
        /// </summary>
        private bool[] flagItems = null;
        /// <summary>
        /// Outlines of every marker drawn since the last Reset; this is the hit area for hover,
        /// tooltip and click.
        /// </summary>
        private System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
        private KLineData[] kd = null;
        private StockData sd = null;
        private XYStatus xyStatus = null;

        private int bonusIndex = 0;

        /// <summary>
        /// Cursor position when the tooltip was first shown; reset to empty when the cursor leaves
        /// the markers.
        /// </summary>
        private Point p = Point.Empty;
        private ToolTip toolTip;

        /// <summary>
        /// Derived from the sign of bonusIndex. Setting the mode already in force does nothing, so
        /// an anchored index such as 7 survives a repeated Forwords. Otherwise Forwords stores
        /// int.MaxValue, which marks every bar as adjusted, and Backwords stores -1, which does the
        /// same from bar 0 onward.
        /// </summary>
        public BonusStatus Status
        {
            get
            {
                if (bonusIndex > 0)
                {
                    return BonusStatus.Forwords;
                }
                else if (bonusIndex < 0)
                {
                    return BonusStatus.Backwords;
                }
                return BonusStatus.None;
            }
            set
            {
                if (value != this.Status)
                {
                    switch (value)
                    {
                        case BonusStatus.None:
                            SetBonusIndex(0);
                            break;
                        case BonusStatus.Forwords:
                            SetBonusIndex(int.MaxValue);
                            break;
                        case BonusStatus.Backwords:
                            SetBonusIndex(-1);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Acts only on a real change. The data is rebuilt through initData first, then the mode is
        /// saved rather than the index, so an anchor at bar 7 is restored later as plain forward
        /// adjustment.
        /// </summary>
        private void SetBonusIndex(int i)
        {
            if (this.bonusIndex != i)
            {
                this.bonusIndex = i;
                if (initData != null)
                    initData();
                DataConfig.SetValue(typeof(BonusStatus).Name, ((int)Status).ToString());
            }
        }
        /// <summary>
        /// Finds the flagged bar nearest the current bar. In none or forward mode it searches
        /// backwards from xyStatus.Current, and in backward mode forwards. With flags at bars 3 and
        /// 8 and current bar 5, forward gives 3 and backward gives 8; -1 means no flagged bar was
        /// found.
        /// </summary>
        private int FindBonusIndex()
        {
            if (bonusIndex >= 0)
            {
                for (int i = xyStatus.Current; i >= 0; --i)
                {
                    if (flagItems[i])
                        return i;
                }

                return -1;
            }
            else
            {
                return Array.FindIndex(flagItems, xyStatus.Current, flag => flag);
            }
        }
        private Action initData;

        private KLineView chart;
        /// <summary>
        /// The saved mode is applied before initData is stored, so no data reload happens here; a
        /// missing or unparsable value gives 0, which is None.
        /// </summary>
        public StockBonusDiagram(KLineView chart, Action initData)
        {
            int i = 0;
            int.TryParse(DataConfig.GetValue(typeof(BonusStatus).Name), out i);
            this.Status = (BonusStatus)i;
            this.chart = chart;
            this.initData = initData;
            this.chart.MouseClick += new MouseEventHandler(chart_MouseClick);
            this.chart.KeyDown += new KeyEventHandler((sender, e) =>
            {
                // Only Ctrl with no other modifier counts. Ctrl+V toggles between forward and
                // none, Ctrl+B toggles between backward and none, and the chart is redrawn after
                // each change.
                if (Control.ModifierKeys == Keys.Control)//按下Ctrl 控制复权
                {
                    switch (e.KeyCode)
                    {
                        case Keys.V:
                            if (this.Status == BonusStatus.Forwords)
                            {
                                this.Status = BonusStatus.None;
                                this.chart.Draw();
                                this.chart.DrawActiveObjects();
                            }
                            else
                            {
                                this.Status = BonusStatus.Forwords;
                                this.chart.Draw();
                                this.chart.DrawActiveObjects();
                            }
                            break;
                        case Keys.B:
                            if (this.Status == BonusStatus.Backwords)
                            {
                                this.Status = BonusStatus.None;
                                this.chart.Draw();
                                this.chart.DrawActiveObjects();
                            }
                            else
                            {
                                this.Status = BonusStatus.Backwords;
                                this.chart.Draw();
                                this.chart.DrawActiveObjects();
                            }
                            break;
                    }
                }
            });
            this.chart.MouseMove += new MouseEventHandler(chart_MouseMove);
        }
        /// <summary>
        /// Must run before drawing, because DrawElement and the hover code read flagItems, kd and
        /// xyStatus as set here.
        /// </summary>
        public void Init(KLineData[] kd, StockData sd, XYStatus xyStatus)
        {
            flagItems = null;
            this.kd = kd;
            this.sd = sd;
            this.xyStatus = xyStatus;
            if (this.sd != null)
            {

                StockInfo si = this.sd.Get<StockInfo>();
                // Indexes have no ex-rights items; every other security gets its markers.
                if (!(si.InstrumentType == InstrumentType.IND_T ||
                    si.InstrumentType == InstrumentType.IND_U || si.InstrumentType == InstrumentType.FundIndex
                    || si.InstrumentType == InstrumentType.FundIndex_D))
                {
                    StockBonus sb = this.sd.Get<StockBonus>();
                    // HGT stocks use the SH market's info; bonus items dated after its OrigDate
                    // are not marked.
                    MarketInfo mi = StockDA.Get(chart.StockCode.Exchange == ExchangeType.HGT ? ExchangeType.SH : chart.StockCode.Exchange);
                    int max = mi.OrigDate;
                    if (kd != null && kd.Length > 0 && sb != null && sb.Items.Count > 0)
                    {

                        flagItems = new bool[kd.Length];
                        foreach (StockBonusItem item in sb.Items)
                        {
                            // Each item marks the last bar dated on or before its ExDate, so an
                            // ex-date with no bar of its own marks the bar before it; with bar
                            // dates 10, 12 and 15 and ExDate 13, the flag goes on bar 1. Items
                            // dated before the first bar find no bar and are skipped.
                            int i = Array.FindLastIndex(kd, ki => ki.TradeDate <= item.ExDate);
                            if (i >= 0 && item.ExDate <= max)
                            {
                                flagItems[i] = true;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Without stock data the bars are returned unchanged; otherwise the adjusted bars are
        /// built from the bonus items and the current bonusIndex.
        /// </summary>
        public KLineData[] GetKLineData(KLineData[] kd)
        {
            if (sd != null)
            {
                return KLineDataUtility.GetKLineData(kd, sd.Get<StockBonus>(), bonusIndex);
            }
            return kd;
        }
        /// <summary>
        /// Clears the hit area; without this, path keeps every marker added by earlier DrawElement
        /// calls.
        /// </summary>
        public void Reset()
        {
            path.Reset();
        }
        /// <summary>
        /// Draws only when flagItems matches the bar count in xyStatus and i is in range. The
        /// 11-pixel triangle sits on the bottom edge, pointing left in backward mode and right
        /// otherwise. Forward mode colours bars up to bonusIndex - 1 red, e.g. bonusIndex 4 gives
        /// bars 0 to 3. Backward mode colours bars from -1 - bonusIndex onward green, e.g. -4 gives
        /// bar 3 onward. All other markers are grey, so mode none greys them all.
        /// </summary>
        public void DrawElement(int i, float x, RectangleF bounds, Style style,Graphics g)
        {

            if (flagItems != null && xyStatus != null && flagItems.Length == xyStatus.Count && flagItems.Length > i && flagItems[i])
            {
                float by = bounds.Bottom;
                PointF[] points;
                if (bonusIndex < 0)
                {
                    points = new PointF[] { new PointF(x, by), new PointF(x, by - 11), new PointF(x - 11, by - 11) };
                    style.FillPolygon(points, i >= -1 - bonusIndex ? Color.Green : Color.Gray, g);
                }
                else
                {
                    points = new PointF[] { new PointF(x, by), new PointF(x, by - 11), new PointF(x + 11, by - 11) };
                    style.FillPolygon(points, i <= bonusIndex - 1 ? Color.Red : Color.Gray, g);
                }



                path.AddPolygon(points);
            }
        }
        private bool inTitleBound = true;
        /// <summary>
        /// The hit test uses xyStatus.X and Y, and point is only kept in p. Hover status is taken
        /// only from None, and the tooltip shows only while the chart is in hover status. Leaving
        /// the markers hides the tooltip and sets the status back to None.
        /// </summary>
        public void SetInTitleBound(Point point)
        {
            if (sd != null && kd != null && this.xyStatus != null)
            {
                int x = this.xyStatus.X, y = this.xyStatus.Y;
                if (path.GetBounds().Contains(x, y) && path.IsVisible(x, y))
                {
                    int index = FindBonusIndex();
                    if (index >= 0)
                    {
                        if (chart.ActionStatus == ActionStatus.None)
                        {
                            chart.ActionStatus = ActionStatus.BonusPointHover;
                        }
                        if (chart.ActionStatus == ActionStatus.BonusPointHover)
                        {
                            StockBonus sb = sd.Get<StockBonus>();
                            int sbIndex = sb.FindIndex(kd[index].TradeDate);
                            if (sbIndex >= 0)
                            {
                                if (p.IsEmpty)
                                {
                                    p = point;
                                    if (null == toolTip)
                                    {
                                        toolTip = new ToolTip { OwnerDraw = true };
                                        toolTip.Popup += new PopupEventHandler(toolTip_Popup);
                                        toolTip.Draw += new DrawToolTipEventHandler(toolTip_Draw);
                                    }
                                }
                                // Shown 10 pixels right of the cursor when 210 pixels fit before
                                // chart.Right, otherwise 210 pixels to its left, and 20 pixels
                                // below it.
                                toolTip.Show("0", this.chart.TopLevelControl,
                                    x + 210 <= chart.Right ? x + 10 : x - 210,
                                    y + 20);

                            }
                        }

                    }
                }
                else
                {

                    p = Point.Empty;

                    if (null != toolTip)
                        toolTip.Hide(this.chart.TopLevelControl);

                    if (chart.ActionStatus == ActionStatus.BonusPointHover)
                    {
                        chart.ActionStatus = ActionStatus.None;
                    }
                }

            }
        }
        /// <summary>
        /// Records whether the cursor is on a marker, or false when no data is loaded;
        /// chart_MouseMove reads it on the next move.
        /// </summary>
        public void SetBoundVisible(Point point)
        {
            if (sd != null && kd != null && this.xyStatus != null)
            {
                int x = this.xyStatus.X, y = this.xyStatus.Y;
                if (path.GetBounds().Contains(x, y) && path.IsVisible(x, y))
                {
                    this.inTitleBound = true;
                }
                else
                {
                    this.inTitleBound = false;
                }
            }
            else
                this.inTitleBound = false;
        }
        private int h = 5;
        /// <summary>
        /// Keeps the style for the tooltip and sets the tooltip's line height h to the row height
        /// plus 5.
        /// </summary>
        public void DrawActiveObject(Action<Rectangle> getBounds, Style style, Graphics g)
        {
            if (sd != null && kd != null && this.xyStatus != null)
            {

                this.style = style;
                h = style.RowHeight + 5;
            }
        }
        private Style style = new Style();

        /// <summary>
        /// Repeats the hover checks because it runs later, when the tooltip paints. It paints a
        /// yellow box, a blue title row and the ex-date row, then one row per positive field, the
        /// same set the Popup handler counts. Bonus is shown per 10 shares, so 0.25 prints 2.500.
        /// </summary>
        private void toolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            int x = xyStatus.X, y = xyStatus.Y;
            if (path.GetBounds().Contains(x, y) && path.IsVisible(x, y))
            {

                int index = FindBonusIndex();
                if (index >= 0)
                {
                    if (chart.ActionStatus == ActionStatus.BonusPointHover)
                    {
                        StockBonus sb = sd.Get<StockBonus>();
                        int sbIndex = sb.FindIndex(kd[index].TradeDate);
                        if (sbIndex >= 0)
                        {
                            StockBonusItem sbi = sb.Items[sbIndex];
                            Rectangle rec = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, h);
                            Graphics g = e.Graphics;
                            style.FillRectangle(e.Bounds, Color.Yellow, g);
                            style.FillRectangle(rec, Color.Blue, g);
                            style.DrawString("权息变动资料", Color.White, rec, g);
                            rec.Y += h;
                            // ExDate is formatted as a number with its digits grouped 4-2-2.
                            style.DrawString(string.Format("{0:0000年00月00日}", sbi.ExDate), Color.Red, rec, g);
                            rec.Y += h;
                            if (sbi.Bonus > 0)
                            {
                                style.DrawString(string.Format("每10股利润分红{0:F3}元", sbi.Bonus * 10), Color.Black, rec, g);
                                rec.Y += h;
                            }
                            if (sbi.HandselRatio > 0)
                            {
                                style.DrawString(string.Format("每10股送股比例{0:F3}股", sbi.HandselRatio), Color.Black, rec, g);
                                rec.Y += h;
                            }
                            if (sbi.ConvertRatio > 0)
                            {
                                style.DrawString(string.Format("每10股转股比例{0:F3}股", sbi.ConvertRatio), Color.Black, rec, g);
                                rec.Y += h;
                            }
                            if (sbi.MixPrice > 0)
                            {
                                style.DrawString(string.Format("配股价格{0:F3}元", sbi.MixPrice), Color.Black, rec, g);
                                rec.Y += h;
                            }
                            if (sbi.MixRatio > 0)
                            {
                                style.DrawString(string.Format("每10股配股比例{0:F3}股", sbi.MixRatio), Color.Black, rec, g);
                                rec.Y += h;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sizes the tooltip before it shows: 200 pixels wide, with two rows for title and date
        /// plus one row per positive field; e.g. h 20 with Bonus and HandselRatio set gives a
        /// height of 80. Only the size of fbounds is used.
        /// </summary>
        private void toolTip_Popup(object sender, PopupEventArgs e)
        {
            int x = xyStatus.X, y = xyStatus.Y;
            if (path.GetBounds().Contains(x, y) && path.IsVisible(x, y))
            {

                int index = FindBonusIndex();
                if (index >= 0)
                {
                    if (chart.ActionStatus == ActionStatus.BonusPointHover)
                    {
                        StockBonus sb = sd.Get<StockBonus>();
                        int sbIndex = sb.FindIndex(kd[index].TradeDate);
                        if (sbIndex >= 0)
                        {
                            Rectangle fbounds =
                               x + 210 <= chart.Right ?
                               new Rectangle(x + 10, y + 20, 200, h + h) :
                               new Rectangle(x - 210, y + 2, 200, h + h);
                            StockBonusItem sbi = sb.Items[sbIndex];
                            if (sbi.HandselRatio > 0)
                            {
                                fbounds.Height += h;
                            }
                            if (sbi.ConvertRatio > 0)
                            {
                                fbounds.Height += h;
                            }
                            if (sbi.Bonus > 0)
                            {
                                fbounds.Height += h;
                            }
                            if (sbi.MixRatio > 0)
                            {
                                fbounds.Height += h;
                            }
                            if (sbi.MixPrice > 0)
                            {
                                fbounds.Height += h;
                            }
                            e.ToolTipSize = fbounds.Size;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Draws the mode label and returns its width so the caller can place what follows; returns
        /// 0 when there are no markers.
        /// </summary>
        public float DrawTip(RectangleF bounds, Style style, Graphics g)
        {
            if (flagItems != null)
            {

                string txt = string.Format("({0}复权)",
                    bonusIndex == 0 ? "不" : bonusIndex > 0 ? "前" : "后");
                style.DrawString(txt, style.TagColor, bounds, g);
                return g.MeasureString(txt, style.DefaultFont).Width;
            }
            else
                return 0;
        }

        /// <summary>
        /// Adds the adjustment submenu only when markers exist, with a check on the current mode.
        /// Because the Status setter ignores the mode already in force, picking the checked item
        /// keeps any anchor.
        /// </summary>
        public void AppendContextMenuStrip(ContextMenuStrip menu)
        {
            if (flagItems != null)
            {
                menu.Items.Add(new ToolStripSeparator());
                ToolStripMenuItem mBonus = new ToolStripMenuItem("复权处理");
                menu.Items.Add(mBonus);
                ToolStripMenuItem temp = new ToolStripMenuItem("前复权", null,
                    new EventHandler((sender, e) =>
                    {
                        Status = BonusStatus.Forwords;
                        chart.Draw();
                        chart.DrawActiveObjects();
                    }));
                temp.Checked = Status == BonusStatus.Forwords;
                mBonus.DropDown.Items.Add(temp);

                temp = new ToolStripMenuItem("后复权", null,
                    new EventHandler((sender, e) =>
                    {
                        Status = BonusStatus.Backwords;
                        chart.Draw();
                        chart.DrawActiveObjects();
                    }));
                temp.Checked = Status == BonusStatus.Backwords;
                mBonus.DropDown.Items.Add(temp);

                temp = new ToolStripMenuItem("不复权", null,
                    new EventHandler((sender, e) =>
                    {
                        Status = BonusStatus.None;
                        chart.Draw();
                        chart.DrawActiveObjects();
                    }));
                temp.Checked = Status == BonusStatus.None;
                mBonus.DropDown.Items.Add(temp);
            }
        }
        /// <summary>
        /// A left click opens the marker menu only while the chart is in hover status and the
        /// cursor is inside a marker.
        /// </summary>
        void chart_MouseClick(object sender, MouseEventArgs e)
        {
            switch (e.Button)
            {
                case MouseButtons.Left:
                    if (sd != null && kd != null && flagItems != null)
                    {
                        if (chart.ActionStatus == ActionStatus.BonusPointHover)
                        {
                            StockBonus sb = sd.Get<StockBonus>();
                            if (sb != null && sb.Items.Count > 0)
                            {
                                if (path.IsVisible(xyStatus.X, xyStatus.Y))
                                {
                                    PopUp(xyStatus.X, xyStatus.Y);
                                }
                            }
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// SetInTitleBound runs only when the previous move was off the markers, so the tooltip is
        /// placed on entry and stays put while the cursor moves over markers. inTitleBound starts
        /// true, so the first move skips it.
        /// </summary>
        void chart_MouseMove(object sender, MouseEventArgs e)
        {
            chart.Focus();
            if (!inTitleBound)
            {
                SetInTitleBound(e.Location);
            }
            SetBoundVisible(e.Location);
        }
        /// <summary>
        /// Builds the menu for the marker nearest the current bar.
        /// </summary>
        void PopUp(int x, int y)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            ToolStripMenuItem temp = new ToolStripMenuItem("定点复权", null,
                new EventHandler((sender, e) =>
                {
                    // Forward or none mode anchors at the nearest marker's index + 1, so the bars
                    // up to that marker turn red. Backward mode stores -1 - index, e.g. index 6
                    // gives -7 and bars from 6 onward turn green. Choosing the anchor that is
                    // already set resets the mode to None.
                    if (bonusIndex >= 0)//复权
                    {
                        int newIndex = FindBonusIndex() + 1;
                        if (bonusIndex == newIndex)//取消
                        {
                            Status = BonusStatus.None;
                        }
                        else//重设
                        {
                            SetBonusIndex(newIndex);
                        }
                        chart.Draw();

                    }
                    else if (bonusIndex < 0)
                    {
                        int newIndex = -1 - FindBonusIndex();
                        if (bonusIndex == newIndex)//取消
                        {
                            Status = BonusStatus.None;
                        }
                        else//重设
                        {
                            SetBonusIndex(newIndex);
                        }
                        chart.Draw();
                    }
                }));
            // Checked when bonusIndex already equals the anchor this item would set.
            temp.Checked = this.bonusIndex == (this.bonusIndex >= 0 ? FindBonusIndex() + 1 : -1 - FindBonusIndex());
            menu.Items.Add(temp);
            temp = new ToolStripMenuItem("复权记录", null,
               new EventHandler((sender, e) =>
               {
                   // Opens the bonus record dialog at the nearest marker's date, using the icon of
                   // the chart's form.
                   using (BonusView view = new BonusView(sd.Get<StockBonus>(), sd.Get<StockInfo>(),
                       kd[FindBonusIndex()].TradeDate))
                   {
                       view.Icon = (this.chart.TopLevelControl as Form).Icon;
                       view.ShowDialog();
                   }
               }));
            menu.Items.Add(temp);

            menu.Show(this.chart, x, y);

        }
    }
}
