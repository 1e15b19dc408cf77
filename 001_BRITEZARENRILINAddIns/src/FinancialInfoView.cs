/*
 * Renders a financial summary panel for one security and keeps it in step with the selected
 * security code. The view turns the current code into data through StockDA on every paint. It
 * hands the bounds, injected style and data to a reused diagram, which clamps the width and paints
 * label/value rows. The code can change through the linkage subscription, the property setter
 * (which also republishes the change), Page Up/Down, or the mouse wheel. Each change triggers a
 * redraw. Without an injected style, nothing is painted.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Controls;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.Client.Common;

#pragma warning disable 1591
namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// Keeps state between calls, so Init must run before each Draw; Draw reads style
    /// unconditionally, so it needs Init to have set a style.
    /// </summary>
    class FinancialInfoDiagram
    {
        StockData sd = null;
        Style style = null;
        RectangleF bounds = RectangleF.Empty;
        public void Init(RectangleF bounds, Style style, StockData sd)
        {
            this.style = style;
            this.sd = sd;
            this.bounds = bounds;
            // Clamps the width to 220..400 while keeping X, Y and height; e.g. 150 becomes 220,
            // 500 becomes 400 and 300 stays 300. The early return only skips a maximum check that
            // cannot apply after raising to 220.
            if (this.bounds.Width < 220)
            {
                this.bounds.Width = 220;
                return;
            }
            if (this.bounds.Width > 400)
            {
                this.bounds.Width = 400;
            }         
        }
        public void ShowInfo(RichTextBox tb)
        {
            // Overwrites the box text with a fixed message whatever data was given to Init.
            tb.Text = "指数不画财务信息,指数不画财务信息,指数不画财务信息,指数不画财务信息,指数不画财务信息,指数不画财务信息";
        }
        public void Draw(Graphics g)
        {
            // The background and border are painted before the data checks, so a missing security
            // or an index still shows an empty frame.
            g.Clear(style.BackColor);
            style.DrawRectangle(bounds, style.ForeColor, g);
            if (sd == null)
                return;
            FinancialInfo fi = sd.Get<FinancialInfo>();
            StockInfo si = sd.Get<StockInfo>();
            // Index securities get no rows; the financial record has already been fetched but is
            // not used.
            if (si.IsIndex)
                return;
            int lineHeight = style.RowHeight;
            // The first row sits 2 pixels inside the border and is one RowHeight tall. Each later
            // row moves down by that height, and this code does not stop rows that run past the
            // bottom of bounds.
            RectangleF bound = new RectangleF(bounds.X + 2, bounds.Y + 2, bounds.Width - 4, lineHeight);
            // Uses a font 2 points smaller than the style default; it is disposed at the end of
            // Draw.
            Font f = new Font(style.DefaultFont.FontFamily, style.DefaultFont.Size - 2);

            style.DrawString("总股本(万股)", style.TagColor, bound, StringAlignment.Near, f, g);
            // Dividing by 10000 shows the value in units of ten thousand, rounded by F0; e.g.
            // 1234567 becomes "123".
            style.DrawString(string.Format("{0:F0}", fi.OutStandingShares / 10000f), style.OtherColor, bound, StringAlignment.Far, f, g);
            
            bound.Y += lineHeight;
            style.DrawString("流通A/B股(万股)", style.TagColor, bound, StringAlignment.Near, f, g);
            style.DrawString(string.Format("{0:F0}", fi.PublicFloatShareQty / 10000f), style.OtherColor, bound, StringAlignment.Far, f, g);

            bound.Y += lineHeight;
            style.DrawString("总市值(亿元)", style.TagColor, bound, StringAlignment.Near, f, g);
            // The format string is built from the security's Decimals; e.g. with Decimals 2 and a
            // total of 2500000000, it becomes "{0:F2}" applied to 25, giving "25.00".
            style.DrawString(string.Format("{0:F" + si.Decimals + "}", sd.StockCalc.GetTotalPrice() / 100000000f), style.OtherColor, bound, StringAlignment.Far, f, g);

            bound.Y += lineHeight;
            style.DrawString("每股收益(元)", style.TagColor, bound, StringAlignment.Near, f, g);
            style.DrawString(string.Format("{0:F4}", fi.EarningPerShare), style.OtherColor, bound, StringAlignment.Far, f, g);

            bound.Y += lineHeight;
            style.DrawString("营业收入(万元)", style.TagColor, bound, StringAlignment.Near, f, g);
            style.DrawString(string.Format("{0:F0}", fi.MainIncoming / 10000f), style.OtherColor, bound, StringAlignment.Far, f, g);

            bound.Y += lineHeight;
            style.DrawString("资产总计(万元)", style.TagColor, bound, StringAlignment.Near, f, g);
            style.DrawString(string.Format("{0:F0}", fi.TotalProperty / 10000f), style.OtherColor, bound, StringAlignment.Far, f, g);

            bound.Y += lineHeight;
            style.DrawString("净利润(万元)", style.TagColor, bound, StringAlignment.Near, f, g);
            style.DrawString(string.Format("{0:F0}", fi.NetProfit / 10000f), style.OtherColor, bound, StringAlignment.Far, f, g);

            bound.Y += lineHeight;
            style.DrawString("报告日期", style.TagColor, bound, StringAlignment.Near, f, g);
            // Relies on the default ToString formatting of ReportDate.
            style.DrawString(fi.ReportDate.ToString(), style.OtherColor, bound, StringAlignment.Far, f, g);
            f.Dispose();
        }
    }
    
    [AddInPart("财务信息", "行情", "DORREVEL", "1.0", "企业总结和评价财务状况和经营成果的相对指标。", "FinancialInfo")]    
    public class FinancialInfoView : JChart
    {
        #region 私有变量

        Style style;
        IAddInContainer addInContainer;
        /// <summary>
        /// This is the initial code, shown until the setter or linkage replaces it.
        /// </summary>
        StockCode stockCode = new StockCode((ExchangeType)1, "600000");
        /// <summary>
        /// A single diagram instance is reused and re-initialized on every paint.
        /// </summary>
        FinancialInfoDiagram diagram = new FinancialInfoDiagram();


        #endregion

        public FinancialInfoView()
        {
            InitializeComponent();
        }

        #region 公共属性
        /// <summary>
        /// Injected by the container and write-only; OnDraw paints nothing while it is null.
        /// </summary>
        [Dependency]
        public Style Style
        {
            set
            {
                this.style = value;
            }
        }

        [Dependency]
        public IAddInContainer AddInContainer
        {
            set
            {
                this.addInContainer = value;
            }
        }

        /// <summary>
        /// 修改证券代码的事件
        /// </summary>
        [LinkageEventPublication("切换证券代码")]
        public event EventHandler<DataEventArgs<StockCode>> StockChanged;

        /// <summary>
        /// 订阅证券代码的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [LinkageEventSubscription("设置证券代码")]
        public void SetStock(object sender, DataEventArgs<StockCode> e)
        {
            // Equal codes are ignored to avoid a redraw. Unlike the property setter, this does not
            // raise StockChanged, so a code received through linkage is not published back out.
            if (!this.stockCode.Equals(e.Data))
            {
                this.stockCode = e.Data;
                Draw();
            }
        }

        /// <summary>
        /// 证券代码
        /// </summary>
        [Browsable(false)]
        [AddInParameter]
        public StockCode StockCode
        {
            get
            {
                return this.stockCode;
            }
            set
            {
                // Redraws first, then raises StockChanged, and only when the code actually
                // differs.
                if (!this.stockCode.Equals(value))
                {
                    this.stockCode = value;
                    Draw();

                    if (this.StockChanged != null)
                    {
                        this.StockChanged(this, new DataEventArgs<StockCode>(this.stockCode));
                    }
                }
            }
        }
        #endregion
        #region 私有方法
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // OnDraw skips drawing while hidden, so this repaints with whatever code was set while
            // the control was not visible.
            if (this.Visible)
            {
                this.Draw();
            }
        }

        protected override void OnDraw(Graphics g, RectangleF bounds)
        {
            base.OnDraw(g, bounds);

            if (!Visible)
                return;

            if (this.style == null)
                return;

            // The data is looked up fresh on each paint; a null result makes the diagram draw only
            // its frame.
            diagram.Init(bounds, style, StockDA.Get(stockCode));
            diagram.Draw(g);
            
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            switch (e.KeyCode)
            {
                // Both keys go through the StockCode setter, so each step redraws and notifies
                // linked views.
                case Keys.Prior:
                    this.StockCode = StockDA.Next(stockCode, -1);
                    break;
                case Keys.Next:
                    this.StockCode = StockDA.Next(stockCode, +1);
                    break;
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // One wheel notch is 120; scrolling up one notch gives n = 1 and steps to the previous
            // code. A delta smaller than 120 gives 0, which the setter ignores if Next returns the
            // same code.
            int n = e.Delta / 120;
            this.StockCode = StockDA.Next(stockCode, -n);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases designer-created components only on explicit disposal, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private IContainer components = null;

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FinancialInfoView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Name = "FinancialInfoView";
            this.Size = new System.Drawing.Size(222, 200);
            this.ResumeLayout(false);
        }

        #endregion
        #endregion

    }
}
