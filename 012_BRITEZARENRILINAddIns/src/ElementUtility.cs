/*
 * Gathers drawing helpers for chart elements and a chart that paints an extra layer over its
 * image. ElementUtility holds static icon tables that fill themselves on first read and a pixel
 * recolouring routine. It also has geometry that turns a point, a slope and a length or panel
 * bounds into a two-point segment, intersects two lines, or compares the Y order of two point
 * pairs. TierChart copies the image the base chart produces and lets a subclass draw on that copy
 * through OnDrawTier. GetImage then hands back the copy, so the layer shows without the base image
 * being changed.
 */
using System.Collections.Generic;
using System.Drawing;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Controls;
using System;

namespace BRITEZA.RENRILIN.AddIns
{
  class ElementUtility
  {
    /// <summary>
    /// Filled lazily by Icons; it is static, so one table is shared by every caller.
    /// </summary>
    private static Dictionary<int,Icon> icons = new Dictionary<int,Icon>();

    /// <summary>
    /// Paints every pixel whose alpha is not zero with color, alpha included, and leaves fully
    /// transparent pixels as they are. A shape keeps its outline but takes one flat colour, and a
    /// half-transparent edge pixel takes color's own alpha. The bitmap is changed in place, with
    /// one GetPixel and one SetPixel per pixel.
    /// </summary>
    public static void SetBitmapColor(Bitmap bmp, Color color)
    {
      for (int i = 0; i < bmp.Width; i++)
      {
        for (int j = 0; j < bmp.Height; j++)
        {
          if (!bmp.GetPixel(i, j).A.Equals((byte)0))
            bmp.SetPixel(i, j, color);
        }
      }
    }

    public static Dictionary<int, Icon> Icons
    {
      get
      {
        // The table is filled only while it is empty, so the resources are read on the first
        // access and the same dictionary is returned afterwards, with keys 1 to 36. Callers get
        // the live dictionary, so a change one of them makes is seen by every later reader.
        if (icons.Count == 0)
        {
          icons.Add(1, Resource._01);
          icons.Add(2, Resource._02);
          icons.Add(3, Resource._03);
          icons.Add(4, Resource._04);
          icons.Add(5, Resource._05);
          icons.Add(6, Resource._06);
          icons.Add(7, Resource._07);
          icons.Add(8, Resource._08);
          icons.Add(9, Resource._09);
          icons.Add(10, Resource._10);
          icons.Add(11, Resource._11);
          icons.Add(12, Resource._12);
          icons.Add(13, Resource._13);
          icons.Add(14, Resource._14);
          icons.Add(15, Resource._15);
          icons.Add(16, Resource._16);
          icons.Add(17, Resource._17);
          icons.Add(18, Resource._18);
          icons.Add(19, Resource._19);
          icons.Add(20, Resource._20);
          icons.Add(21, Resource._21);
          icons.Add(22, Resource._22);
          icons.Add(23, Resource._23);
          icons.Add(24, Resource._24);
          icons.Add(25, Resource._25);
          icons.Add(26, Resource._26);
          icons.Add(27, Resource._27);
          icons.Add(28, Resource._28);
          icons.Add(29, Resource._29);
          icons.Add(30, Resource._30);
          icons.Add(31, Resource._31);
          icons.Add(32, Resource._32);
          icons.Add(33, Resource._33);
          icons.Add(34, Resource._34);
          icons.Add(35, Resource._35);
          icons.Add(36, Resource._36);
        }
        return icons;
      }
    }

    private static Dictionary<int, Icon> stockIcons = new Dictionary<int, Icon>();
    public static Dictionary<int, Icon> StockIcons
    {
      get
      {
        // Filled the same way as Icons on first access, with keys 1 to 15.
        if (stockIcons.Count == 0)
        {
          stockIcons.Add(1, Resource._011);
          stockIcons.Add(2, Resource._012);
          stockIcons.Add(3, Resource._013);
          stockIcons.Add(4, Resource._014);
          stockIcons.Add(5, Resource._015);
          stockIcons.Add(6, Resource._016);
          stockIcons.Add(7, Resource._017);
          stockIcons.Add(8, Resource._018);
          stockIcons.Add(9, Resource._019);
          stockIcons.Add(10, Resource._110);
          stockIcons.Add(11, Resource._111);
          stockIcons.Add(12, Resource._112);
          stockIcons.Add(13, Resource._113);
          stockIcons.Add(14, Resource._114);
          stockIcons.Add(15, Resource._115);
        }
        return stockIcons;
      }
    }

