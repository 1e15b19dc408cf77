using System;
using System.Drawing;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// Maps between chart pixels and bar indices or values, assuming bars share the width evenly
    /// and values scale linearly with height.
    /// </summary>
    public static class XYUtility
    {
        public const int N = 20;

        /// <summary>
        /// Get the index of the point at the x coordinate
        /// </summary>
        /// <param name="x">Mouse position</param>
        /// <param name="n">Number of points</param>
        /// <param name="offset">Index of the first visible point</param>
        /// <param name="bounds">Total Area</param>
        /// <returns>Index of the point, -1 if the area is empty</returns>
        public static int GetIndex(float x, int n, int offset, RectangleF bounds)
        {
            if (bounds.Width > 0)
            {
                // Truncation toward zero picks the slot under x; with width 400 and 20 bars each
                // slot is 20 wide, so x = bounds.X + 45 gives 2 + offset. A value left of bounds.X
                // rounds toward zero, so it can still land on offset.
                return (int)((x - bounds.X) / GetSpaceX(n, bounds)) + offset;
            }
            else
                return -1;
        }
        /// <summary>
        /// Get coordinates by Subscript  
        /// </summary>
        /// <param name="i">Index of the point</param>
        /// <param name="n">Number of points </param>
        /// <param name="offset">Index of the first visible point</param>
        /// <param name="bounds">Total area</param>
        public static int GetX(int i, int n, int offset, RectangleF bounds)
        {
            // The 0.5 puts x at the centre of the bar slot; with width 400, 20 bars and i - offset
            // = 2, x = 2.5 * 20 + bounds.X = 50 + bounds.X.
            float x = (i - offset + 0.5f) * GetSpaceX(n, bounds) + bounds.X;
            return (int)x;
        }
        /// <summary>
        /// Get the distance between two points 
        ///  </summary>
        public static float GetSpaceX(int n, RectangleF bounds)
        {
            // A zero count falls back to the whole width, which avoids dividing by zero.
            return n == 0 ? bounds.Width : (float)bounds.Width / n;
        }
        /// <summary>
        /// The y coordinate to the value
        /// </summary>
        public static float GetData(float y, float range, float offset, RectangleF bounds)
        {
            if (bounds.Height > 0)
            {
                // Inverse of GetY: y grows downward while values grow upward, so the scaled
                // distance is subtracted from range.
                return range - (y - bounds.Y) / GetSpaceY(range, bounds) - offset;
            }
            else
                return -1;
        }
        /// <summary>
        /// Value to the y
        /// </summary>
        public static float GetY(float data, float range, float offset, RectangleF bounds)
        {
            // With height 200, range 10, offset 0 and data 7, y = 3 * 20 + bounds.Y = 60 +
            // bounds.Y.
            float y = (range - data - offset) * GetSpaceY(range, bounds) + bounds.Y;
            return y;
        }
        /// <summary>
        /// Get the height of one value unit
        /// </summary>
        public static float GetSpaceY(float range, RectangleF bounds)
        {
            // A zero range falls back to the whole height, which avoids dividing by zero.
            return range == 0 ? bounds.Height : bounds.Height / range;
        }
    }
}
