// Stand-in for the client's chart control (BRITEZA.RENRILIN.Controls.JChart): paints OnDraw into a cached image.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRITEZA.RENRILIN.Controls
{
    public class JChart : UserControl
    {
        private Bitmap image;

        public JChart()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable, true);
        }

        /// <summary>Draws the chart again into its image and repaints it; from any thread.</summary>
        public void Draw()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(Draw));
                return;
            }
            Size size = ClientSize;
            if (size.Width <= 0 || size.Height <= 0)
                return;
            Bitmap bmp = new Bitmap(size.Width, size.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                OnDraw(g, new RectangleF(0, 0, size.Width, size.Height));
            }
            Bitmap old = image;
            image = bmp;
            OnDraw(bmp);
            if (old != null)
                old.Dispose();
            Invalidate();
        }

        /// <summary>Paints the active objects (cursor, tips) over the image again; from any thread.</summary>
        public void DrawActiveObjects()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(DrawActiveObjects));
                return;
            }
            Invalidate();
        }

        /// <summary>Paints the active objects over the shown image; each painted area may be told to cacheRectangle.</summary>
        protected virtual void OnDrawActiveObjects(Graphics g, Action<Rectangle> cacheRectangle)
        {
        }

        /// <summary>Paints the chart; bounds is the whole client area.</summary>
        protected virtual void OnDraw(Graphics g, RectangleF bounds)
        {
        }

        /// <summary>Called with the new image once it is drawn; true when the image was taken in hand.</summary>
        protected virtual bool OnDraw(Bitmap bmp)
        {
            return false;
        }

        /// <summary>The image that the control shows.</summary>
        protected virtual Bitmap GetImage()
        {
            return image;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Draw();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A click gives the chart the keys even when its last active child is hidden (a note's
            // editor): Mono would hand the focus to that child, .NET keeps it on the chart.
            Control child = ActiveControl;
            if (child != null && !child.Visible)
            {
                child.Parent = null;
                child.Parent = this;
            }
            Focus();
            base.OnMouseDown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (image == null)
                Draw();
            Bitmap bmp = GetImage() ?? image;
            if (bmp != null)
                e.Graphics.DrawImage(bmp, 0, 0);
            OnDrawActiveObjects(e.Graphics, r => { });
            base.OnPaint(e);
        }
    }
}