    /// <summary>
    /// 通过斜率和线长获取斜线两点
    /// </summary>
    public static PointF[] GetSLPoint(PointF p0, int extendTag, float slopes, float length, PortionInfo pi)
    {
      // In every branch extendTag picks the shape. Tag 1 runs length back from p0. Tag 2 runs
      // length each way, so p0 is the middle of a segment 2 × length long. Any other value runs
      // length forward from p0. posOut[0] is p0 except with tag 2.
      float yGap = 0;
      float xGap = 0;
      PointF[] posOut = new PointF[2];
      // A zero slope gives a horizontal segment, where back means toward smaller X.
      if (slopes == 0)
      {
        switch (extendTag)
        {
          case 1:
            posOut[0] = p0;
            posOut[1].X = posOut[0].X - length;
            posOut[1].Y = posOut[0].Y;
            break;
          case 2:
            posOut[0].X = p0.X - length;
            posOut[0].Y = p0.Y;
            posOut[1].X = p0.X + length;
            posOut[1].Y = p0.Y;
            break;
          default:
            posOut[0] = p0;
            posOut[1].X = posOut[0].X + length;
            posOut[1].Y = posOut[0].Y;
            break;
        }
      }
      // An infinite (or NaN) slope gives a vertical segment.
      else if (float.IsNaN(slopes) || float.IsInfinity(slopes))
      {
        switch (extendTag)
        {
          // Here tag 1 runs toward smaller Y, the top of the screen, and the default toward larger
          // Y.
          case 1:
            posOut[0] = p0;
            posOut[1].X = posOut[0].X;
            posOut[1].Y = posOut[0].Y - length;
            break;
          case 2:
            posOut[0].X = p0.X;
            posOut[0].Y = p0.Y - length;
            posOut[1].X = p0.X;
            posOut[1].Y = p0.Y + length;
            break;
          default:
            posOut[0] = p0;
            posOut[1].X = posOut[0].X;
            posOut[1].Y = posOut[0].Y + length;
            break;
        }
      }
      else
      {
        // The gaps split length along the line so that xGap² + yGap² = length². With slope 0.75
        // and length 10 the root is 1.25, so xGap is 8 and yGap is 6. A negative slope turns yGap
        // negative, so the same end-point formulas below serve both signs.
        if (slopes > 0)
        {
          yGap = length * Convert.ToSingle(Math.Abs(slopes)) / Convert.ToSingle(Math.Sqrt(1 + slopes * slopes));
          xGap = length / Convert.ToSingle(Math.Sqrt(1 + slopes * slopes));
        }
        else
        {
          yGap = length * Convert.ToSingle(Math.Abs(slopes)) / Convert.ToSingle(Math.Sqrt(1 + slopes * slopes)) * -1;
          xGap = length / Convert.ToSingle(Math.Sqrt(1 + slopes * slopes));
        }
        switch (extendTag)
        {
          case 1:
            posOut[0] = p0;
            posOut[1].X = posOut[0].X - xGap;
            posOut[1].Y = posOut[0].Y + yGap;
            break;
          case 2:
            posOut[0].X = p0.X - xGap;
            posOut[0].Y = p0.Y + yGap;
            posOut[1].X = p0.X + xGap;
            posOut[1].Y = p0.Y - yGap;
            break;
          default:
            // Moving forward subtracts yGap, so with screen Y growing downward a positive slope
            // rises to the right; the 0.75 example ends at (p0.X + 8, p0.Y − 6).
            posOut[0] = p0;
            posOut[1].X = posOut[0].X + xGap;
            posOut[1].Y = posOut[0].Y - yGap;
            break;
        }
      }
      return posOut;
    }

    /// <summary>
    /// Takes the ends' X from offset and end instead of from length, and works out each Y along the
    /// line through p0 as y = p0.Y + (x − p0.X) × slopes. Here a positive slope makes Y grow as X
    /// grows, the opposite screen direction to the other overload. With p0 (100, 50), slope 0.5 and
    /// end 140 the default case ends at (140, 70); tag 1 with offset 60 ends at (60, 30).
    /// </summary>
    public static PointF[] GetSLPoint(PointF p0, int extendTag, float slopes, float length, PortionInfo pi, int offset, int end)
    {
      PointF[] posOut = new PointF[2];
      switch (extendTag)
      {
        case 1:
          posOut[0] = p0;
          posOut[1].X = offset;
          posOut[1].Y = posOut[0].Y - (p0.X - offset) * slopes;
          break;
        case 2:
          posOut[0].X = offset;
          posOut[0].Y = p0.Y - (p0.X - offset) * slopes;
          posOut[1].X = end;
          posOut[1].Y = p0.Y + (end - p0.X) * slopes;
          break;
        default:
          posOut[0] = p0;
          posOut[1].X = end;
          posOut[1].Y = posOut[0].Y + (end - p0.X) * slopes;
          break;
      }
      return posOut;
    }

