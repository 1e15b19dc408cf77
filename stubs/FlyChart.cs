// Stand-in for the client's floating chart window (BRITEZA.RENRILIN.Controls.FlyChart) and its dialog base (FrmDialogBase).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRITEZA.RENRILIN.Controls
{
    /// <summary>A borderless window over the owner's top-left corner that paints OnDraw like a JChart.</summary>
    public class FlyChart : Form
    {
        readonly Control owner;
        Bitmap image;

        public FlyChart(Control owner)
        {
            this.owner = owner;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>Draws the window again (OnDraw may change its size, then it draws once more).</summary>
        public void Draw()
        {
            for (int i = 0; i < 2; i++)
            {
                Size size = ClientSize;
                if (size.Width <= 0 || size.Height <= 0)
                    return;
                Bitmap bmp = new Bitmap(size.Width, size.Height);
                using (Graphics g = Graphics.FromImage(bmp))
                    OnDraw(g, new RectangleF(0, 0, size.Width, size.Height));
                if (image != null)
                    image.Dispose();
                image = bmp;
                if (ClientSize == size)
                    break;
            }
            Invalidate();
        }

        protected virtual void OnDraw(Graphics g, RectangleF bounds)
        {
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible && owner.IsHandleCreated)
                Location = owner.PointToScreen(new Point(1, 21));
            base.OnVisibleChanged(e);
        }

        /// <summary>The window only shows figures: the keys stay with the owner.</summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            owner.Focus();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (image != null)
                e.Graphics.DrawImage(image, 0, 0);
        }
    }

    /// <summary>A fixed dialog centred on its owner.</summary>
    public class FrmDialogBase : Form
    {
        public FrmDialogBase()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
        }
    }
}
