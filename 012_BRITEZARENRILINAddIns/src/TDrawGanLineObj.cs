/*
 * Lets the user draw a line from a start point to an end point on a chart. It also draws six extra
 * lines fanning out from the start point: three to quarter marks on the vertical through the end
 * point, and three to quarter marks on the horizontal through it. Each element keeps its points
 * both as screen X and as date, time and price, and DrawInfoObj converts between the two, so
 * drawing and hit testing rebuild pixel positions from date, time and price. MouseDown creates an
 * element, MouseMove drags its end, and MouseUp drops it again if the release maps to the start's
 * date, time and price. GetSelectedObject puts the element under the pointer into OnIndex and
 * reports how it would change; NPtoXY works on OnIndex, MoveByOffset and Resize take an index, and
 * the XML pair stores and restores each element.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// MouseDown adds a list holder to FData and points CurrInnerIDPos at it. The other methods
    /// then reach the elements through CurrStockLineData.Data, and each element's AccessType
    /// carries its new, modify or delete tag.
    /// </summary>
    public class TDrawGanLineObj : TBaseDrawObject<StockDrawGanLineData, DrawGanLineData>
    {
        #region 基本事件
        /// <summary>
        /// 类初始化
        /// </summary>
        public TDrawGanLineObj()
        {
            // Marks this instance with the dmGanLine mode; the constructor sets up nothing else.
            AnalysisLineMode = AnalysisLineMode.dmGanLine;
        }

        /// <summary>
        /// 增加线的数据
        /// </summary>
        /// <param name="startX"></param>
        /// <param name="startY"></param>
        /// <param name="endX"></param>
        /// <param name="endY"></param>
        private void Add(int startX, int startY, int endX, int endY)
        {
            // Builds one element from two screen points. The X values go into SX and EX as given,
            // while date, time and price come from DrawInfoObj. A conversion that fails leaves
            // that field at its default of 0.
            DrawGanLineData gRow = new DrawGanLineData();
            // otNew starts the element's tag history; later edits push the modify tag onto the
            // same AccessType, and a dropped click pushes the delete tag.
            gRow.AccessType = OperateTag.otNew;
            gRow.AccessTag = GetTag();
            gRow.SX = startX;
            gRow.EX = endX;
            int date;
            int time;
            if (DrawInfoObj.DoConvertXtoN(startX, out date, out time))
            {
                gRow.StartDate = date;
                gRow.StartTime = time;
            }
            if (DrawInfoObj.DoConvertXtoN(endX, out date, out time))
            {
                gRow.EndDate = date;
                gRow.EndTime = time;
            }
            float P;
            if (DrawInfoObj.DoConvertYtoP(startY, out P))
                gRow.StartP = P;
            if (DrawInfoObj.DoConvertYtoP(endY, out P))
                gRow.EndP = P;

            // Without a current list holder the element is built and then discarded; MouseDown
            // creates the holder first when CurrInnerIDPos is -1.
            if (CurrInnerIDPos > -1)
            {
                CurrStockLineData.Data.Add(gRow);
            }
            // Clears any hit-test result so the new element starts unselected.
            OnIndex = -1;
            ResizeMode = DrawResizeMode.rmNone;
        }

        /// <summary>
        /// 画生成线
        /// </summary>
        /// <param name="g"></param>
        /// <param name="n"></param>
        public override void DrawObject(Graphics g, int n)
        {
            // n must be a valid index into the current list. Elements by author sys are skipped
            // while system lines are hidden, and elements carrying the delete tag are never drawn.
            if (!CurrInnerIDValidate())
                return;
            var data = this.CurrStockLineData.Data[n];
            if (data.Author == "sys" && !drawCenter.IsShowSystemLine)
                return;
            if (!OOP.ContainsDelOperateTag(data.AccessType))
            {
                // Both the start and end cells must be among the data DrawInfoObj holds; if either
                // falls outside, the element is not drawn at all.
                if (DrawInfoObj.IsContainsData(data.StartDate, data.StartTime)
                && DrawInfoObj.IsContainsData(data.EndDate, data.EndTime))
                {
                    // Pixels are recomputed from date, time and price on every paint rather than
                    // taken from SX and EX, so the line follows DrawInfoObj's current mapping; a
                    // failed conversion puts that coordinate at 0.
                    float StartX, StartY, EndX, EndY;
                    //横坐标
                    if (!DrawInfoObj.DoConvertNtoX(data.StartDate, data.StartTime, out StartX))
                        StartX = 0;
                    if (!DrawInfoObj.DoConvertNtoX(data.EndDate, data.EndTime, out EndX))
                        EndX = 0;
                    //纵坐标
                    if (!DrawInfoObj.DoConvertPtoY(data.StartP, out StartY))
                        StartY = 0;
                    if (!DrawInfoObj.DoConvertPtoY(data.EndP, out EndY))
                        EndY = 0;

                    Line(g, StartX, StartY, EndX, EndY);

                    // W and L are a quarter of the height and width of the box the two points
                    // span. For start (100,200) and end (180,120), W = -20 and L = 20. The first
                    // loop then draws to (180,180), (180,160) and (180,140), and the second to
                    // (120,120), (140,120) and (160,120).
                    float W = (EndY - StartY) / 4; //上下两线
                    float L = (EndX - StartX) / 4; //上下两线
                    //判断计算将横坐标和纵坐标X轴4等分
                    if (W != 0 && L != 0)
                    {
                        // This block is only reached when both quarters are non-zero. For a
                        // horizontal or vertical main line, all six fan lines would coincide with
                        // it, so only the main line is drawn.
                        float SX, SY;
                        for (int i = 1; i <= 3; i++)
                        {
                            SX = EndX;
                            SY = StartY + (W * i);
                            Line(g, StartX, StartY, SX, SY);
                        }
                        for (int i = 1; i <= 3; i++)
                        {
                            SY = EndY;
                            SX = StartX + (L * i);
                            Line(g, StartX, StartY, SX, SY);
                        }
                    }
                    // The selection marks are drawn after the lines so they sit on top.
                    if (n == SelectedIndex)
                        DrawSelectedFlag(g, this.CurrStockLineData.Data[n]);
                }
            }
        }
        /// <summary>
        /// 重新绘制选中的标识
        /// </summary>
        /// <param name="g">咱资料</param>
        /// <param name="lineData"></param>
        public void DrawSelectedFlag(Graphics g, DrawGanLineData lineData)
        {
            // Passes an 8 by 8 rectangle centred on each end point to the RectangleF overload.
            // With marginX 4, a start at (100,200) gives the square from (96,196) to (104,204). A
            // point outside the drawing area gets no square.
            int marginX = 4;
            float startX, startY, endX, endY;
            //横坐标
            if (!DrawInfoObj.DoConvertNtoX(lineData.StartDate, lineData.StartTime, out startX))
                startX = 0;
            if (!DrawInfoObj.DoConvertNtoX(lineData.EndDate, lineData.EndTime, out endX))
                endX = 0;
            //纵坐标
            if (!DrawInfoObj.DoConvertPtoY(lineData.StartP, out startY))
                startY = 0;
            if (!DrawInfoObj.DoConvertPtoY(lineData.EndP, out endY))
                endY = 0;

            RectangleF rect;
            if (DrawInfoObj.IsInIt(startX, startY))
            {
                rect = new RectangleF(startX - marginX, startY - marginX, marginX * 2, marginX * 2);
                DrawSelectedFlag(g, rect);
            }
            if (DrawInfoObj.IsInIt(endX, endY))
            {
                rect = new RectangleF(endX - marginX, endY - marginX, marginX * 2, marginX * 2);
                DrawSelectedFlag(g, rect);
            }
        }

        /// <summary>
        /// 计算点到线的最小距离
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <param name="pt3"></param>
        /// <returns></returns>
        public float GetMinDistance(PointF pt1, PointF pt2, PointF pt3)
        {
            // Returns the distance from pt3 to the infinite line through pt1 and pt2, not to the
            // segment, so callers must limit the area first. Equal X values mean a vertical line,
            // where the distance is just the X gap; this branch also keeps the code below from
            // dividing by zero, including when both points are equal.
            float M = 0;
            if (pt1.X == pt2.X)  //如果第一个点和第二个点的横坐标相同
            {
                M = (float)Math.Abs(pt3.X - pt1.X);
                return M;
            }

            // K is the slope and B the intercept of y = Kx + B, with B being y1 - K*x1 written
            // over a common denominator. The distance is |K*x - y + B| / sqrt(K*K + 1). For pt1
            // (0,0), pt2 (4,3) and pt3 (0,5): K = 0.75, B = 0, and the distance is 5 / 1.25 = 4.
            float K = (pt2.Y - pt1.Y) / (pt2.X - pt1.X);
            float B = (pt2.X * pt1.Y - pt1.X * pt2.Y) / (pt2.X - pt1.X);

            M = (float)Math.Abs(K * pt3.X - pt3.Y + B) / (float)Math.Sqrt(K * K + 1);

            return M;
        }

        /// <summary>
        /// 计算点到线的最小距离
        /// </summary>
        /// <param name="pt1X"></param>
        /// <param name="pt1Y"></param>
        /// <param name="pt2X"></param>
        /// <param name="pt2Y"></param>
        /// <param name="pt3X"></param>
        /// <param name="pt3Y"></param>
        /// <returns></returns>
        public float GetMinDistance(float pt1X, float pt1Y, float pt2X, float pt2Y, float pt3X, float pt3Y)
        {
            // Same computation as the PointF overload, but on separate coordinates; this is the
            // form GetSelectedObject calls.
            float M = 0;
            if (pt1X == pt2X)  //如果第一个点和第二个点的横坐标相同
            {
                M = (float)Math.Abs(pt3X - pt1X);
                return M;
            }

            float K = (pt2Y - pt1Y) / (pt2X - pt1X);
            float B = (pt2X * pt1Y - pt1X * pt2Y) / (pt2X - pt1X);

            M = (float)Math.Abs(K * pt3X - pt3Y + B) / (float)Math.Sqrt(K * K + 1);

            return M;
        }

        /// <summary>
        /// 获取选中的索引（x,y为绝对坐标）
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public override DrawResizeMode GetSelectedObject(int x, int y)
        {
            // The result is reset first, so an invalid list, an empty list or a miss all return
            // rmNone with OnIndex -1.
            OnIndex = -1;
            ResizeMode = DrawResizeMode.rmNone;

            if (!CurrInnerIDValidate())
                return ResizeMode;
            int count = this.CurrStockLineData.Data.Count;
            if (count == 0)
                return ResizeMode;

            float startX, startY, endX, endY, tX, tY;

            // Every element is tested, and each hit overwrites OnIndex and ResizeMode. When
            // several tests match, the one made last wins: later elements over earlier ones, and
            // within one element the line tests over the end test over the start test.
            for (int i = 0; i < count; i++)
            {
                if (OOP.ContainsDelOperateTag(this.CurrStockLineData.Data[i].AccessType))
                    continue;
                DrawGanLineData gData = this.CurrStockLineData.Data[i];
                //横坐标
                if (!DrawInfoObj.DoConvertNtoX(gData.StartDate, gData.StartTime, out startX))
                    startX = 0;
                if (!DrawInfoObj.DoConvertNtoX(gData.EndDate, gData.EndTime, out endX))
                    endX = 0;
                //纵坐标
                if (!DrawInfoObj.DoConvertPtoY(gData.StartP, out startY))
                    startY = 0;
                if (!DrawInfoObj.DoConvertPtoY(gData.EndP, out endY))
                    endY = 0;

                // tX and tY are the same quarter steps DrawObject uses, so the fan lines tested
                // here are the ones that get drawn.
                tX = (endX - startX) / 4;
                tY = (endY - startY) / 4;

                // A point within 4 pixels in both X and Y of an end grabs that end: a 9-pixel box
                // around it.
                if (Math.Abs(x - startX) <= 4 && Math.Abs(y - startY) <= 4)
                {
                    OnIndex = i;
                    ResizeMode = DrawResizeMode.rmStart;
                }
                if (Math.Abs(x - endX) <= 4 && Math.Abs(y - endY) <= 4)
                {
                    OnIndex = i;
                    ResizeMode = DrawResizeMode.rmEnd;
                }

                //是否选中线上的点
                if ((x - startX) * (endX - startX) >= 0 && (y - startY) * (endY - startY) >= 0)
                {
                    // The condition above keeps only points on the same side of the start as the
                    // end in both X and Y, since GetMinDistance measures to the infinite line. For
                    // start (100,200) and end (180,120), (150,170) passes because 50*80 and
                    // -30*-80 are not negative, while (50,170) fails. A point closer than 3 pixels
                    // to the main line or any fan line selects the whole element for moving.
                    if (GetMinDistance(startX, startY, endX, endY, x, y) < 3)
                    {
                        OnIndex = i;
                        ResizeMode = DrawResizeMode.rmMove;
                    }

                    for (int j = 1; j <= 3; j++)
                    {
                        if (GetMinDistance(startX, startY, endX, startY + tY * j, x, y) < 3)
                        {
                            OnIndex = i;
                            ResizeMode = DrawResizeMode.rmMove;
                        }
                    }
                    for (int j = 1; j <= 3; j++)
                    {
                        if (GetMinDistance(startX, startY, startX + +tX * j, endY, x, y) < 3)
                        {
                            OnIndex = i;
                            ResizeMode = DrawResizeMode.rmMove;
                        }
                    }
                }
            }
            return ResizeMode;
        }
        /// <summary>
        /// 按（dX,dY）偏移量平移,由外部调用的时候，确保dX,dY在一定的范围内
        /// </summary>
        /// <param name="n"></param>
        /// <param name="dX"></param>
        /// <param name="dY"></param>
        /// <returns></returns>
        public override bool MoveByOffset(int n, int dX, int dY)
        {
            // When IsEOF holds for either end with dX > 0, or IsBOF holds with dX < 0, the element
            // is left unchanged and false is returned. A dX of 0 skips both checks.
            DrawGanLineData gData = this.CurrStockLineData.Data[n];
            if (dX > 0)
            {
                if (DrawInfoObj.IsEOF(gData.StartDate, gData.StartTime) ||
                    DrawInfoObj.IsEOF(gData.EndDate, gData.EndTime))
                    return false;
            }
            else if (dX < 0)
            {
                if (DrawInfoObj.IsBOF(gData.StartDate, gData.StartTime) ||
                    DrawInfoObj.IsBOF(gData.EndDate, gData.EndTime))
                    return false;
            }
            // Y comes from the stored prices, is shifted by dY, and is then turned back into a
            // price. A price that cannot be converted gives Y 0 without the shift.
            float sy, ey;
            if (!DrawInfoObj.DoConvertPtoY(gData.StartP, out sy))
                sy = 0;
            else
                sy += dY;
            if (!DrawInfoObj.DoConvertPtoY(gData.EndP, out ey))
                ey = 0;
            else
                ey += dY;

            // X is shifted from the stored SX and EX, not from date and time, so these must match
            // the current chart; NPtoXY refreshes them. Date and time are then recomputed from the
            // new X and keep their old values when the conversion fails.
            gData.SX += dX;
            gData.EX += dX;
            int date;
            int time;
            if (DrawInfoObj.DoConvertXtoN(gData.SX, out date, out time))
            {
                gData.StartDate = date;
                gData.StartTime = time;
            }
            if (DrawInfoObj.DoConvertXtoN(gData.EX, out date, out time))
            {
                gData.EndDate = date;
                gData.EndTime = time;
            }
            float P;
            if (DrawInfoObj.DoConvertYtoP(sy, out P))
                gData.StartP = P;
            if (DrawInfoObj.DoConvertYtoP(ey, out P))
                gData.EndP = P;
            // Records the edit through the modify tag on AccessType, as Resize also does.
            OOP.PushMdyOperateTag(ref gData.AccessType);
            return true;
        }
        /// <summary>
        /// 根据数据计算一级和二级坐标
        /// </summary>
        public override void NPtoXY()
        {
            if (!CurrInnerIDValidate())
                return;
            // Works on the element at OnIndex, which must be a valid index, for example one set by
            // GetSelectedObject. Only SX and EX are refreshed from date and time; there is no
            // stored screen Y to update.
            DrawGanLineData gData = this.CurrStockLineData.Data[OnIndex];
            float value;
            if (DrawInfoObj.DoConvertNtoX(gData.StartDate, gData.StartTime, out value))
                gData.SX = value;
            if (DrawInfoObj.DoConvertNtoX(gData.EndDate, gData.EndTime, out value))
                gData.EX = value;
            CurrStockLineData.Data[OnIndex] = gData;
        }
        /// <summary>
        /// 调整
        /// </summary>
        /// <param name="n"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="ResizeMode"></param>
        /// <returns></returns>
        public override bool Resize(int n, int x, int y, DrawResizeMode ResizeMode)
        {
            // Works only inside the drawing area; outside it nothing changes and false is
            // returned. rmStart moves the start and any other mode moves the end. SX or EX takes
            // the pixel X even when the date conversion fails, and date and time then keep their
            // old values.
            if (DrawInfoObj.IsInIt(x, y))
            {
                int date;
                int time;
                float P;
                DrawGanLineData gData = this.CurrStockLineData.Data[n];
                if (ResizeMode == DrawResizeMode.rmStart)
                {
                    gData.SX = x;  //一级坐标
                    if (DrawInfoObj.DoConvertXtoN(x, out date, out time))
                    {   //二级坐标
                        gData.StartDate = date;
                        gData.StartTime = time;
                    }
                    if (DrawInfoObj.DoConvertYtoP(y, out P))
                        gData.StartP = P;
                }
                else
                {
                    gData.EX = x;
                    if (DrawInfoObj.DoConvertXtoN(x, out date, out time))
                    {
                        gData.EndDate = date;
                        gData.EndTime = time;
                    }
                    if (DrawInfoObj.DoConvertYtoP(y, out P))
                        gData.EndP = P;
                }
                OOP.PushMdyOperateTag(ref gData.AccessType);

                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// 鼠标按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public override bool MouseDown(object sender, MouseEventArgs e)
        {
            // When no list exists for the current security yet, a holder tagged with exchange,
            // security ID and period is added to FData and CurrInnerIDPos is set to its index, so
            // Add has somewhere to append.
            if (CurrInnerIDPos == -1)
            {
                StockDrawGanLineData data = new StockDrawGanLineData();
                data.SecurityExchange = DrawInfoObj.SecurityExchange;
                data.SecurityID = DrawInfoObj.SecurityID;
                data.Periods = DrawInfoObj.DataPeriods;
                data.Data = new List<DrawGanLineData>();
                FData.Add(data);
                CurrInnerIDPos = FData.Count - 1;
            }
            // Start and end both begin at the pointer, giving a zero-length line that MouseMove
            // stretches.
            this.Add(e.X, e.Y, e.X, e.Y);
            return true;
        }

        /// <summary>
        /// 鼠标移动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public override bool MouseMove(object sender, MouseEventArgs e)
        {
            if (!CurrInnerIDValidate())
                return false;
            //从零开始计算,从后面往前面找第一个点
            int count = CurrStockLineData.Data.Count - 1;
            int date, time;
            float P;
            // Only the end of the last element, the one MouseDown just appended, follows the
            // pointer. Outside the drawing area the move is ignored and false is returned.
            if (DrawInfoObj.IsInIt(e.X, e.Y))
            {
                DrawGanLineData last = this.CurrStockLineData.Data[count];
                last.EX = e.X;
                if (DrawInfoObj.DoConvertXtoN(e.X, out date, out time))
                {
                    last.EndDate = date;
                    last.EndTime = time;
                }
                if (DrawInfoObj.DoConvertYtoP(e.Y, out P))
                    last.EndP = P;

                CurrStockLineData.Data[count] = last;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 鼠标松开事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public override bool MouseUp(object sender, MouseEventArgs e)
        {
            if (!CurrInnerIDValidate())
                return false;
            int count = CurrStockLineData.Data.Count;
            //时间
            int date, time;
            // The release point goes through the same conversions Add used for the start, with 0
            // for a failure. The test below therefore compares date, time and price rather than
            // pixels, so a drag that stays on the start bar at the same price also counts as a
            // click.
            if (!DrawInfoObj.DoConvertXtoN(e.X, out date, out time))
            {
                date = 0;
                time = 0;
            }
            //价格
            float P;
            if (!DrawInfoObj.DoConvertYtoP(e.Y, out P))
                P = 0;
            //清除无效数据
            if (CurrStockLineData.Data[count - 1].StartDate == date && CurrStockLineData.Data[count - 1].StartTime == time && CurrStockLineData.Data[count - 1].StartP == P)
            {
                // A click without a drag is dropped; its element, saved at mouse down, goes too.
                OOP.PushDelOperateTag(ref CurrStockLineData.Data[count - 1].AccessType);
                // SaveData runs while the element is still in the list with its delete tag; only
                // after that does RemoveAt take it out.
                SaveData();
                CurrStockLineData.Data.RemoveAt(count - 1);
            }
            // True is returned whether or not the element was dropped.
            return true;
        }
        #endregion

        #region 拓展实体类
        /// <summary>
        /// 生成绘图的XML文件
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="node"></param>
        protected override void EntityObjToXMLData(DrawGanLineData obj, XmlElement node)
        {
            // Each field is written under a short attribute name that XMLDataToEntityObj reads
            // back, so renaming one means changing both methods.
            SetAttributeData(node, "sX", obj.SX.ToString());
            SetAttributeData(node, "eX", obj.EX.ToString());
            SetAttributeData(node, "sD", obj.StartDate.ToString());
            SetAttributeData(node, "sT", obj.StartTime.ToString());
            SetAttributeData(node, "eD", obj.EndDate.ToString());
            SetAttributeData(node, "eT", obj.EndTime.ToString());
            SetAttributeData(node, "sP", obj.StartP.ToString());
            SetAttributeData(node, "eP", obj.EndP.ToString());
        }
        /// <summary>
        /// 生成绘图的实体类
        /// </summary>
        /// <param name="node"></param>
        /// <param name="obj"></param>
        protected override void XMLDataToEntityObj(XmlElement node, DrawGanLineData obj)
        {
            // Reads back the eight attributes EntityObjToXMLData writes, under the same names.
            obj.SX = StrToInt(node.GetAttribute("sX"));
            obj.EX = StrToInt(node.GetAttribute("eX"));
            obj.StartDate = StrToInt(node.GetAttribute("sD"));
            obj.StartTime = StrToInt(node.GetAttribute("sT"));
            obj.EndDate = StrToInt(node.GetAttribute("eD"));
            obj.EndTime = StrToInt(node.GetAttribute("eT"));
            obj.StartP = StrToFloat(node.GetAttribute("sP"));
            obj.EndP = StrToFloat(node.GetAttribute("eP"));
        }
        #endregion
    }
}