    /// <summary>
    /// For a positive length this gives the same gaps as GetSLPoint, but the slope's sign is
    /// applied in the branches below instead of in yGap. For a zero or negative length the gaps
    /// come from pi's bounds: yGap and xGap reach from p0 down to the bottom edge, and yGap1 and
    /// xGap1 reach from p0 up to the top edge. Each x gap is its y gap divided by |slopes|.
    /// </summary>
    public static PointF[] GetSLPoint1(PointF p0, int extendTag, float slopes, float length, PortionInfo pi)
    {
      PointF[] posOut = new PointF[2];
      float yGap;
      float xGap;
      float yGap1;
      float xGap1;
      if (length > 0)
      {
        yGap = length * Convert.ToSingle(Math.Abs(slopes)) / Convert.ToSingle(Math.Sqrt(1 + slopes * slopes));
        xGap = length / Convert.ToSingle(Math.Sqrt(1 + slopes * slopes));
        // With a positive length this second pair is zero, so in tag 2 the side that uses it
        // collapses onto p0 and the segment runs one way only.
        yGap1 = 0;
        xGap1 = 0;
      }
      else 
      {
        // With Top 0, Bottom 200, p0.Y 50 and slope 2 this gives yGap 150, xGap 75, yGap1 50 and
        // xGap1 25.
        yGap=pi.Bounds.Bottom-p0.Y;
        // A zero slope makes these x gaps infinite. Every case below that meets a zero slope with
        // this length takes Left or Right from the bounds instead.
        xGap = Convert.ToSingle(yGap/Math.Abs(slopes)); 
        yGap1 = p0.Y - pi.Bounds.Top;
        xGap1 = Convert.ToSingle(yGap1 / Math.Abs(slopes));
      }

      switch (extendTag)
      {
        case 1:
          // A zero or negative length runs to the panel's edges, as above.
          if (slopes == 0 && length <= 0)
          {
            posOut[0] = p0;
            posOut[1].X = pi.Bounds.Left;
            posOut[1].Y = p0.Y;
          }
          else if (slopes > 0 && length <= 0)
          {
            posOut[0] = p0;
            posOut[1].X = p0.X - xGap1;
            posOut[1].Y = p0.Y + yGap1;
          }
          else if (slopes >= 0 && length > 0)
          {
            // A zero slope with a positive length lands here and gives a horizontal segment, since
            // yGap is 0.
            posOut[0] = p0;
            posOut[1].X = p0.X - xGap;
            posOut[1].Y = p0.Y + yGap;
          }
          else if (slopes < 0 && length <= 0)
          {
            posOut[0] = p0;
            posOut[1].X = p0.X - xGap1;
            posOut[1].Y = p0.Y - yGap1;
          }
          else if (slopes < 0 && length > 0)
          {
            posOut[0] = p0;
            posOut[1].X = p0.X - xGap;
            posOut[1].Y = p0.Y - yGap;
          }

          break;
        case 2:
          if (slopes == 0 && length <= 0)
          {
            posOut[0].X = pi.Bounds.Right;
            posOut[0].Y = p0.Y;
            posOut[1].X = pi.Bounds.Left;
            posOut[1].Y = p0.Y;
          }
          else if (slopes > 0)
          {
            posOut[0].X = p0.X - xGap1;
            posOut[0].Y = p0.Y + yGap1;
            posOut[1].X = p0.X + xGap;
            posOut[1].Y = p0.Y - yGap;
          }
          else if (slopes < 0)
          {
            posOut[0].X = p0.X - xGap;
            posOut[0].Y = p0.Y - yGap;
            posOut[1].X = p0.X + xGap1;
            posOut[1].Y = p0.Y + yGap1;
          }

          break;
        default:
          // Forward runs to the right.
          if (slopes == 0 && length <= 0)
          {
            posOut[0] = p0;
            posOut[1].X = pi.Bounds.Right;
            posOut[1].Y = p0.Y;
          }
          else if (slopes > 0)
          {
            // For a positive length these are the same end points as in GetSLPoint's default case.
            posOut[0] = p0;
            posOut[1].X = p0.X + xGap;
            posOut[1].Y = p0.Y - yGap;
          }
          else if (slopes < 0)
          {
            posOut[0] = p0;
            posOut[1].X = p0.X + xGap;
            posOut[1].Y = p0.Y + yGap;
          }
          break;
      }
      return posOut;
    }

