/*
 * Helpers for the OperateTag flags that mark a drawn object as new, modified or deleted, plus a
 * point-in-polygon test. Push and Pop change a flag in place through a ref argument, so callers
 * pass an object's AccessType field directly. The Contains checks read that field back when
 * drawing or hit-testing. PIP is the hit test that tag selection runs against the arrow outline.
 */
using System;

using System.Drawing;

namespace BRITEZA.RENRILIN.AddIns
{
    internal static class OOP
    {
        /// <summary>
        /// True when tag and sub share any set bit, so a sub with several bits matches if just one
        /// of them is present.
        /// </summary>
        public static bool ContainsOperateTag(OperateTag tag, OperateTag sub)
        {
            return ((tag & sub) != 0);
        }

        public static bool ContainsNewOperateTag(OperateTag tag)
        {
            return ContainsOperateTag(tag, OperateTag.otNew);
        }

        public static bool ContainsMdyOperateTag(OperateTag tag)
        {
            return ContainsOperateTag(tag, OperateTag.otMdy);
        }

        public static bool ContainsDelOperateTag(OperateTag tag)
        {
            return ContainsOperateTag(tag, OperateTag.otDel);
        }

        public static void PushOperateTag(ref OperateTag tag, OperateTag sub)
        {
            // The guard makes pushing a flag that is already present a no-op.
            if (!ContainsOperateTag(tag, sub))
                tag = tag | sub;
        }

        public static void PushMdyOperateTag(ref OperateTag tag)
        {
            PushOperateTag(ref tag, OperateTag.otMdy);
        }

        public static void PushDelOperateTag(ref OperateTag tag)
        {
            PushOperateTag(ref tag, OperateTag.otDel);
        }

        public static void PopOperateTag(ref OperateTag tag, OperateTag sub)
        {
            // XOR toggles bits, so without this check popping a flag that is not set would set it;
            // with it, a single flag that is present is cleared.
            if (ContainsOperateTag(tag, sub))
                tag = tag ^ sub;
        }

        public static void PopMdyOperateTag(ref OperateTag tag)
        {
            PopOperateTag(ref tag, OperateTag.otMdy);
        }

        public static void PopDelOperateTag(ref OperateTag tag)
        {
            PopOperateTag(ref tag, OperateTag.otDel);
        }
        /// <summary>
        /// 判断光标是否处于闭合区域内
        /// </summary>
        /// <param name="p">CPoint,光标位置坐标</param>
        /// <param name="data">Array 类型(pat),用于描述区域的点集</param>
        /// <param name="n">区域边界点的个数(边界节点的个数)</param>
        /// <returns>R,判断是否在闭合域内，true为在区域内，false为不在</returns>
        public static bool PIP(PointF p, PointF[] data, int n)
        {
            bool R = false;//轨迹是奇数或偶数标志

            // Casts a ray from p toward smaller Y and counts edge crossings; an odd count leaves R
            // true. Edge i runs from data[i] to data[(i + 1) % n], so the last point joins back to
            // the first; an n of zero skips the loop and returns false.
            for (int i = 0; i < n; i++)
            {
                if ((p.Y < data[i].Y) && (p.Y < data[(i + 1) % n].Y))//两端点都在光标下方,一定不会相交
                    continue;

                else if ((data[i].X <= p.X) && (data[(i + 1) % n].X <= p.X))//两端点都在光标左方,不计相交
                    continue;

                else
                {
                    //计算相邻两点的斜率，计算交点处坐标，与光标位置比较即可
                    float xnsq = (data[(i + 1) % n].X - data[i].X);
                    float ynsq = (data[(i + 1) % n].Y - data[i].Y);
                    // t is how far along the edge X reaches p.X. A vertical edge makes xnsq zero,
                    // and float division then gives an infinite or NaN t that fails the 0..1 test,
                    // so such an edge never counts.
                    float t = (p.X - data[i].X) / xnsq;
                    float yc = t * ynsq + data[i].Y;
                    // Example with the up arrow at tip (100,50) and p = (100,60): edges wholly at
                    // or left of X 100, or wholly below Y 60, are skipped. Edge (106,56)-(100,50)
                    // gives t = 1 and yc = 50 <= 60, the only flip, so p is inside.
                    if (yc <= p.Y && t >= 0 && t <= 1)
                    {
                        R = !R; //与射线相交一次,轨迹反转
                    }
                }
            }

            return R;
        }
    }
}
