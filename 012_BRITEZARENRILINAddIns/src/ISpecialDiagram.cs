/*
 * Contract for a special diagram. It is initialized with K-line data, stock data and an XY status,
 * can return a K-line data array built from the one it is given, draws elements and a tip, and
 * adds entries to a context menu.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.AddIns
{
    interface ISpecialDiagram
    {
        /// <summary>
        /// getBounds is an Action taking a Rectangle, so the implementation passes bounds out to
        /// the caller rather than receiving them.
        /// </summary>
        void DrawActiveObject(Action<Rectangle> getBounds, Style style, Graphics g);
        void DrawElement(int i, float x, RectangleF bounds, Style style, Graphics g);
        float DrawTip( RectangleF bounds, Style style, Graphics g);
        void Init(KLineData[] kd,StockData sd, XYStatus xyStatus);
        KLineData[] GetKLineData(KLineData[] kd);
        void AppendContextMenuStrip(ContextMenuStrip menu);
        void Reset();
    }
}
