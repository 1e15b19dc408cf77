/*
 * Draws a line element's positions onto a chart panel, taking PositionList two entries at a time
 * with one segment per pair. The pen is built from the element's colour, width and style. With
 * ExtendTag 0 each pair is placed by its position type: as pixel offsets from the panel corner, as
 * a chart X and value mapped through getX and XYUtility.GetY, or as percentages of the panel. Any
 * other ExtendTag maps each pair the second way and extends the line from the first point to the
 * panel's right edge, cut at the bottom or top edge. offset and end bound the X_Pos values drawn
 * in the mapped cases.
 */
using System.Drawing;
using BRITEZA.IndexCenterCore.Common;
using BRITEZA.RENRILIN.Entity;
using System.Drawing.Drawing2D;

namespace BRITEZA.RENRILIN.AddIns
{
  class StraightLineElement
  {
    public static void Draw(LineElement element, PortionInfo pi, int offset, int end, Get getX, float unitWidth, Style style, Graphics g)
    {
      using (Pen pen = new Pen(element.LineColor))
      {
        pen.Width = element.LineWidth;
        switch (element.Style)
        {
          case LineStyle.Dash: pen.DashStyle = DashStyle.Dash; break;
          case LineStyle.DashDot: pen.DashStyle = DashStyle.DashDot; break;
          case LineStyle.Dot: pen.DashStyle = DashStyle.Dot; break;
          // Dots draws the same dotted pattern as Dot.
          case LineStyle.Dots: pen.DashStyle = DashStyle.Dot; break;
          default: pen.DashStyle = DashStyle.Solid; break;
        }

        float x1, x2, y1, y2, slopes1, k, xLeft, xRight;
        if (element.ExtendTag == 0)
        {
          // Reading i + 1 needs an even count of positions.
          for (int i = 0; i < element.PositionList.Count; i += 2)
          {
            switch (element.PositionType)
            {
              case PositionType.AbsoluteXY:
                g.DrawLine(pen,
                  pi.Bounds.X + element.PositionList[i].X_Pos,
                  pi.Bounds.Y + element.PositionList[i].Y_Pos,
                  pi.Bounds.X + element.PositionList[i + 1].X_Pos,
                  pi.Bounds.Y + element.PositionList[i + 1].Y_Pos);
                break;
              case PositionType.AbsoluteY:
                // Only the pair's first X_Pos is checked against offset..end, so a segment whose
                // second end lies outside is still drawn.
                if (element.PositionList[i].X_Pos >= offset && element.PositionList[i].X_Pos <= end)
                {
                  // A NaN value at either end skips the segment.
                  if (!float.IsNaN(element.PositionList[i].Y_Pos) && !float.IsNaN(element.PositionList[i + 1].Y_Pos))
                  {
                    g.DrawLine(pen,
                      getX((int)element.PositionList[i].X_Pos),
                      XYUtility.GetY(element.PositionList[i].Y_Pos, pi.Range, pi.Offset, pi.Bounds),
                      getX((int)element.PositionList[i + 1].X_Pos),
                      XYUtility.GetY(element.PositionList[i + 1].Y_Pos, pi.Range, pi.Offset, pi.Bounds));
                  }
                }
                break;
              case PositionType.RelativelyXY:
                // Percentages of the panel's width and height from its top-left corner, so with
                // Bounds.X of 10 and Width 400 an X_Pos of 50 gives 210.
                g.DrawLine(pen,
                  pi.Bounds.X + pi.Bounds.Width * element.PositionList[i].X_Pos / 100,
                  pi.Bounds.Y + pi.Bounds.Height * element.PositionList[i].Y_Pos / 100,
                  pi.Bounds.X + pi.Bounds.Width * element.PositionList[i + 1].X_Pos / 100,
                  pi.Bounds.Y + pi.Bounds.Height * element.PositionList[i + 1].Y_Pos / 100);
                break;
            }
          }
        }
        else
        {
          for (int i = 0; i < element.PositionList.Count; i += 2)
          {
            x1 = getX((int)element.PositionList[i].X_Pos);
            x2 = getX((int)element.PositionList[i + 1].X_Pos);
            y1 = XYUtility.GetY(element.PositionList[i].Y_Pos, pi.Range, pi.Offset, pi.Bounds);
            y2 = XYUtility.GetY(element.PositionList[i + 1].Y_Pos, pi.Range, pi.Offset, pi.Bounds);
            // Slope and intercept are taken in pixels, where Y grows downward.
            slopes1 = (y2 - y1) / (x2 - x1);
            k = y2 - slopes1 * x2;
            // xLeft ends up holding the end point's Y and xRight its X; they are passed in that
            // order to DrawLine below.
            xLeft = 0;
            xRight = 0;
            if (slopes1 == 0)
            {
              // A flat line runs at y1 out to the right edge.
              xRight = pi.Bounds.Right;
              xLeft = y1;
            }
            else if (slopes1 > 0)
            {
              // A positive slope falls toward the bottom going right. With points (100, 50) and
              // (200, 100) the slope is 0.5 and k is 0, so at Right 500 Y would be 250; with
              // Bottom 200 the end is cut to (400, 200).
              xRight = pi.Bounds.Right;
              xLeft = slopes1 * xRight + k;
              if (xLeft > pi.Bounds.Bottom)
              {
                xLeft = pi.Bounds.Bottom;
                xRight = (xLeft - k) / slopes1;
              }
            }
            else if (slopes1 < 0)
            {
              xRight = pi.Bounds.Right;
              xLeft = slopes1 * xRight + k;
              // A line running up past the panel top is cut where it meets the top edge.
              if (xLeft < pi.Bounds.Top)
              {
                xLeft = pi.Bounds.Top;
                xRight = (xLeft - k) / slopes1;
              }
            }
            // In this mode only AbsoluteY pairs are drawn, and only when the first X_Pos lies in
            // offset..end.
            if (element.PositionType == PositionType.AbsoluteY)
            {
              if (element.PositionList[i].X_Pos >= offset && element.PositionList[i].X_Pos <= end)
              {
                g.DrawLine(pen, x1, y1, xRight, xLeft);
              }
            }
          }
        }
      }
    }
  }
}
