/*
 * Stores the bounds a diagram draws in. Every SetBounds call raises BoundsChanged with the new
 * rectangle, even when it equals the old one. Top and Bottom read from the stored rectangle.
 */
using System.Drawing;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 有绘制边界的图形：记录边界，边界改变时发出BoundsChanged
    /// </summary>
    internal class BoundsDiagram
    {
        /// <summary>
        /// Empty until the first SetBounds, so Top and Bottom read 0 before then.
        /// </summary>
        RectangleF bounds = RectangleF.Empty;
        bool visible = false;

        /// <summary>
        /// 边界改变事件
        /// </summary>
        public event BoundsChanged BoundsChanged;

        /// <summary>
        /// 设置边界
        /// </summary>
        public void SetBounds(RectangleF bounds)
        {
            this.bounds = bounds;
            if (BoundsChanged != null)
            {
                BoundsChanged(bounds);
            }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public float Top
        {
            get { return bounds.Top; }
        }

        public float Bottom
        {
            get { return bounds.Bottom; }
        }
    }
}
