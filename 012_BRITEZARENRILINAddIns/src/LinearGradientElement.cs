/*
 * Fills a portion's bounds with a two-color linear gradient from the element's FromColor to its
 * ToColor, in a direction picked by its Tag.
 */
using BRITEZA.IndexCenterCore.Common;
using BRITEZA.RENRILIN.Entity;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace BRITEZA.RENRILIN.AddIns
{
    class LinearGradientElement
    {
        public static void Draw(GBKElement element, PortionInfo pi, int offset, int end, Get getX, float unitWidth, Style style, Graphics g)
        {
            var linearMode = LinearGradientMode.Horizontal;
            // Tag 0 gives a horizontal gradient and 1 a vertical one; any other value keeps
            // horizontal.
            switch (element.Tag)
            {
                case 0: linearMode = LinearGradientMode.Horizontal; break;
                case 1: linearMode = LinearGradientMode.Vertical; break;
            }
            using (Brush brush = new LinearGradientBrush(pi.Bounds, element.FromColor, element.ToColor, linearMode))
            {
                // Only the Fill position type paints anything.
                if (element.PositionType == PositionType.Fill)
                {
                    g.FillRectangle(brush, pi.Bounds);
                }
            }
        }
    }
}
