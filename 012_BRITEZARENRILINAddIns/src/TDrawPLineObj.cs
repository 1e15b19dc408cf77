/*
 * Lets the user draw five parallel lines defined by three points: a start, an end, and a third
 * point N that the last line passes through. The first line joins start and end, and the others
 * are copies of it shifted by a quarter, a half, three quarters and the full offset from start to
 * N. Each point is kept as screen X and as date, time and price, converted through DrawInfoObj,
 * and drawing and hit testing rebuild pixel positions from date, time and price. MouseDown creates
 * an element with N placed 20 pixels right of and below the pointer, MouseMove drags only the end,
 * and MouseUp drops a click without a drag. GetSelectedObject picks the element and the point or
 * line under the pointer for the move and resize methods.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// Elements are DrawPLineData held in CurrStockLineData.Data. WHnX, NDate, NTime and NP hold
    /// the third point the same way SX, StartDate, StartTime and StartP hold the start.
    /// </summary>
    public class TDrawPLineObj : TBaseDrawObject<StockDrawPLineData, DrawPLineData>
    {
        #region 基本指标

        public TDrawPLineObj()
        {
            // Marks this instance with the dmPLine mode; nothing else is set up here.
            AnalysisLineMode = AnalysisLineMode.dmPLine;
        }
        /// <summary>
        /// 画P线
        /// </summary>
        /// <param name="startX">横坐标</param>
        /// <param name="startY">纵坐标</param>
        /// <param name="endX">横坐标</param>
        /// <param name="endY">纵坐标</param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void Add(int startX, int startY, int endX, int endY, int x, int y)
        {
            // Builds one element from three screen points, keeping the X values as given and
            // converting each point to date, time and price. A failed conversion leaves that field
            // at its default; OnIndex and ResizeMode are not touched.
            DrawPLineData rowData = new DrawPLineData();
            rowData.AccessType = OperateTag.otNew;
            rowData.AccessTag = GetTag();
            rowData.SX = startX;
            rowData.EX = endX;
            rowData.WHnX = x;
            int date;
            int time;
            //横坐标
            if (DrawInfoObj.DoConvertXtoN(startX, out date, out time))
            {
                rowData.StartDate = date;
                rowData.StartTime = time;
            }
            if (DrawInfoObj.DoConvertXtoN(endX, out date, out time))
            {
                rowData.EndDate = date;
                rowData.EndTime = time;
            }
            if (DrawInfoObj.DoConvertXtoN(x, out date, out time))
            {
                rowData.NDate = date;
                rowData.NTime = time;
            }
            float P;
            //纵坐标
            if (DrawInfoObj.DoConvertYtoP(startY, out P))
                rowData.StartP = P;
            if (DrawInfoObj.DoConvertYtoP(endY, out P))
                rowData.EndP = P;
            if (DrawInfoObj.DoConvertYtoP(y, out P))
                rowData.NP = P;

            // Without a current list holder the element is discarded; MouseDown creates one first
            // when CurrInnerIDPos is -1.
            if (CurrInnerIDPos > -1)
            {
                CurrStockLineData.Data.Add(rowData);
            }
        }

        /// <summary>
        /// 画P线
        /// </summary>
        /// <param name="g"></param>
        /// <param name="n"></param>
        public override void DrawObject(Graphics g, int n)
        {
            // n must be a valid index. Lines by author sys are skipped while system lines are
            // hidden, and elements with the delete tag are never drawn. All three points must also
            // fall in the data DrawInfoObj holds, otherwise nothing is drawn.
            if (!CurrInnerIDValidate())
            {
                return;
            }
            var data = this.CurrStockLineData.Data[n];
            if (data.Author == "sys" && !drawCenter.IsShowSystemLine)
                return;
            if (!OOP.ContainsDelOperateTag(data.AccessType))
            {
                if (DrawInfoObj.IsContainsData(data.StartDate, data.StartTime)
                    && DrawInfoObj.IsContainsData(data.EndDate, data.EndTime)
                    && DrawInfoObj.IsContainsData(data.NDate, data.NTime))
                {
                    // Pixel positions are rebuilt from date, time and price on each paint; a
                    // failed conversion sets that coordinate to 0.
                    float StartX, StartY, EndX, EndY, NX, NY;
                    //横坐标
                    if (!DrawInfoObj.DoConvertNtoX(data.StartDate, data.StartTime, out StartX))
                        StartX = 0;
                    if (!DrawInfoObj.DoConvertNtoX(data.EndDate, data.EndTime, out EndX))
                        EndX = 0;
                    if (!DrawInfoObj.DoConvertNtoX(data.NDate, data.NTime, out NX))
                        NX = 0;
                    //纵坐标
                    if (!DrawInfoObj.DoConvertPtoY(data.StartP, out StartY))
                        StartY = 0;
                    if (!DrawInfoObj.DoConvertPtoY(data.EndP, out EndY))
                        EndY = 0;
                    if (!DrawInfoObj.DoConvertPtoY(data.NP, out NY))
                        NY = 0;

                    float SN = (NX - StartX) / 4; //上下两线
                    float MN = (NY - StartY) / 4; //上下两线

                    //画VAB结构
                    Line(g, StartX, StartY, EndX, EndY);
                    // The line through N is drawn on its own before the three inner copies; it
                    // equals the case i = 4 of the loop.
                    Line(g, StartX + SN * 4, StartY + MN * 4, EndX + SN * 4, EndY + MN * 4);
                    for (int i = 1; i <= 3; i++)
                        Line(g, StartX + SN * i, StartY + MN * i, EndX + SN * i, EndY + MN * i);

                    // Selection marks are drawn last so they sit on top of the lines.
                    if (n == SelectedIndex)
                        DrawSelectedFlag(g, data);
                }
            }
        }
        /// <summary>
        /// 重新绘制选中的标识
        /// </summary>
        /// <param name="g">咱资料</param>
        /// <param name="lineData"></param>
        public void DrawSelectedFlag(Graphics g, DrawPLineData lineData)
        {
            // Passes an 8 by 8 rectangle centred on each of the three points to the RectangleF
            // overload, skipping points outside the drawing area. N gets a mark too, since it can
            // be dragged on its own.
            int marginX = 4;
            float startX, startY, endX, endY, NX, NY;
            RectangleF rect;
            //横坐标
            if (!DrawInfoObj.DoConvertNtoX(lineData.StartDate, lineData.StartTime, out startX))
                startX = 0;
            if (!DrawInfoObj.DoConvertNtoX(lineData.EndDate, lineData.EndTime, out endX))
                endX = 0;
            if (!DrawInfoObj.DoConvertNtoX(lineData.NDate, lineData.NTime, out NX))
                NX = 0;
            //纵坐标
            if (!DrawInfoObj.DoConvertPtoY(lineData.StartP, out startY))
                startY = 0;
            if (!DrawInfoObj.DoConvertPtoY(lineData.EndP, out endY))
                endY = 0;
            if (!DrawInfoObj.DoConvertPtoY(lineData.NP, out NY))
                NY = 0;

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
            if (DrawInfoObj.IsInIt(NX, NY))
            {
                rect = new RectangleF(NX - marginX, NY - marginX, marginX * 2, marginX * 2);
                DrawSelectedFlag(g, rect);
            }
        }

        /// <summary>
        /// 获取选中的索引（x,y为绝对坐标）
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public override DrawResizeMode GetSelectedObject(int x, int y)
        {
            // The result is reset first, so an invalid or empty list, or a miss, returns rmNone
            // with OnIndex -1. Each hit overwrites the result, so the last matching element in the
            // list wins, and within one element a line hit wins over a point hit.
            OnIndex = -1;
            ResizeMode = DrawResizeMode.rmNone;

            if (!CurrInnerIDValidate())
                return ResizeMode;
            int count = this.CurrStockLineData.Data.Count;
            if (count == 0)
                return ResizeMode;

            //判断平行布线开始线的端点坐标
            float startX, startY;
            //判断平行布线最后一根线的端点坐标
            float endX, endY;
            //平行布线第三条有端点坐标
            float NX, NY;
            for (int i = 0; i < count; i++)
            {
                DrawPLineData data = this.CurrStockLineData.Data[i];
                if (OOP.ContainsDelOperateTag(data.AccessType))
                    continue;
                //横坐标
                if (!DrawInfoObj.DoConvertNtoX(data.StartDate, data.StartTime, out startX))
                    startX = 0;
                if (!DrawInfoObj.DoConvertNtoX(data.EndDate, data.EndTime, out endX))
                    endX = 0;
                if (!DrawInfoObj.DoConvertNtoX(data.NDate, data.NTime, out NX))
                    NX = 0;
                //纵坐标
                if (!DrawInfoObj.DoConvertPtoY(data.StartP, out startY))
                    startY = 0;
                if (!DrawInfoObj.DoConvertPtoY(data.EndP, out endY))
                    endY = 0;
                if (!DrawInfoObj.DoConvertPtoY(data.NP, out NY))
                    NY = 0;

                float SN = (NX - startX) / 4; //上下两线
                float MN = (NY - startY) / 4; //上下两线
                // W is the slope of the main line and so of all five lines. The 0.01 added to the
                // X span keeps a vertical line from dividing by zero: with equal X ends, W = dY /
                // 0.01, a large value that sends the test below to the X branch.
                double W = (endY - startY) / ((double)(endX - startX + 0.01)); //斜率

                // Being within 4 pixels in X and Y of the start or end grabs that end; near N
                // gives rmResize, which Resize uses to move N alone.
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
                if (Math.Abs(x - NX) <= 4 && Math.Abs(y - NY) <= 4)
                {
                    OnIndex = i;
                    ResizeMode = DrawResizeMode.rmResize;
                }
                //循环判断是否包含在平行线范围内
                for (int j = 0; j <= 4; j++)
                {
                    // Line j runs from start and end shifted by j quarters of the offset to N,
                    // with j = 0 the main line and j = 4 the line through N. The two products are
                    // not positive only when x lies between the line's two X ends and y between
                    // its two Y ends, so the point must be inside that line's box.
                    if ((x - (startX + SN * j)) * (x - (endX + SN * j)) <= 0 && (y - (startY + MN * j)) * (y - (endY + MN * j)) <= 0)
                    {
                        //如果选中的是横的，判断有效码内坐标是否正确
                        if (Math.Abs(W) <= 1)
                        {
                            // For a flat line, |W| <= 1, the test is the vertical gap between the
                            // point and line j. For start (100,200) and end (200,150), W is about
                            // -0.5, and for (150,176) the gap is about |50 * -0.5 + 24| = 1, below
                            // 3, so the element is selected for moving.
                            if (Math.Abs((x - (startX + SN * j)) * W - (y - (startY + MN * j))) < 3)
                            {

                                OnIndex = i;
                                ResizeMode = DrawResizeMode.rmMove;

                            }
                        }
                        else
                        {
                            // For a steep line the gap is measured along X, because the Y offset
                            // divided by W gives the X the line has at that height; this keeps the
                            // 3-pixel tolerance from shrinking as the line steepens. With equal X
                            // ends W is huge, so this reduces to the plain X gap.
                            if (Math.Abs((y - (startY + MN * j)) / W - (x - (startX + SN * j))) < 3)
                            {

                                OnIndex = i;
                                ResizeMode = DrawResizeMode.rmMove;

                            }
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
            // With dX > 0 the move is refused if IsEOF holds for any of the three points, and with
            // dX < 0 if IsBOF does; the element is then unchanged and false is returned. A dX of 0
            // skips both checks.
            DrawPLineData pData = this.CurrStockLineData.Data[n];
            if (dX > 0)
            {
                if (DrawInfoObj.IsEOF(pData.StartDate, pData.StartTime) ||
                    DrawInfoObj.IsEOF(pData.EndDate, pData.EndTime) ||
                    DrawInfoObj.IsEOF(pData.NDate, pData.NTime))
                    return false;
            }
            else if (dX < 0)
            {
                if (DrawInfoObj.IsBOF(pData.StartDate, pData.StartTime) ||
                    DrawInfoObj.IsBOF(pData.EndDate, pData.EndTime) ||
                    DrawInfoObj.IsBOF(pData.NDate, pData.NTime))
                    return false;
            }
            // Screen Ys are taken from the stored prices before the X fields change. The prices
            // are then converted back from these Ys moved by dY.
            float startY, endY, NY;
            // A price that fails to convert gives Y 0, and dY is still added to it below.
            if (!DrawInfoObj.DoConvertPtoY(pData.StartP, out startY))    //价格坐标
                startY = 0;
            if (!DrawInfoObj.DoConvertPtoY(pData.EndP, out endY))
                endY = 0;
            if (!DrawInfoObj.DoConvertPtoY(pData.NP, out NY))
                NY = 0;

            // X is shifted from the stored SX, EX and WHnX, not from date and time, so these must
            // match the current chart; NPtoXY refreshes them. Each point then gets date and time
            // from its new X and a price from its shifted Y, keeping old values where a conversion
            // fails.
            pData.SX += dX;
            pData.EX += dX;
            pData.WHnX += dX;
            int date, time;
            if (DrawInfoObj.DoConvertXtoN(pData.SX, out date, out time))
            {
                pData.StartDate = date;
                pData.StartTime = time;
            }
            float P;
            if (DrawInfoObj.DoConvertYtoP(startY + dY, out P))
                pData.StartP = P;
            if (DrawInfoObj.DoConvertXtoN(pData.EX, out date, out time))
            {
                pData.EndDate = date;
                pData.EndTime = time;
            }
            if (DrawInfoObj.DoConvertYtoP(endY + dY, out P))
                pData.EndP = P;
            if (DrawInfoObj.DoConvertXtoN(pData.WHnX, out date, out time))
            {
                pData.NDate = date;
                pData.NTime = time;
            }
            if (DrawInfoObj.DoConvertYtoP(NY + dY, out P))
                pData.NP = P;
            // Records the edit through the modify tag on AccessType.
            OOP.PushMdyOperateTag(ref pData.AccessType);
            return true;
        }
        /// <summary>
        /// 根据数据计算一级和二级坐标
        /// </summary>
        public override void NPtoXY()
        {
            if (!CurrInnerIDValidate())
            {
                return;
            }
            // Uses OnIndex, which must be a valid index. Refreshes SX, EX and WHnX from the stored
            // dates and times so a later MoveByOffset starts from pixel values that match the
            // chart. Prices need nothing here, since no screen Y is stored.
            DrawPLineData pData = this.CurrStockLineData.Data[OnIndex];
            float value;
            if (DrawInfoObj.DoConvertNtoX(pData.StartDate, pData.StartTime, out value))
                pData.SX = value;
            if (DrawInfoObj.DoConvertNtoX(pData.EndDate, pData.EndTime, out value))
                pData.EX = value;
            if (DrawInfoObj.DoConvertNtoX(pData.NDate, pData.NTime, out value))
                pData.WHnX = value;

            this.CurrStockLineData.Data[OnIndex] = pData;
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
            // n must be a valid index, and there is no drawing-area check. The screen X is set
            // even when the date conversion fails, leaving date and time as they were. rmStart,
            // rmEnd and rmResize move the start, end and N respectively; any other mode moves no
            // point, yet the element still gets the modify tag and true is returned.
            DrawPLineData pData = this.CurrStockLineData.Data[n];
            int date, time;
            float P;
            switch (ResizeMode)
            {
                case DrawResizeMode.rmStart:
                    {
                        pData.SX = x;   //一级坐标
                        if (DrawInfoObj.DoConvertXtoN(x, out date, out time))
                        {   //二级坐标
                            pData.StartDate = date;
                            pData.StartTime = time;
                        }
                        if (DrawInfoObj.DoConvertYtoP(y, out P))
                            pData.StartP = P;
                    }
                    break;
                case DrawResizeMode.rmEnd:
                    {
                        pData.EX = x;
                        if (DrawInfoObj.DoConvertXtoN(x, out date, out time))
                        {
                            pData.EndDate = date;
                            pData.EndTime = time;
                        }
                        if (DrawInfoObj.DoConvertYtoP(y, out P))
                            pData.EndP = P;
                    }
                    break;
                case DrawResizeMode.rmResize:
                    {
                        pData.WHnX = x;
                        if (DrawInfoObj.DoConvertXtoN(x, out date, out time))
                        {
                            pData.NDate = date;
                            pData.NTime = time;
                        }
                        if (DrawInfoObj.DoConvertYtoP(y, out P))
                            pData.NP = P;
                    }
                    break;
            }
            OOP.PushMdyOperateTag(ref pData.AccessType);
            return true;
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
            // Add can append.
            if (CurrInnerIDPos == -1)
            {
                StockDrawPLineData data = new StockDrawPLineData();
                data.SecurityExchange = DrawInfoObj.SecurityExchange;
                data.SecurityID = DrawInfoObj.SecurityID;
                data.Periods = DrawInfoObj.DataPeriods;
                data.Data = new List<DrawPLineData>();
                FData.Add(data);
                CurrInnerIDPos = FData.Count - 1;
            }
            // Start and end begin at the pointer, while N is set 20 pixels right and 20 down so
            // the five lines start spread apart. N is converted to date and price now and keeps
            // that place while only the end is dragged.
            this.Add(e.X, e.Y, e.X, e.Y, e.X + 20, e.Y + 20);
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
            int count = this.CurrStockLineData.Data.Count - 1;
            int date, time;
            float P;
            // Only the end of the last element, the one MouseDown appended, follows the pointer,
            // and N stays where MouseDown put it. Outside the drawing area nothing changes and
            // false is returned.
            if (DrawInfoObj.IsInIt(e.X, e.Y))
            {
                DrawPLineData last = this.CurrStockLineData.Data[count];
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
            // The release point is converted like the start, with 0 for a failure, so a click is
            // detected by equal date, time and price rather than equal pixels. A small drag that
            // stays on the start bar at the same price is also dropped.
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
                // SaveData runs while the element is still in the list with the delete tag;
                // RemoveAt takes it out only afterwards.
                SaveData();
                CurrStockLineData.Data.RemoveAt(count - 1);
            }
            // True is returned whether the element was kept or dropped.
            return true;
        }
        /// <summary>
        /// 生成绘图的XML文件
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="node"></param>
        protected override void EntityObjToXMLData(DrawPLineData obj, XmlElement node)
        {
            // Twelve fields, four for each point, go out under short attribute names that
            // XMLDataToEntityObj reads back, so renaming one means changing both methods.
            SetAttributeData(node, "sX", obj.SX.ToString());
            SetAttributeData(node, "eX", obj.EX.ToString());
            SetAttributeData(node, "whnX", obj.WHnX.ToString());
            SetAttributeData(node, "sD", obj.StartDate.ToString());
            SetAttributeData(node, "sT", obj.StartTime.ToString());
            SetAttributeData(node, "eD", obj.EndDate.ToString());
            SetAttributeData(node, "eT", obj.EndTime.ToString());
            SetAttributeData(node, "nD", obj.NDate.ToString());
            SetAttributeData(node, "nT", obj.NTime.ToString());
            SetAttributeData(node, "sP", obj.StartP.ToString());
            SetAttributeData(node, "eP", obj.EndP.ToString());
            SetAttributeData(node, "nP", obj.NP.ToString());
        }
        /// <summary>
        /// 生成绘图的实体类
        /// </summary>
        /// <param name="node"></param>
        /// <param name="obj"></param>
        protected override void XMLDataToEntityObj(XmlElement node, DrawPLineData obj)
        {
            // Reads back the twelve attributes EntityObjToXMLData writes, under the same names.
            obj.SX = StrToInt(node.GetAttribute("sX"));
            obj.EX = StrToInt(node.GetAttribute("eX"));
            obj.WHnX = StrToInt(node.GetAttribute("whnX"));
            obj.StartDate = StrToInt(node.GetAttribute("sD"));
            obj.StartTime = StrToInt(node.GetAttribute("sT"));
            obj.EndDate = StrToInt(node.GetAttribute("eD"));
            obj.EndTime = StrToInt(node.GetAttribute("eT"));
            obj.NDate = StrToInt(node.GetAttribute("nD"));
            obj.NTime = StrToInt(node.GetAttribute("nT"));
            obj.StartP = StrToFloat(node.GetAttribute("sP"));
            obj.EndP = StrToFloat(node.GetAttribute("eP"));
            obj.NP = StrToFloat(node.GetAttribute("nP"));
        }
        #endregion
    }
}
