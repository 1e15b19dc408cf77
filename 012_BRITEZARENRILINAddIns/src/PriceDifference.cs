/*
 * Draws one bar per visible period for a stock: its last price minus the SZ 399300 index's last
 * price, above or below a centre line. Setting StockCode or a successful Zoom runs Drawcache,
 * which renders the background, frame and bars into the off-screen cacheImage and then calls
 * DrawMain. DrawMain copies that bitmap onto the control and adds a dotted guide line at the mouse
 * column. Mouse moves redraw and then store the pointer in xyStatus, whose index changes reach
 * XYStatusChanged listeners.
 */
using System;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.AddIn;

namespace BRITEZA.RENRILIN.AddIns
{
    public partial class PriceDifference : UserControl
    {
        /// <summary>
        /// Supplies the background, frame, bar and guide colours used in Drawcache and DrawMain.
        /// </summary>
        private Style style = new Style();

        /// <summary>
        /// 股票代码
        /// </summary>
        public StockCode StockCode
        {
            get
            {
                return stockcode;
            }
            set
            {
                stockcode = value;
                Drawcache();
            }
        }

        private StockCode stockcode = new StockCode();

        public void XyStatusChanged()
        {
            this.BackColor = Color.Aqua;
        }
        #region XY值状态

        XYStatus xyStatus = new XYStatus(120, 120, 0);

        public bool Zoom(bool zoom)
        {
            // Redraws only when xyStatus reports that the zoom changed; callers get false in every
            // case.
            if (xyStatus.Zoom(zoom))
            {
                Drawcache();
            }
            return false;
        }

        /// <summary>
        /// Raised from the constructor's handler on xyStatus.CurrentIndexChanged; only the
        /// constructor that takes a chart wires it.
        /// </summary>
        public event EventHandler<DataEventArgs<XYStatus>> XYStatusChanged;

