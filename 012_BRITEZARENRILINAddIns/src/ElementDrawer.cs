/*
 * Sends one painting element to the static Draw of the class that handles its concrete type. The
 * portion, offset and end, the x-position delegate, the unit width, the style and the graphics are
 * passed through unchanged. Element and drawer names differ; for example, KLINEElement goes to
 * CandletickElement and BMPElement to BKBMPElement.
 */
using System.Drawing;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.IndexCenterCore.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 按绘图元素的类型交给对应的绘制类
    /// </summary>
    internal static class ElementDrawer
    {
        public static void Draw(IPaintingElement element, PortionInfo pi, int offset, int end, Get getX, float unitWidth, Style style, Graphics g)
        {
            // The type tests run top to bottom and the first match wins, so if one element type
            // derives from another, the derived test must stay above the base one. An element that
            // matches none of the twelve types is skipped, with nothing drawn and no error.
            if (element is KLINEElement)
                CandletickElement.Draw((KLINEElement)element, pi, offset, end, getX, unitWidth, style, g);
            else if (element is STICKLINEElement)
                StickElement.Draw((STICKLINEElement)element, pi, offset, end, getX, unitWidth, style, g);
            else if (element is LineElement)
                StraightLineElement.Draw((LineElement)element, pi, offset, end, getX, unitWidth, style, g);
            else if (element is SLElement)
                SlElement.Draw((SLElement)element, pi, offset, end, getX, unitWidth, style, g);
            else if (element is POLYLINEElement)
                PolyLineElement.Draw((POLYLINEElement)element, pi, offset, end, getX, unitWidth, style, g);
            else if (element is PARTLINEElement)
                PartLineElement.Draw((PARTLINEElement)element, pi, offset, end, getX, unitWidth, style, g);
            else if (element is FILLRGNElement)
                FillRgnElement.Draw((FILLRGNElement)element, pi, offset, end, getX, unitWidth, style, g);
            else if (element is IconElement)
                ImageElement.Draw((IconElement)element, pi, offset, end, getX, unitWidth, style, g);
            else if (element is TEXTElement)
                TextElement.Draw((TEXTElement)element, pi, offset, end, getX, unitWidth, style, g);
            else if (element is BMPElement)
                BKBMPElement.Draw((BMPElement)element, pi, offset, end, getX, unitWidth, style, g);
            else if (element is GBKElement)
                LinearGradientElement.Draw((GBKElement)element, pi, offset, end, getX, unitWidth, style, g);
            else if (element is VERTLINEElement)
                VertLine.Draw((VERTLINEElement)element, pi, offset, end, getX, unitWidth, style, g);
        }
    }
}