    /// <summary>
    /// Intersects the infinite lines through a1–a2 and b1–b2, not the segments, so the result may
    /// lie outside both. A vertical line has no slope and is marked NaN, and two NaNs need their
    /// own test because NaN never equals NaN. Parallel or both-vertical lines return Point.Empty,
    /// which cannot be told apart from a real crossing at (0, 0).
    /// </summary>
    public static Point GetCrossPoint(Point a1, Point a2, Point b1, Point b2)
    {
      float k1 = (a1.X == a2.X ? float.NaN : ((float)(a1.Y - a2.Y)) / (float)(a1.X - a2.X));
      float k2 = (b1.X == b2.X ? float.NaN : ((float)(b1.Y - b2.Y)) / (float)(b1.X - b2.X));
      if (k1 == k2 || (float.IsNaN(k1) && float.IsNaN(k2))) return Point.Empty;
      else
      {
        float b;
        if (float.IsNaN(k1))
        {
          b = b1.Y - (k2 * b1.X);
          return new Point { X = a1.X, Y = (int)(k2 * a1.X + b) };
        }
        else if (float.IsNaN(k2))
        {
          b = a1.Y - (k1 * a1.X);
          return new Point { X = b1.X, Y = (int)(k1 * b1.X + b) };
        }
        else
        {
          // With two sloped lines, x = (b_b − b_a) / (k1 − k2). For a from (0, 0) to (10, 10) and
          // b from (0, 10) to (10, 0), k1 is 1, k2 is −1, b_a is 0 and b_b is 10, so x is 5 and y
          // is 5.
          float b_a = a1.Y - (k1 * a1.X);
          float b_b = b1.Y - (k2 * b1.X);
          Point p;
          p = new Point();
          p.X = (int)(((float)(b_b - b_a)) / (k1 - k2));
          // X is truncated to an int first and Y is worked out from the truncated X, so Y lies on
          // a's line at that whole X.
          p.Y = (int)(k1 * p.X + b_a);
          return p;
        }
      }
    }

    /// <summary>
    /// Same steps as the Point version without truncation; returns PointF.Empty for parallel or
    /// both-vertical lines.
    /// </summary>
    public static PointF GetCrossPoint(PointF a1, PointF a2, PointF b1, PointF b2)
    {
      float k1 = (a1.X == a2.X ? float.NaN : ((float)(a1.Y - a2.Y)) / (float)(a1.X - a2.X));
      float k2 = (b1.X == b2.X ? float.NaN : ((float)(b1.Y - b2.Y)) / (float)(b1.X - b2.X));
      if (k1 == k2 || (float.IsNaN(k1) && float.IsNaN(k2))) return PointF.Empty;
      else
      {
        float b;
        if (float.IsNaN(k1))
        {
          b = b1.Y - (k2 * b1.X);
          return new PointF { X = a1.X, Y = (k2 * a1.X + b) };
        }
        else if (float.IsNaN(k2))
        {
          b = a1.Y - (k1 * a1.X);
          return new PointF { X = b1.X, Y = (k1 * b1.X + b) };
        }
        else
        {
          float b_a = a1.Y - (k1 * a1.X);
          float b_b = b1.Y - (k2 * b1.X);
          PointF p;
          p = new PointF();
          p.X = ((float)(b_b - b_a)) / (k1 - k2);
          p.Y = k1 * p.X + b_a;
          return p;
        }
      }
    }

    /// <summary>
    /// Reads only the Y of each point, pairing a1 with b1 and a2 with b2. It is true when a1.Y ≤
    /// b1.Y and a2.Y ≥ b2.Y, or the reverse, so a tie at either pair counts. With a1.Y 10, b1.Y 20,
    /// a2.Y 30 and b2.Y 25 the order flips and the result is true. X is never read.
    /// </summary>
    public static bool Cross(Point a1, Point a2, Point b1, Point b2)
    {
      if ((a1.Y <= b1.Y && a2.Y >= b2.Y) || (a1.Y >= b1.Y && a2.Y <= b2.Y))
        return true;
      else
        return false;
    }

