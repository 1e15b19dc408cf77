/*
 * Shows a blue Dot away from the form's corner, renders it to a 20 by 20 bitmap, and expects its
 * centre pixel in the fill colour.
 */
using System.Drawing;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIns;
using Xunit;

namespace Tests
{
    public class DotTests
    {
        [Fact]
        public void ADotAwayFromTheCornerPaintsItsEllipseOnItsFace()
        {
            using (Form f = new Form())
            {
                Dot dot = new Dot { Location = new Point(40, 30), Size = new Size(20, 20), FillColor = Color.Blue };
                f.Controls.Add(dot);
                f.Show();
                Bitmap bmp = new Bitmap(20, 20);
                // Because it is drawn at the bitmap's origin, the centre pixel (10, 10) lies
                // inside the ellipse.
                dot.DrawToBitmap(bmp, new Rectangle(0, 0, 20, 20));
                Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(10, 10).ToArgb());
            }
        }
    }
}
