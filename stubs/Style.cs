// Stand-in for the client's drawing style (BRITEZA.RENRILIN.Entity.Style): colours, fonts and drawing helpers.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace BRITEZA.RENRILIN.Entity
{
    public class Style
    {
        public Color BackColor = Color.Black;
        public Color ForeColor = Color.FromArgb(192, 0, 0);
        public Color TagColor = Color.Silver;
        public Color TitleColor = Color.White;
        public Color OtherColor = Color.Yellow;
        public Color EqualColor = Color.White;
        public Color UpColor = Color.Red;
        public Color DownColor = Color.Lime;
        public Color KDownColor = Color.Cyan;
        public Color VolumeColor = Color.Yellow;
        public Color HotColor = Color.FromArgb(0, 0, 128);
        public Color ShadowColor = Color.FromArgb(64, 64, 64);
        public Color DoubleOpenColor = Color.Red;
        public Color DoubleCloseColor = Color.Lime;
        public Color BullOpenColor = Color.OrangeRed;
        public Color BearOpenColor = Color.SpringGreen;
        public Color BullCloseColor = Color.Orange;
        public Color BearCloseColor = Color.Aquamarine;
        public Color BullChangeColor = Color.Magenta;
        public Color BearChangeColor = Color.DeepSkyBlue;
        public Color[] DefineColors = { Color.White, Color.Yellow, Color.Magenta, Color.Lime, Color.Cyan, Color.Red, Color.Orange, Color.DodgerBlue };
        public int RowHeight = 20;
        public Font DefaultFont = new Font(FontFamily.GenericSansSerif, 11f, GraphicsUnit.Pixel);
        public Font DefaultNumberFont = new Font(FontFamily.GenericMonospace, 11f, GraphicsUnit.Pixel);

        /// <summary>Up colour above zero, down colour below, equal colour at zero.</summary>
        public Color GetUpDownColor(float value)
        {
            return value > 0 ? UpColor : value < 0 ? DownColor : EqualColor;
        }

        public void DrawString(string text, Color color, RectangleF bounds, Graphics g)
        {
            DrawString(text, color, bounds, StringAlignment.Near, DefaultFont, g);
        }

        public void DrawString(string text, Color color, RectangleF bounds, StringAlignment alignment, Graphics g)
        {
            DrawString(text, color, bounds, alignment, DefaultFont, g);
        }

        /// <summary>One line of text at the top of bounds, aligned horizontally.</summary>
        public void DrawString(string text, Color color, RectangleF bounds, StringAlignment alignment, Font font, Graphics g)
        {
            using (StringFormat sf = new StringFormat(StringFormatFlags.NoWrap))
            using (Brush b = new SolidBrush(color))
            {
                sf.Alignment = alignment;
                g.DrawString(text, font, b, bounds, sf);
            }
        }

        public void DrawRectangle(RectangleF bounds, Color color, Graphics g)
        {
            DrawRectangle(bounds, color, DashStyle.Solid, g);
        }

        public void DrawRectangle(RectangleF bounds, Color color, DashStyle dashStyle, Graphics g)
        {
            using (Pen p = new Pen(color) { DashStyle = dashStyle })
                g.DrawRectangle(p, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
        }

        public void FillRectangle(RectangleF bounds, Color color, Graphics g)
        {
            using (Brush b = new SolidBrush(color))
                g.FillRectangle(b, bounds);
        }

        public void FillPolygon(PointF[] points, Color color, Graphics g)
        {
            using (Brush b = new SolidBrush(color))
                g.FillPolygon(b, points);
        }

        public void DrawLine(PointF p1, PointF p2, Color color, Graphics g)
        {
            using (Pen p = new Pen(color))
                g.DrawLine(p, p1, p2);
        }

        public void DrawHLine(float y, RectangleF bounds, Color color, Graphics g)
        {
            DrawHLine(y, bounds, color, DashStyle.Solid, g);
        }

        /// <summary>A line at y across bounds.</summary>
        public void DrawHLine(float y, RectangleF bounds, Color color, DashStyle dashStyle, Graphics g)
        {
            using (Pen p = new Pen(color) { DashStyle = dashStyle })
                g.DrawLine(p, bounds.Left, y, bounds.Right, y);
        }

        public void DrawVLine(float x, RectangleF bounds, Color color, Graphics g)
        {
            DrawVLine(x, bounds, color, DashStyle.Solid, g);
        }

        /// <summary>A line at x from the top of bounds to its bottom.</summary>
        public void DrawVLine(float x, RectangleF bounds, Color color, DashStyle dashStyle, Graphics g)
        {
            using (Pen p = new Pen(color) { DashStyle = dashStyle })
                g.DrawLine(p, x, bounds.Top, x, bounds.Bottom);
        }
    }
}