    /// <summary>
    /// Same Y-order test on PointF.
    /// </summary>
    public static bool Cross(PointF a1, PointF a2, PointF b1, PointF b2)
    {
      if ((a1.Y <= b1.Y && a2.Y >= b2.Y) || (a1.Y >= b1.Y && a2.Y <= b2.Y))
        return true;
      else
        return false;
    }

    #region ExtendHandLine核心算法
    /// <summary>
    /// Works out where the lines through point1–point2 and point3–point4 meet and writes the result
    /// to resultPoint. The Y values are negated so the arithmetic runs with Y growing upward, and
    /// the result's Y is negated back. The points are copies, so the caller's values are untouched.
    /// Equal slopes divide by zero here and give infinite or NaN coordinates, and two vertical
    /// lines give a NaN Y.
    /// </summary>
    public static void GetCommonPoint(PointF point1, PointF point2, PointF point3, PointF point4, ref PointF resultPoint)
    {
      point1.Y = -point1.Y;
      point2.Y = -point2.Y;
      point3.Y = -point3.Y;
      point4.Y = -point4.Y;

      float k1 = (point2.X == point1.X ? float.NaN : ((point2.Y - point1.Y) / (point2.X - point1.X)));
      float k2 = (point4.X == point3.X ? float.NaN : ((point4.Y - point3.Y) / (point4.X - point3.X)));
      float b1, b2, x, y;
      if (float.IsNaN(k1))
      {
        b1 = point3.Y - k2 * point3.X;
        x = point1.X;
        y = k2 * x + b1;
        resultPoint.X = x;
        resultPoint.Y = -y;
      }
      else if (float.IsNaN(k2))
      {
        b1 = point1.Y - k1 * point1.X;
        x = point3.X;
        y = k1 * x + b1;
        resultPoint.X = x;
        resultPoint.Y = -y;
      }
      else
      {
        b1 = point1.Y - k1 * point1.X;
        b2 = point3.Y - k2 * point3.X;
        x = (b2 - b1) / (k1 - k2);
        y = k1 * x + b1;
        resultPoint.X = x;
        resultPoint.Y = -y;
      }
    }
    #endregion
  }

  public class TierChart : JChart
  {
    /// <summary>
    /// Reads as true whatever is assigned.
    /// </summary>
    public bool Tier
    {
      get { return true; }
      set { }
    }

    /// <summary>
    /// Layered copy of the last image drawn; it is null until the first draw and is disposed and
    /// replaced on every redraw.
    /// </summary>
    private Bitmap cacheImage = null;

    /// <summary>
    /// Hands out the layered copy rather than the base image.
    /// </summary>
    protected override Bitmap GetImage()
    {
      if (Tier)
      {
        return cacheImage;
      }
      else
      {
        return base.GetImage();
      }
    }

    /// <summary>
    /// Sealed, so the layer is drawn here and subclasses paint it through OnDrawTier; returns true
    /// after drawing on a copy of bmp.
    /// </summary>
    protected sealed override bool OnDraw(Bitmap bmp)
    {
      if (Tier)
      {
        DrawTier(bmp);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Redraws the layer from base.GetImage(), the image without the layer, so repeated calls do
    /// not stack layers. When InvokeRequired is true it calls itself again through Invoke, so the
    /// drawing runs on the thread that owns the chart.
    /// </summary>
    public void DrawTier()
    {
      if (InvokeRequired)
      {
        Invoke(new Action(DrawTier));
      }
      else
      {
        DrawTier(base.GetImage());
      }
    }

    private void DrawTier(Bitmap bmp)
    {
      if (Tier && bmp != null)
      {
        // Draws on a copy so the base image stays unlayered; the previous copy is disposed.
        if (cacheImage != null)
          cacheImage.Dispose();
        cacheImage = bmp.Clone() as Bitmap;
        using (Graphics g = Graphics.FromImage(cacheImage))
        {
          // A Graphics made from a bitmap has VisibleClipBounds covering that bitmap, so bounds is
          // the whole image.
          OnDrawTier(g, g.VisibleClipBounds);
        }
        // Invalidate asks for a repaint, so the new copy is shown through GetImage.
        Invalidate();
      }
    }

    /// <summary>
    /// Subclasses override this to paint the layer; the default draws nothing, leaving the copy
    /// equal to the base image.
    /// </summary>
    protected virtual void OnDrawTier(Graphics g, RectangleF bounds)
    {

    }
  }
}
