/*
 * A user control that paints a filled ellipse across its whole client area in a settable colour,
 * and carries stock, financial, quote and snapshot objects that callers set and read through
 * properties.
 */
using System.Drawing;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.AddIns
{
    public partial class Dot : UserControl
    {
        private StockInfo stockInfo;
        private FinancialInfo financialInfo;
        private QuoteInfo quoteinfo;
        private QuoteSnapShot snapshotinfo;

        public Dot()
        {
            InitializeComponent();
        }

        private Color fillcolor = Color.Red;

        public Color FillColor
        {
            get { return fillcolor; }
            // Setting FillColor also changes ForeColor, but it asks for no repaint, so the ellipse
            // shows the new colour only at the next paint.
            set { fillcolor = value; ForeColor = value;}
        }

        #region 数据绑定相关信息

        public StockInfo Info_Stock
        {
            get { return stockInfo; }
            set { stockInfo = value; }
        }

        public FinancialInfo Info_Financial
        {
            get { return financialInfo; }
            set { financialInfo = value; }
        }

        public QuoteInfo Info_Quote
        {
            get { return quoteinfo; }
            set { quoteinfo = value; }
        }

        public QuoteSnapShot Info_SnapShot
        {
            get { return snapshotinfo; }
            set { snapshotinfo = value; }
        }

        #endregion
        

        #region 绘图代码

        private void DrawBackground(Graphics g)
        {

            // The ellipse fits the client rectangle, so at the designer size of 269 by 292 it is a
            // slightly tall oval, and BackColor shows in the corners.
            using (SolidBrush brush = new SolidBrush(fillcolor))
                g.FillEllipse(brush, this.ClientRectangle);

        }

        #endregion

        /// <summary>
        /// The constructor's InitializeComponent call attaches this handler to Paint.
        /// </summary>
        private void Dot_Paint(object sender, PaintEventArgs e)
        {
            DrawBackground(e.Graphics);
        }
    }
}