        /// <summary>
        /// 设置鼠标在图像上的XY像素，并计算当前位置
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns>是否操作成功</returns>
        public bool SetXY(int x, int y)
        {
            // Nothing is recomputed when the pointer has not moved, so repeated events at one
            // position return false.
            if (xyStatus.X != x || xyStatus.Y != y)
            {
                xyStatus.X = x;
                xyStatus.Y = y;

                // Converts the pixel X into a bar index using the visible count N, the first shown
                // bar Offset and the control bounds.
                xyStatus.Current = XYUtility.GetIndex(x, xyStatus.N, xyStatus.Offset, this.Bounds);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pixel width of one bar slot; bar i is centred at (i + 0.5) * unitWidth both in Drawcache
        /// and for the guide line in DrawMain.
        /// </summary>
        private float unitWidth = 0f;

        #endregion 

        #region 图像缓冲
        /// <summary>
        /// Built by Drawcache and stays null until the first draw while visible, so Paint and
        /// DrawMain draw nothing before then.
        /// </summary>
        Bitmap cacheImage = null;
        #endregion
         
        /// <summary>
        /// 获取主图的
        /// </summary>
        KLineView MainKlineChart;
        private void button1_Click(object sender, EventArgs e)
        {

        }

        public PriceDifference()
        {
            InitializeComponent();
            this.BackColor = Color.Black;

        }
        public PriceDifference(KLineView chart)
        {
            InitializeComponent();
            // Not selectable, so the chart under it keeps the focus and its keys.
            SetStyle(ControlStyles.Selectable, false);
            this.BackColor = Color.Black;
            MainKlineChart = chart;

            xyStatus.CurrentIndexChanged += delegate
                {
                    if (XYStatusChanged != null)
                    {
                        XYStatusChanged(this, new DataEventArgs<XYStatus>(xyStatus));
                    }
                };
            Rectangle rect = new Rectangle();
            rect = this.Bounds;
            rect.Width = this.ClientRectangle.Width;
            // Provisional slot width from the current size; Drawcache recomputes it with the right
            // margin removed.
            unitWidth = XYUtility.GetSpaceX(xyStatus.N, rect);

        }
        private void PriceDifference_Paint(object sender, PaintEventArgs e)
        {
            if (cacheImage != null)
            {
                e.Graphics.DrawImage(cacheImage, Point.Empty);
            }
        }


        private void PriceDifference_Load(object sender, EventArgs e)
        {

        }

        private void PriceDifference_Click(object sender, EventArgs e)
        {

        }
        public virtual void OnMouseMove(MouseEventArgs e)
        {

        }
        /// <summary>
        /// Pixels kept free on the right: the centre line, frame and bar area all stop this far
        /// short of the right edge.
        /// </summary>
        const int CNT_RIGHT_SPACE = 60;

        private void Drawcache()
        {
            if (!this.Visible) return;
            //缓冲区
            this.cacheImage = new Bitmap(this.Bounds.Width, this.Bounds.Height);
            Graphics gcache = Graphics.FromImage(cacheImage);

            #region 先画背景
            gcache.FillRectangle(new SolidBrush(style.BackColor), this.ClientRectangle);

            #endregion

            #region 画分割线
            int centerrow = this.Height / 2;
            gcache.DrawLine(new Pen(style.ForeColor, 0.5f),
                0, centerrow,
                this.Width - CNT_RIGHT_SPACE, centerrow);
            Rectangle rectbourder = this.ClientRectangle;
            rectbourder.Height = rectbourder.Height - 2;
            rectbourder.Width = rectbourder.Width - CNT_RIGHT_SPACE;
            gcache.DrawRectangle(new Pen(style.ForeColor, 0.5f), rectbourder);

            #endregion

            #region 画竖线
            KLineData[] kLineData = StockDA.Load<KLineData>(stockcode);
            if (kLineData == null || kLineData.Length == 0)
            {
                gcache.Dispose();
                return;
            }

            StockCode indexcode = new StockCode(ExchangeType.SZ, "399300");

            KLineData[] indexdata = StockDA.Load<KLineData>(indexcode);
            if (indexdata == null || indexdata.Length == 0)
            {
                gcache.Dispose();
                return;
            }

            Rectangle rect = new Rectangle();
            rect = this.Bounds;
            rect.Width = rect.Width - CNT_RIGHT_SPACE;
            unitWidth = XYUtility.GetSpaceX(xyStatus.N, rect);


            xyStatus.Count = kLineData.Length;
            // Shows the last N bars, e.g. 500 bars with N = 120 gives Offset 380; fewer bars than N
            // start at the first.
            xyStatus.Offset = Math.Max(kLineData.Length - xyStatus.N, 0);

            int start = (xyStatus.Offset > 0 ? xyStatus.Offset : 0);						// 起始显示数据
            int end = (xyStatus.End < indexdata.Length ? xyStatus.End : indexdata.Length - 1);	// 结束显示数据

            ///定位指数时间
            int dt = kLineData[xyStatus.Offset].TradeDate;
            int tm = kLineData[xyStatus.Offset].TradeTime;

            // Searches the index series from its newest bar for the bar with the same date and
            // time as the first shown stock bar; with no match loc stays 0 and the index is read
            // from its first bar.
            int loc = 0;
            for (int i = indexdata.Length - 1; i >= 0; i--)
            {
                if (indexdata[i].TradeDate == dt && indexdata[i].TradeTime == tm)
                {
                    loc = i;
                    break;
                }
            }

            // Range of stock-minus-index differences over the aligned pairs; pairs past the end of
            // either series are skipped.
            float high = 0f;
            float low = 10000f;
            for (int i = 0; i < xyStatus.N; i++)
            {
                if (kLineData.Length > xyStatus.Offset + i && indexdata.Length > loc + i)
                {
                    high = Math.Max(kLineData[xyStatus.Offset + i].LastPx - indexdata[loc + i].LastPx, high);
                    low = Math.Min(kLineData[xyStatus.Offset + i].LastPx - indexdata[loc + i].LastPx, low);
                }
            }
            // Clamping makes high at least 0 and low at most 0, so positive bars scale by high and
            // the others by low, each filling 40% of the height.
            high = Math.Max(high, 0f);
            low = Math.Min(low, 0f);

            // Integer arithmetic: a height of 150 gives 150 * 80 / 100 / 2 = 60 pixels, so with
            // high = 3.0 the rate is 0.05 and a difference of 1.5 rises 30 pixels.
            float htorate = high / (this.Bounds.Height * 80 / 100 / 2);
            float ltorate = low / (this.Bounds.Height * 80 / 100 / 2);
            for (int i = 0; i < xyStatus.N; i++)
            {
                if (kLineData.Length > xyStatus.Offset + i && indexdata.Length > loc + i)
                {
                    float diff = 0f;
                    float diff1 = kLineData[xyStatus.Offset + i].LastPx - indexdata[loc + i].LastPx;
                    // Positive differences rise from the centre line in DownColor; the others
                    // divide by the negative ltorate, giving a positive length drawn downward in
                    // UpColor.
                    if (diff1 > 0)
                    {
                        diff = diff1 / htorate;
                        gcache.DrawLine(new Pen(style.DownColor),
                            (i + 0.5f) * unitWidth,
                            centerrow,
                            (i + 0.5f) * unitWidth,
                            centerrow - diff);
                    }
                    else
                    {
                        diff = diff1 / ltorate;
                        gcache.DrawLine(new Pen(style.UpColor),
                            (i + 0.5f) * unitWidth,
                            centerrow,
                            (i + 0.5f) * unitWidth,
                            centerrow + diff);
                    }

                }

            }
            #endregion

            gcache.Dispose();
            this.DrawMain();
        }
        void DrawMain()
        {
            // Draws directly on the control surface, so this output lasts only until the next
            // Paint, which restores the bitmap without the guide line.
            Graphics g = this.CreateGraphics();
            if (cacheImage == null)
            {
                g.Dispose();
                return;
            }
            g.DrawImage(cacheImage, new Point(0, 0));

            #region 标尺线
            Pen penTag = new Pen(Color.FromArgb(150, style.TagColor));
            penTag.DashStyle = DashStyle.Dot;
            // The cast truncates to the slot under the stored X, e.g. X = 10 with unitWidth 3
            // gives slot 3 and a line at 10.5.
            Single indexofx = (int)(xyStatus.X / unitWidth);

            g.DrawLine(penTag, (indexofx + 0.5f) * unitWidth, 0, (indexofx + 0.5f) * unitWidth, this.Bounds.Height);
            #endregion
            g.Dispose();

        }

        public void PriceDifference_MouseMove(object sender, MouseEventArgs e)
        {
            this.DrawMain();
            this.SetXY(e.X, e.Y);
        }

    }
}
