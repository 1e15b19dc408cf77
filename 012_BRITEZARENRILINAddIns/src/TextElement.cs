/*
 * Draws an element's text at each of its positions in a chart panel. The base point comes from the
 * position type, either a chart X and value mapped through getX and XYUtility.GetY, pixel offsets
 * from the panel corner, or percentages of the panel. Align then moves that point. Y is clamped so
 * the text's full height sits inside the panel, and X is kept at zero or more, before DrawString
 * runs. The same align-and-clamp steps are repeated for each position type.
 */
using System.Drawing;
using BRITEZA.IndexCenterCore.Common;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.AddIns
{
  class TextElement
  {
    public static void Draw(TEXTElement element, PortionInfo pi, int offset, int end, Get getX, float unitWidth, Style style, Graphics g)
    {
      using (Brush pen = new SolidBrush(element.TextColor))
      {
        SizeF sizeF;
        // The text is measured in the font it is drawn in below, so alignment and clamping use
        // the drawn size.
        sizeF = g.MeasureString(element.Text, SystemFonts.DefaultFont);

        float fx = 0;
        float fy = 0;
        switch (element.PositionType)
        {
          case PositionType.AbsoluteY:
            foreach (PositionElement position in element.PositionList)
            {
              // Only positions inside offset..end are drawn. element.Offset is added to X_Pos
              // before mapping, so it shifts the text by that many getX input steps.
              if (position.X_Pos >= offset && position.X_Pos <= end)
              {
                fx = getX.Invoke((int)position.X_Pos + element.Offset);
                // A mapped X of zero or less skips the position, while the other position types
                // accept zero.
                if (fx > 0)
                {
                  fy = XYUtility.GetY(position.Y_Pos, pi.Range, pi.Offset, pi.Bounds);

                  // Align 0 centres the text on the point (a text 60 wide moves left 30), 1 starts
                  // it at the point, and 2 ends it there. Align 3, 4 and 5 drop the point's Y and
                  // put the text at the panel's vertical middle, 1 pixel below its top, or 1 pixel
                  // above its bottom. Any other value leaves the point as it is.
                  switch (element.Align)
                  {
                    case 0: fx -= sizeF.Width / 2; break;
                    case 1: break;
                    //右对齐
                    case 2: fx -= sizeF.Width; break;
                    //垂直对齐
                    case 3: fy = pi.Bounds.Top + pi.Bounds.Height / 2 - sizeF.Height / 2; break;
                    //上对齐
                    case 4: fy = pi.Bounds.Top + 1; break;
                    //下对齐
                    case 5: fy = pi.Bounds.Bottom - sizeF.Height - 1; break;
                  }

                  // With Top 0, Bottom 100 and a text 14 high, Y 95 becomes 86 and Y −5 becomes 0.
                  if (fy < pi.Bounds.Top)
                  {
                    fy = pi.Bounds.Top;
                  }
                  else if (fy > pi.Bounds.Bottom - sizeF.Height)
                  {
                    fy = pi.Bounds.Bottom - sizeF.Height;
                  }
                  // X is held at zero, the left of the drawing surface, not at the panel's Left.
                  if (fx < 0)
                  {
                    fx = 0;
                  }
                  // After the clamp this test only fails when the panel is shorter than the text.
                  // Bottom − height is then above Top, neither clamped value passes, and the text
                  // is not drawn.
                  if (fy >= pi.Bounds.Top && fy <= pi.Bounds.Bottom - sizeF.Height)
                  {
                    g.DrawString(element.Text, SystemFonts.DefaultFont, pen, fx, fy);
                  }
                }
              }
            }
            break;
          case PositionType.AbsoluteXY:
            foreach (PositionElement position in element.PositionList)
            {
              // X_Pos and Y_Pos are pixel offsets from the panel's top-left corner here, and
              // offset..end is not applied.
              fx = pi.Bounds.X + position.X_Pos;
              if (fx >= 0)
              {
                fy = pi.Bounds.Y + position.Y_Pos;

                switch (element.Align)
                {
                  case 0: fx -= sizeF.Width / 2; break;
                  case 1: break;
                  //右对齐
                  case 2: fx -= sizeF.Width; break;
                  //垂直对齐
                  case 3: fy = pi.Bounds.Top + pi.Bounds.Height / 2 - sizeF.Height / 2; break;
                  //上对齐
                  case 4: fy = pi.Bounds.Top + 1; break;
                  //下对齐
                  case 5: fy = pi.Bounds.Bottom - sizeF.Height - 1; break;
                }

                if (fy < pi.Bounds.Top)
                {
                  fy = pi.Bounds.Top;
                }
                else if (fy > pi.Bounds.Bottom - sizeF.Height)
                {
                  fy = pi.Bounds.Bottom - sizeF.Height;
                }
                if (fx < 0)
                {
                  fx = 0;
                }
                if (fy >= pi.Bounds.Top && fy <= pi.Bounds.Bottom - sizeF.Height)
                {
                  g.DrawString(element.Text, SystemFonts.DefaultFont, pen, fx, fy);
                }
              }
            }
            break;
          case PositionType.RelativelyXY:
            foreach (PositionElement position in element.PositionList)
            {
              // Percentages of the panel, so X_Pos 25 on a panel 300 wide starting at Left 20
              // gives 95.
              fx = pi.Bounds.Left + pi.Bounds.Width * position.X_Pos / 100;
              if (fx >= 0)
              {
                fy = pi.Bounds.Top + pi.Bounds.Height * position.Y_Pos / 100;

                switch (element.Align)
                {
                  case 0: fx -= sizeF.Width / 2; break;
                  case 1: break;
                  //右对齐
                  case 2: fx -= sizeF.Width; break;
                  //垂直对齐
                  case 3: fy = pi.Bounds.Top + pi.Bounds.Height / 2 - sizeF.Height / 2; break;
                  //上对齐
                  case 4: fy = pi.Bounds.Top + 1; break;
                  //下对齐
                  case 5: fy = pi.Bounds.Bottom - sizeF.Height - 1; break;
                }

                if (fy < pi.Bounds.Top)
                {
                  fy = pi.Bounds.Top;
                }
                else if (fy > pi.Bounds.Bottom - sizeF.Height)
                {
                  fy = pi.Bounds.Bottom - sizeF.Height;
                }
                if (fx < 0)
                {
                  fx = 0;
                }
                if (fy >= pi.Bounds.Top && fy <= pi.Bounds.Bottom - sizeF.Height)
                {
                  g.DrawString(element.Text, SystemFonts.DefaultFont, pen, fx, fy);
                }
              }
            }
            break;
        }
      }
    }
  }
}
