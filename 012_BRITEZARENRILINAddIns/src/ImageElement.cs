/*
 * Draws one icon element onto a chart portion at each of its positions. The bitmap comes from the
 * stock icon table by tag, or, for tag 0, from a custom .bmp in Temp\Image. Each position becomes
 * a pixel point in one of three ways: as fixed offsets from the portion's top-left, as a bar index
 * and value mapped through the getX callback and XYUtility.GetY, or as percentages of the
 * portion's size. The same alignment and vertical clamping then apply in every mode before the
 * image is drawn.
 */
using System;


using System.Drawing;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.IndexCenterCore.Common;
using System.IO;
namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 本类用于描绘图形页面
    /// </summary>
    internal class ImageElement
    {
        /// <summary>
        /// offset and end limit which bar indexes are drawn in Index mode, and getX turns a bar
        /// index into an x pixel. pi supplies Bounds for every mode and Range and Offset for Index
        /// mode.
        /// </summary>
        public static void Draw(IconElement element, PortionInfo pi, int offset, int end, Get getX, float unitWidth, Style style, Graphics g)
        {
            float x = 0f, y = 0f;
            // When no known icon or custom file is found, a blank 24x24 bitmap is drawn. The
            // bitmap is disposed after drawing, which also releases the custom file.
            Bitmap img = null;

            // A tag other than 0 that is not in StockIcons gets no bitmap here and falls through
            // to the blank one.
            if (ElementUtility.StockIcons.ContainsKey(element.IconTag))
                img = ElementUtility.StockIcons[element.IconTag].ToBitmap();
            else if (element.IconTag == 0)
            {
                string tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp\\Image");
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                if (!string.IsNullOrEmpty(element.CustomIconName))
                {

                    // A name that already contains the extension is used as given; otherwise
                    // ".bmp" is appended, so "flag" becomes flag.bmp in Temp\Image.
                    if (element.CustomIconName.Contains(".bmp") || element.CustomIconName.Contains(".BMP"))
                        tempPath = Path.Combine(tempPath, string.Format("{0}", element.CustomIconName));
                    else
                        tempPath = Path.Combine(tempPath, string.Format("{0}.bmp", element.CustomIconName));

                    if (File.Exists(tempPath))
                        img = new Bitmap(tempPath);
                }
            }
            if (img == null)
                img = new Bitmap(24, 24);
            switch (element.PositionType)
            {
                case PositionType.Fixed:
                    {
                        // In Fixed mode, X_Pos and Y_Pos are pixel offsets from the portion's
                        // top-left, and the image is centred on X_Pos; e.g. Bounds.X 100, X_Pos 50
                        // and width 24 give x = 100 + 50 - 12 = 138.
                        foreach (PositionElement pe in element.PositionList)
                        {
                            // 描图表图片
                            if (pe is PositionElement)
                            {
                                PositionElement ipe = pe as PositionElement;

                                // 计算图片的绝对x坐标
                                x = pi.Bounds.X + ipe.X_Pos - img.Width / 2;
                                // A position whose image would start at or left of x = 0 is not
                                // drawn at all.
                                if (x > 0)
                                {
                                    // 计算图片的绝对y坐标
                                    y = pi.Bounds.Y + ipe.Y_Pos;
                                    // Align 0 centres the image on the anchor, 1 puts its top edge
                                    // there and 2 its bottom edge. Values 3 to 5 ignore the anchor
                                    // and either centre the image in the portion or place it 2
                                    // pixels inside its top or bottom. Any other value leaves the
                                    // anchor as the top edge.
                                    switch (element.Align)
                                    {
                                        case 0://中
                                            y -= img.Height / 2;
                                            break;
                                        case 1://上
                                            break;
                                        case 2://下
                                            y -= img.Height;
                                            break;
                                        case 3://居中
                                            y = pi.Bounds.Top + pi.Bounds.Height / 2 - img.Height / 2;
                                            break;
                                        case 4://居上
                                            y = pi.Bounds.Top + 2;
                                            break;
                                        case 5://居下
                                            y = pi.Bounds.Bottom - img.Height - 2;
                                            break;
                                    }
                                    // Keeps the image inside the portion vertically; e.g. Top 0,
                                    // Bottom 100, height 24 and y = 90 give y = 76.
                                    if (y < pi.Bounds.Top)
                                    {
                                        y = pi.Bounds.Top;
                                    }
                                    else if (y > pi.Bounds.Bottom - img.Height)
                                    {
                                        y = pi.Bounds.Bottom - img.Height;
                                    }
                                    // 绘制图片
                                    g.DrawImage(img, x, y);


                                }
                            }
                        }
                        break;
                    }
                // In Index mode, X_Pos is a bar index. The range test uses X_Pos as it is, while
                // getX receives it truncated to int and shifted by element.Offset.
                case PositionType.Index:
                    {
                        foreach (PositionElement pe in element.PositionList)
                        {
                            // 描图表图片
                            if (pe is PositionElement)
                            {
                                PositionElement ipe = pe as PositionElement;
                                if (ipe.X_Pos >= offset && ipe.X_Pos <= end)
                                {
                                    // 计算图片的绝对x坐标
                                    x = getX((int)ipe.X_Pos + element.Offset) - img.Width / 2;
                                    if (x > 0)
                                    {
                                        // 计算图片的绝对y坐标
                                        y = XYUtility.GetY(ipe.Y_Pos, pi.Range, pi.Offset, pi.Bounds);
                                        // Same alignment and clamping rules as in Fixed mode.
                                        switch (element.Align)
                                        {
                                            case 0://中
                                                y -= img.Height / 2;
                                                break;
                                            case 1://上
                                                break;
                                            case 2://下
                                                y -= img.Height;
                                                break;
                                            case 3://居中
                                                y = pi.Bounds.Top + pi.Bounds.Height / 2 - img.Height / 2;
                                                break;
                                            case 4://居上
                                                y = pi.Bounds.Top + 2;
                                                break;
                                            case 5://居下
                                                y = pi.Bounds.Bottom - img.Height - 2;
                                                break;
                                        }
                                        if (y < pi.Bounds.Top)
                                        {
                                            y = pi.Bounds.Top;
                                        }
                                        else if (y > pi.Bounds.Bottom - img.Height)
                                        {
                                            y = pi.Bounds.Bottom - img.Height;
                                        }
                                        // 绘制图片
                                        g.DrawImage(img, x, y);


                                    }
                                }
                            }
                        }
                        break;
                    }
                // In Rate mode, X_Pos and Y_Pos are percentages of the portion's width and height;
                // e.g. Left 0, Width 400, X_Pos 25 and a 24-pixel image give x = 100 - 12 = 88.
                case PositionType.Rate:
                    {
                        foreach (PositionElement pe in element.PositionList)
                        {
                            // 描图表图片
                            if (pe is PositionElement)
                            {
                                PositionElement ipe = pe as PositionElement;

                                // 计算图片的绝对x坐标
                                x = pi.Bounds.Left + pi.Bounds.Width * ipe.X_Pos / 100 - img.Width / 2;
                                if (x > 0)
                                {
                                    // 计算图片的绝对y坐标
                                    y = pi.Bounds.Top + pi.Bounds.Height * ipe.Y_Pos / 100;
                                    switch (element.Align)
                                    {
                                        case 0://中
                                            y -= img.Height / 2;
                                            break;
                                        case 1://上
                                            break;
                                        case 2://下
                                            y -= img.Height;
                                            break;
                                        case 3://居中
                                            y = pi.Bounds.Top + pi.Bounds.Height / 2 - img.Height / 2;
                                            break;
                                        case 4://居上
                                            y = pi.Bounds.Top + 2;
                                            break;
                                        case 5://居下
                                            y = pi.Bounds.Bottom - img.Height - 2;
                                            break;
                                    }
                                    if (y < pi.Bounds.Top)
                                    {
                                        y = pi.Bounds.Top;
                                    }
                                    else if (y > pi.Bounds.Bottom - img.Height)
                                    {
                                        y = pi.Bounds.Bottom - img.Height;
                                    }
                                    // 绘制图片
                                    g.DrawImage(img, x, y);


                                }
                            }
                        }
                        break;
                    }
            }
            img.Dispose();
        }
    }
}
