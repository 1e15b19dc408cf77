/*
 * Draws a named background bitmap stretched over the portion's bounds. The image is looked up in a
 * "Temp\Image" folder under the application base directory, and that folder is created if it is
 * absent. Nothing is drawn when the name is empty or the file does not exist.
 */
using System.Drawing;
using System.IO;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.IndexCenterCore.Common;
namespace BRITEZA.RENRILIN.AddIns
{
    internal class BKBMPElement
    {
        public static void Draw(BMPElement element, PortionInfo pi, int offset, int end, Get getX, float unitWidth, Style style, Graphics g)
        {
            string bkBMP = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Temp\\Image");
            if (!Directory.Exists(bkBMP))
            {
                Directory.CreateDirectory(bkBMP);
            }
            if (!string.IsNullOrEmpty(element.BmpName))
            {
                // The check is case-sensitive and matches anywhere in the name. "a.bmp" is used as
                // is, while "a.Bmp" becomes "a.Bmp.bmp".
                if (element.BmpName.Contains(".bmp") || element.BmpName.Contains(".BMP"))
                {
                    bkBMP = Path.Combine(bkBMP, string.Format("{0}", element.BmpName));
                }
                else
                {
                    bkBMP = Path.Combine(bkBMP, string.Format("{0}.bmp", element.BmpName));
                }
                if (File.Exists(bkBMP))
                {
                    // The bitmap is disposed right after drawing, so the file is not kept open
                    // between paints.
                    using (Bitmap img = new Bitmap(bkBMP))
                    {
                        g.DrawImage(img, pi.Bounds);
                    }
                }
            }
        }
    }
}
