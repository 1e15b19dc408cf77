/*
 * Provides chart drawing tools: a straight line, a line segment, a set of golden-ratio price
 * levels, and the data layout for a parallel line. Each tool keeps one container per security and
 * period in FData, and CurrInnerIDPos selects the current one. Elements store anchors as bar
 * date/time and price, not pixels, and DrawInfoObj converts them to screen coordinates at every
 * draw, hit test, move and resize. Drawing runs MouseDown (adds an element), then MouseMove
 * (stretches the last element), then MouseUp (keeps and selects it, or drops a bare click).
 * GetSelectedObject fills OnIndex and ResizeMode before MoveByOffset or Resize acts on index n,
 * and OOP operate tags record new, modified and deleted state for saving.
 */
namespace BRITEZA.RENRILIN.AddIns
{
    //数据存储
    #region 画线
    public class DrawLineData : BaseObjData
    {
        //计算使用
        public TDrawLineObj DrawObj;
        /// <summary>
        /// DrawObj is the owning tool; the point properties convert through its DrawInfoObj, so it
        /// must be set before they are used. The deltas hold the pixel gap between the point last
        /// assigned and where its stored anchor converts back. For example, if X=103 finds a bar
        /// that converts back to X=100, startDeltaX = 100 - 103 = -3, and the getter returns 100 -
        /// (-3) = 103, exactly where the point was put.
        /// </summary>
        public float startDeltaX, startDeltaY, endDeltaX, endDeltaY;

        /// <summary>
        /// The getter converts the stored date/time and price to pixels and subtracts the deltas.
        /// If either conversion fails, that axis uses 0 before the delta is subtracted.
        /// </summary>
        public System.Drawing.PointF StartPoint
        {
            get
            {
                float x;
                if (!DrawObj.DrawInfoObj.DoConvertNtoX(this.StartDate, this.StartTime, out x))
                    x = 0;

                float y;
                if (!DrawObj.DrawInfoObj.DoConvertPtoY(this.StartP, out y))
                    y = 0;

                return new System.Drawing.PointF(x - this.startDeltaX, y - this.startDeltaY);
            }
            set
            {
                // Reset on every assignment, so HaveChanged reports only whether this assignment
                // changed the date, time or price.
                haveChanged = false;

                int fDate, fTime;
                // If X cannot be converted to a bar, StartDate and StartTime keep their old values
                // and only the price can change.
                if (DrawObj.DrawInfoObj.DoConvertXtoN(value.X, out fDate, out fTime))
                {
                    if (fDate != this.StartDate)
                    {
                        this.StartDate = fDate;
                        haveChanged = true;
                    }

                    if (fTime != this.StartTime)
                    {
                        this.StartTime = fTime;
                        haveChanged = true;
                    }
                }

                float fP;
                if (DrawObj.DrawInfoObj.DoConvertYtoP(value.Y, out fP))
                {
                    if (fP != this.StartP)
                    {
                        this.StartP = fP;
                        haveChanged = true;
                    }
                }

                //计算修正
                float dX, dY;

                // The deltas are recomputed from the anchor as it now stands, even when nothing
                // changed. The getter therefore returns value exactly, as long as both conversions
                // succeed.
                if (DrawObj.DrawInfoObj.DoConvertNtoX(this.StartDate, this.StartTime, out dX))
                {
                    this.startDeltaX = dX - value.X;
                }

                if (DrawObj.DrawInfoObj.DoConvertPtoY(this.StartP, out dY))
                {
                    this.startDeltaY = dY - value.Y;
                }
            }
        }
        /// <summary>
        /// Mirrors StartPoint using the End anchor fields and endDeltaX/endDeltaY.
        /// </summary>
        public System.Drawing.PointF EndPoint
        {
            get
            {
                float x;
                if (!DrawObj.DrawInfoObj.DoConvertNtoX(this.EndDate, this.EndTime, out x))
                    x = 0;

                float y;
                if (!DrawObj.DrawInfoObj.DoConvertPtoY(this.EndP, out y))
                    y = 0;

                return new System.Drawing.PointF(x - this.endDeltaX, y - this.endDeltaY);
            }
            set
            {
                haveChanged = false;

                int fDate, fTime;
                if (DrawObj.DrawInfoObj.DoConvertXtoN(value.X, out fDate, out fTime))
                {
                    if (fDate != this.EndDate)
                    {
                        this.EndDate = fDate;
                        haveChanged = true;
                    }

                    if (fTime != this.EndTime)
                    {
                        this.EndTime = fTime;
                        haveChanged = true;
                    }
                }

                float fP;
                if (DrawObj.DrawInfoObj.DoConvertYtoP(value.Y, out fP))
                {
                    if (fP != this.EndP)
                    {
                        this.EndP = fP;
                        haveChanged = true;
                    }
                }

                //计算修正
                float dX, dY;

                if (DrawObj.DrawInfoObj.DoConvertNtoX(this.EndDate, this.EndTime, out dX))
                {
                    this.endDeltaX = dX - value.X;
                }

                if (DrawObj.DrawInfoObj.DoConvertPtoY(this.EndP, out dY))
                {
                    this.endDeltaY = dY - value.Y;
                }
            }
        }
        /// <summary>
        /// The date and time pick the bar, and P is the price. These six fields are the persisted
        /// anchors; the deltas are not.
        /// </summary>
        public int StartDate;
        public int StartTime;
        public int EndDate;
        public int EndTime;
        public float StartP;
        public float EndP;
        /// <summary>
        /// Round-trips through pixels. Each setter finds a new anchor and recomputes its delta, so
        /// the point lands at its old pixel position plus (dx, dy). For example, start (40,60) with
        /// dx=5, dy=-2 gives (45,58).
        /// </summary>
        public void Offset(int dx, int dy)
        {
            System.Drawing.PointF pStart = this.StartPoint;
            pStart.X = pStart.X + dx;
            pStart.Y = pStart.Y + dy;
            this.StartPoint = pStart;
            System.Drawing.PointF pEnd = this.EndPoint;
            pEnd.X = pEnd.X + dx;
            pEnd.Y = pEnd.Y + dy;
            this.EndPoint = pEnd;
        }
    }
    /// <summary>
    /// Binds the generic per-security container to DrawLineData. MouseDown fills its
    /// SecurityExchange, SecurityID, Periods and Data list.
    /// </summary>
    public class StockDrawLineData : BaseStockObjData<DrawLineData>
    {
    }
    //显示介质
    public class TDrawLineObj : TBaseDrawObject<StockDrawLineData, DrawLineData>
    {
        /// <summary>
        /// Sets the tool mode to dmLine; the segment subclass replaces it with dmLineSegment.
        /// </summary>
        public TDrawLineObj() : base()
        {
            AnalysisLineMode = AnalysisLineMode.dmLine;
        }

        /// <summary>
        /// DrawObj is assigned before the points because the point setters convert through it. Each
        /// new element gets the otNew tag and a fresh GetTag value. It is appended only when a
        /// container is current; otherwise it is discarded. The int Point converts implicitly to
        /// PointF.
        /// </summary>
        private void Add(int startX, int startY, int endX, int endY, int selected, float slope)
        {
            DrawLineData data = new DrawLineData();
            data.DrawObj = this;
            data.AccessType = OperateTag.otNew;
            data.AccessTag = GetTag();

            data.StartPoint = new System.Drawing.Point(startX, startY);
            data.EndPoint = new System.Drawing.Point(endX, endY);

            if (CurrInnerIDPos > -1)
            {
                CurrStockLineData.Data.Add(data);
            }
        }

        /// <summary>
        /// n indexes the current container's Data list.
        /// </summary>
        public override void DrawObject(System.Drawing.Graphics g, int n)
        {
            if (!CurrInnerIDValidate())
                return;

            DrawLineData dt = CurrStockLineData.Data[n];
            // Lines whose Author is "sys" are hidden unless drawCenter.IsShowSystemLine is on.
            if ((dt.Author == "sys") && (!drawCenter.IsShowSystemLine))
                return;

            if (!OOP.ContainsDelOperateTag(dt.AccessType))
            {
                // Both anchors must lie in the loaded data; otherwise nothing is drawn, since a
                // failed conversion would place a point at 0.
                if ((DrawInfoObj.IsContainsData(dt.StartDate, dt.StartTime)) && (DrawInfoObj.IsContainsData(dt.EndDate, dt.EndTime)))
                {
                    System.Drawing.PointF s = dt.StartPoint;
                    System.Drawing.PointF e = dt.EndPoint;
                    this.LineEx(g, s.X, s.Y, e.X, e.Y);

                    if (n == this.SelectedIndex)
                        DrawSelectedFlag(g, s.X, s.Y, e.X, e.Y);
                }
            }
        }
        /// <summary>
        /// Draws an 8x8 square centred on each endpoint that lies inside the drawing area. For
        /// example, sx=50, sy=30 gives a rectangle from (46,26) to (54,34).
        /// </summary>
        public void DrawSelectedFlag(System.Drawing.Graphics g, float sx, float sy, float ex, float ey)
        {
            int h = 4;

            System.Drawing.RectangleF rF;
            if (DrawInfoObj.IsInIt(sx, sy))
            {
                rF = new System.Drawing.RectangleF(sx - h, sy -h, h * 2, h * 2);

                DrawSelectedFlag(g, rF);
            }

            if (DrawInfoObj.IsInIt(ex, ey))
            {
                rF = new System.Drawing.RectangleF(ex - h, ey - h, h * 2, h * 2);

                DrawSelectedFlag(g, rF);
            }

        }
        /// <summary>
        /// Hit test over every line. Later indices overwrite earlier matches, so the last matching
        /// line wins, and an endpoint hit (rmStart/rmEnd) is kept over a body hit on the same
        /// line.
        /// </summary>
        public override DrawResizeMode GetSelectedObject(int x, int y)
        {
            // Reset first, so a miss returns rmNone with OnIndex at -1.
            OnIndex = -1;
            this.ResizeMode = DrawResizeMode.rmNone;

            if (!CurrInnerIDValidate())
                return this.ResizeMode;

            int MaxCount = CurrStockLineData.Data.Count;
            if (MaxCount == 0)
                return this.ResizeMode;

            System.Drawing.PointF s; //起始点
            System.Drawing.PointF e; //结束点
            double r; //斜率

            for (int i = 0; i < MaxCount; ++i)
            {
                DrawLineData dt = CurrStockLineData.Data[i];
                if (OOP.ContainsDelOperateTag(dt.AccessType))
                    continue;

                s = dt.StartPoint;
                e = dt.EndPoint;
                // This is the slope in pixels. For a vertical line the division gives infinity or
                // NaN, but the e.X == s.X branch below is tested before r is used.
                r = (e.Y - s.Y) / (e.X - s.X);

                // The endpoint handle is a ±4 pixel box on both axes. End is tested after start,
                // so when both boxes contain the pointer (for example, a zero-length line), rmEnd
                // wins.
                if ((System.Math.Abs(x - s.X) <= 4) && (System.Math.Abs(y - s.Y) <= 4))
                {
                    OnIndex = i;
                    this.ResizeMode = DrawResizeMode.rmStart;
                }
                if ((System.Math.Abs(x - e.X) <= 4) && (System.Math.Abs(y - e.Y) <= 4))
                {
                    OnIndex = i;
                    this.ResizeMode = DrawResizeMode.rmEnd;
                }
                // After an endpoint hit, the body test is skipped, so rmMove cannot overwrite the
                // handle mode for the same line.
                if (OnIndex == i)
                    continue;

                if (e.X == s.X)
                {
                    if (System.Math.Abs(x - s.X) <= 4)
                    {
                        OnIndex = i;
                        this.ResizeMode = DrawResizeMode.rmMove;
                    }
                }
                else if (r == 0)
                {
                    if (System.Math.Abs(y - s.Y) <= 4)
                    {
                        OnIndex = i;
                        this.ResizeMode = DrawResizeMode.rmMove;
                    }
                }
                else if (System.Math.Abs(r) < 1)
                {
                    // For shallow lines, the test uses vertical distance to the line. For example,
                    // with s=(0,0), e=(100,50), r=0.5 and a click at (40,22): 40*0.5 - 22 = -2,
                    // which is under 3, so it is a hit. No range check is made, so points on the
                    // line's extension beyond either endpoint also hit.
                    if (System.Math.Abs((x - s.X) * r - (y - s.Y)) < 3)
                    {
                        OnIndex = i;
                        this.ResizeMode = DrawResizeMode.rmMove;
                    }
                }
                else
                {
                    // For steep lines, the test uses horizontal distance instead, which keeps the
                    // tolerance meaningful as r grows. For example, with r=2 and a click at
                    // (10,22) relative to s: 22/2 - 10 = 1, so it is a hit.
                    if (System.Math.Abs((y - s.Y) / r - (x - s.X)) < 3)
                    {
                        OnIndex = i;
                        this.ResizeMode = DrawResizeMode.rmMove;
                    }
                }
            }

            return this.ResizeMode;
        }
        /// <summary>
        /// A zero offset returns false. A rightward move is refused when either anchor sits at the
        /// last bar (IsEOF), and a leftward move when either sits at the first bar (IsBOF). A
        /// purely vertical move is never refused.
        /// </summary>
        public override bool MoveByOffset(int n, int dX, int dY)
        {
            if ((dX == 0) && (dY == 0))
                return false;

            DrawLineData data = CurrStockLineData.Data[n];

            if (dX > 0)
            {
                if (DrawInfoObj.IsEOF(data.StartDate, data.StartTime) || DrawInfoObj.IsEOF(data.EndDate, data.EndTime))
                    return false;
            }
            else if (dX < 0)
            {
                if (DrawInfoObj.IsBOF(data.StartDate, data.StartTime) || DrawInfoObj.IsBOF(data.EndDate, data.EndTime))
                    return false;
            }

            // Shifts both points by the pixel offset, then tags the element as modified.
            data.Offset(dX, dY);

            OOP.PushMdyOperateTag(ref data.AccessType);

            return true;
        }
        /// <summary>
        /// Acts only when the pointer is inside the drawing area. rmStart moves the start point;
        /// every other mode, including rmMove, moves the end point.
        /// </summary>
        public override bool Resize(int n, int x, int y, DrawResizeMode ResizeMode)
        {
            if (DrawInfoObj.IsInIt(x, y))
            {
                DrawLineData data = CurrStockLineData.Data[n];

                bool r = false;

                if (ResizeMode == DrawResizeMode.rmStart)
                    data.StartPoint = new System.Drawing.Point(x, y);
                else
                    data.EndPoint = new System.Drawing.Point(x, y);

                // Returns the setter's HaveChanged: true only if the bar or price of the moved
                // point changed. A drag that stays on the same bar and price returns false, but
                // the element is still tagged modified.
                r = data.HaveChanged;

                OOP.PushMdyOperateTag(ref data.AccessType);

                return r;
            }
            else
                return false;
        }

        /// <summary>
        /// On the first drawing for the current security and period, creates its container, appends
        /// it to FData and makes it current. The new line then starts with both ends at the click.
        /// </summary>
        public override bool MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (CurrInnerIDPos == -1)
            {
                StockDrawLineData data = new StockDrawLineData();
                data.SecurityExchange = DrawInfoObj.SecurityExchange;
                data.SecurityID = DrawInfoObj.SecurityID;
                data.Periods = DrawInfoObj.DataPeriods;
                data.Data = new System.Collections.Generic.List<DrawLineData>();

                FData.Add(data);

                CurrInnerIDPos = FData.Count - 1;
            }

            this.Add(e.X, e.Y, e.X, e.Y, 0, 0);

            return true;
        }
        public override bool MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!CurrInnerIDValidate())
                return false;

            // Assumes the last element is the one being drawn by the current press.
            int rMax = CurrStockLineData.Data.Count - 1;

            if (DrawInfoObj.IsInIt(e.X, e.Y))
            {
                DrawLineData data = CurrStockLineData.Data[rMax];

                // The end follows the pointer while it stays inside the area. Outside the area the
                // end is left as it was and false is returned.
                data.EndPoint = new System.Drawing.Point(e.X, e.Y);

                return true;
            }
            else
            {
                return false;
            }
        }
        public override bool MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!CurrInnerIDValidate())
                return false;

            // rMax - 1 is the line just drawn.
            int rMax = CurrStockLineData.Data.Count;

            DrawLineData data = CurrStockLineData.Data[rMax - 1];
            System.Drawing.PointF pStart = data.StartPoint;
            System.Drawing.PointF pEnd = data.EndPoint;

            // Thanks to the deltas, the getters return exactly the last positions assigned, so
            // equality means the pointer was released where it was pressed. For example, pressing
            // at (50,80) and releasing there without a move gives start = end = (50,80).
            if ((pStart.X == pEnd.X) && (pStart.Y == pEnd.Y))
            {
                // A click without a drag is dropped; its element, saved at mouse down, goes too.
                OOP.PushDelOperateTag(ref data.AccessType);
                SaveData();
                CurrStockLineData.Data.RemoveAt(rMax - 1);
            }
            else
                SelectedIndex = rMax - 1;

            return true;
        }

        /// <summary>
        /// Writes the six anchors as attributes. The float values use ToString with the current
        /// culture. The deltas are not written, so a loaded line sits exactly where its anchors
        /// convert.
        /// </summary>
        protected override void EntityObjToXMLData(DrawLineData obj, System.Xml.XmlElement node)
        {
            this.SetAttributeData(node, "sD", obj.StartDate.ToString());
            this.SetAttributeData(node, "sT", obj.StartTime.ToString());
            this.SetAttributeData(node, "eD", obj.EndDate.ToString());
            this.SetAttributeData(node, "eT", obj.EndTime.ToString());
            this.SetAttributeData(node, "sP", obj.StartP.ToString());
            this.SetAttributeData(node, "eP", obj.EndP.ToString());
        }

        /// <summary>
        /// DrawObj is set so the point properties work on loaded elements.
        /// </summary>
        protected override void XMLDataToEntityObj(System.Xml.XmlElement node, DrawLineData obj)
        {
            obj.DrawObj = this;
            obj.StartDate = StrToInt(node.GetAttribute("sD"));
            obj.StartTime = StrToInt(node.GetAttribute("sT"));
            obj.EndDate = StrToInt(node.GetAttribute("eD"));
            obj.EndTime = StrToInt(node.GetAttribute("eT"));
            obj.StartP = StrToFloat(node.GetAttribute("sP"));
            obj.EndP = StrToFloat(node.GetAttribute("eP"));
        }
    }
    
    
    #endregion

    #region 线段
    /// <summary>
    /// Shares the data, mouse handling, move, resize and XML code with the line tool. It differs in
    /// drawing with Line rather than LineEx and in bounding the sloped hit test to the segment.
    /// </summary>
    public class TDrawLineSegmentObj : TDrawLineObj
    {
        public TDrawLineSegmentObj() : base()
        {
            AnalysisLineMode = AnalysisLineMode.dmLineSegment;
        }

        /// <summary>
        /// Identical to the line tool's DrawObject except for the Line call.
        /// </summary>
        public override void DrawObject(System.Drawing.Graphics g, int n)
        {
            if (!CurrInnerIDValidate())
                return;

            DrawLineData dt = CurrStockLineData.Data[n];
            if ((dt.Author == "sys") && (!drawCenter.IsShowSystemLine))
                return;

            if (!OOP.ContainsDelOperateTag(dt.AccessType))
            {
                if ((DrawInfoObj.IsContainsData(dt.StartDate, dt.StartTime)) && (DrawInfoObj.IsContainsData(dt.EndDate, dt.EndTime)))
                {
                    System.Drawing.PointF s = dt.StartPoint;
                    System.Drawing.PointF e = dt.EndPoint;
                    this.Line(g, s.X, s.Y, e.X, e.Y);

                    if (n == this.SelectedIndex)
                        DrawSelectedFlag(g, s.X, s.Y, e.X, e.Y);
                }
            }
        }

        public override DrawResizeMode GetSelectedObject(int x, int y)
        {
            OnIndex = -1;
            this.ResizeMode = DrawResizeMode.rmNone;

            if (!CurrInnerIDValidate())
                return this.ResizeMode;

            int MaxCount = CurrStockLineData.Data.Count;
            if (MaxCount == 0)
                return this.ResizeMode;

            System.Drawing.PointF s; //起始点
            System.Drawing.PointF e; //结束点
            double r; //斜率

            for (int i = 0; i < MaxCount; ++i)
            {
                DrawLineData dt = CurrStockLineData.Data[i];
                if (OOP.ContainsDelOperateTag(dt.AccessType))
                    continue;

                s = dt.StartPoint;
                e = dt.EndPoint;
                // The slope here is divided in double precision.
                r = (double)(e.Y - s.Y) / (double)(e.X - s.X);

                if ((System.Math.Abs(x - s.X) <= 4) && (System.Math.Abs(y - s.Y) <= 4))
                {
                    OnIndex = i;
                    this.ResizeMode = DrawResizeMode.rmStart;
                }
                if ((System.Math.Abs(x - e.X) <= 4) && (System.Math.Abs(y - e.Y) <= 4))
                {
                    OnIndex = i;
                    this.ResizeMode = DrawResizeMode.rmEnd;
                }
                if (OnIndex == i)
                    continue;

                if (e.X == s.X)
                {
                    if (System.Math.Abs(x - s.X) <= 4)
                    {
                        OnIndex = i;
                        this.ResizeMode = DrawResizeMode.rmMove;
                    }
                }
                else if (r == 0)
                {
                    if (System.Math.Abs(y - s.Y) <= 4)
                    {
                        OnIndex = i;
                        this.ResizeMode = DrawResizeMode.rmMove;
                    }
                }
                else if (((x - s.X) * (x - e.X) <= 0) && ((y - s.Y) * (y - e.Y) <= 0))
                {
                    // Reached only when the click lies within the box spanned by the endpoints: a
                    // product ≤ 0 means the coordinate is between them, inclusive. For example,
                    // with s=(0,0), e=(100,50), a click at (120,60) is on the line, but 120*20 >
                    // 0, so it misses.
                    if (System.Math.Abs(r) < 1)
                    {
                        if (System.Math.Abs((x - s.X) * r - (y - s.Y)) < 3)
                        {
                            OnIndex = i;
                            this.ResizeMode = DrawResizeMode.rmMove;
                        }
                    }
                    else
                    {
                        if (System.Math.Abs((y - s.Y) / r - (x - s.X)) < 3)
                        {
                            OnIndex = i;
                            this.ResizeMode = DrawResizeMode.rmMove;
                        }
                    }
                }
            }

            return this.ResizeMode;
        }

    }
    #endregion

    #region 黄金分割线
    /// <summary>
    /// Holds only prices, with no date or time, so each level spans the full width of the area.
    /// StartP and EndP bound the measured range, InP1-InP3 lie between them, and OutP1-OutP4 lie
    /// beyond the end.
    /// </summary>
    public class DrawGoldLineData : BaseObjData
    {
        public float StartP;
        public float EndP;
        public float InP1;
        public float InP2;
        public float InP3;
        public float OutP1;
        public float OutP2;
        public float OutP3;
        public float OutP4;
    }
    /// <summary>
    /// Binds the generic per-security container to DrawGoldLineData.
    /// </summary>
    public class StockDrawGoldLineData : BaseStockObjData<DrawGoldLineData>
    {
    }
    public class TDrawGoldLineObj : TBaseDrawObject<StockDrawGoldLineData, DrawGoldLineData>
    {
        /// <summary>
        /// Sets the tool mode to dmGoldLine.
        /// </summary>
        public TDrawGoldLineObj() : base()
        {
            AnalysisLineMode = AnalysisLineMode.dmGoldLine;
        }

        /// <summary>
        /// One font shared by the level labels and the right-hand prices.
        /// </summary>
        System.Drawing.Font font = new System.Drawing.Font("宋体", 8, System.Drawing.FontStyle.Regular);

        /// <summary>
        /// Converts each pixel Y to a price. A level whose conversion fails keeps the default 0.
        /// The element is appended only when a container is current.
        /// </summary>
        private void Add(int startY, int endY, int inY1, int inY2, int inY3, int outY1, int outY2, int outY3, int outY4)
        {
            DrawGoldLineData data = new DrawGoldLineData();
            data.AccessType = OperateTag.otNew;
            data.AccessTag = GetTag();
            
            float fP;
            if (DrawInfoObj.DoConvertYtoP(startY, out fP))
                data.StartP = fP;

            if (DrawInfoObj.DoConvertYtoP(endY, out fP))
                data.EndP = fP;

            if (DrawInfoObj.DoConvertYtoP(inY1, out fP))
                data.InP1 = fP;

            if (DrawInfoObj.DoConvertYtoP(inY2, out fP))
                data.InP2 = fP;

            if (DrawInfoObj.DoConvertYtoP(inY3, out fP))
                data.InP3 = fP;

            if (DrawInfoObj.DoConvertYtoP(outY1, out fP))
                data.OutP1 = fP;
            if (DrawInfoObj.DoConvertYtoP(outY2, out fP))
                data.OutP2 = fP;
            if (DrawInfoObj.DoConvertYtoP(outY3, out fP))
                data.OutP3 = fP;
            if (DrawInfoObj.DoConvertYtoP(outY4, out fP))
                data.OutP4 = fP;

            if (CurrInnerIDPos > -1)
            {
                CurrStockLineData.Data.Add(data);

            }
        }
                
        /// <summary>
        /// Draws every level as a full-width horizontal line, labels the inner and outer levels,
        /// and prints prices at the right.
        /// </summary>
        public override void DrawObject(System.Drawing.Graphics g, int n)
        {
            if (!CurrInnerIDValidate())
                return;

            DrawGoldLineData data = CurrStockLineData.Data[n];
            if ((data.Author == "sys") && (!drawCenter.IsShowSystemLine))
                return;

            if (!OOP.ContainsDelOperateTag(data.AccessType))
            {
                //文字输出
                float sY;
                // A failed conversion puts that level at row 0.
                if (!DrawInfoObj.DoConvertPtoY(data.StartP, out sY))
                    sY = 0;

                float eY;
                if (!DrawInfoObj.DoConvertPtoY(data.EndP, out eY))
                    eY = 0;

                float inY1;
                if (!DrawInfoObj.DoConvertPtoY(data.InP1, out inY1))
                    inY1 = 0;

                float inY2;
                if (!DrawInfoObj.DoConvertPtoY(data.InP2, out inY2))
                    inY2 = 0;

                float inY3;
                if (!DrawInfoObj.DoConvertPtoY(data.InP3, out inY3))
                    inY3 = 0;

                float outY1;
                if (!DrawInfoObj.DoConvertPtoY(data.OutP1, out outY1))
                    outY1 = 0;
                float outY2;
                if (!DrawInfoObj.DoConvertPtoY(data.OutP2, out outY2))
                    outY2 = 0;
                float outY3;
                if (!DrawInfoObj.DoConvertPtoY(data.OutP3, out outY3))
                    outY3 = 0;
                float outY4;
                if (!DrawInfoObj.DoConvertPtoY(data.OutP4, out outY4))
                    outY4 = 0;
                
                // Lines run from Bounds.Left to Bounds.Right, and labels are drawn at x=2. The
                // start and end levels get lines but no label.
                Line(g, DrawInfoObj.Bounds.Left, inY3, DrawInfoObj.Bounds.Right, inY3);
                TextOut(g, "0.236", font, 2, inY3);

                Line(g, DrawInfoObj.Bounds.Left, inY2, DrawInfoObj.Bounds.Right, inY2);
                TextOut(g, "0.381", font, 2, inY2);

                Line(g, DrawInfoObj.Bounds.Left, inY1, DrawInfoObj.Bounds.Right, inY1);
                TextOut(g, "0.618", font, 2, inY1);

                Line(g, DrawInfoObj.Bounds.Left, sY, DrawInfoObj.Bounds.Right, sY);

                Line(g, DrawInfoObj.Bounds.Left, eY, DrawInfoObj.Bounds.Right, eY);

                Line(g, DrawInfoObj.Bounds.Left, outY1, DrawInfoObj.Bounds.Right, outY1);
                TextOut(g, "1.618", font, 2, outY1);

                Line(g, DrawInfoObj.Bounds.Left, outY2, DrawInfoObj.Bounds.Right, outY2);
                TextOut(g, "2.617", font, 2, outY2);

                Line(g, DrawInfoObj.Bounds.Left, outY3, DrawInfoObj.Bounds.Right, outY3);
                TextOut(g, "4.235", font, 2, outY3);

                Line(g, DrawInfoObj.Bounds.Left, outY4, DrawInfoObj.Bounds.Right, outY4);
                TextOut(g, "6.852", font, 2, outY4);

                //标记右边
                float pY;

                // Each level's Y is converted back to a price for the right-hand label. A level
                // whose conversion fails gets no price.
                if (DrawInfoObj.DoConvertYtoP(inY1, out pY))
                    this.DrawRightPrice(g, pY, font, inY1);

                if (DrawInfoObj.DoConvertYtoP(inY2, out pY))
                    this.DrawRightPrice(g, pY, font, inY2);

                if (DrawInfoObj.DoConvertYtoP(inY3, out pY))
                    this.DrawRightPrice(g, pY, font, inY3);
                
                if (DrawInfoObj.DoConvertYtoP(outY1, out pY))
                    this.DrawRightPrice(g, pY, font, outY1);
                if (DrawInfoObj.DoConvertYtoP(outY2, out pY))
                    this.DrawRightPrice(g, pY, font, outY2);
                if (DrawInfoObj.DoConvertYtoP(outY3, out pY))
                    this.DrawRightPrice(g, pY, font, outY3);
                if (DrawInfoObj.DoConvertYtoP(outY4, out pY))
                    this.DrawRightPrice(g, pY, font, outY4);

                if (n == this.SelectedIndex)
                    DrawSelectedFlag(g, data);
            }
        }
        /// <summary>
        /// Draws handles on the start and end levels at x = Bounds.Width / 2. That is half the
        /// width, not offset by Bounds.Left.
        /// </summary>
        public void DrawSelectedFlag(System.Drawing.Graphics g, DrawGoldLineData lineData)
        {
            int h = 4;

            float sY;
            if (!DrawInfoObj.DoConvertPtoY(lineData.StartP, out sY))
                sY = 0;

            float eY;
            if (!DrawInfoObj.DoConvertPtoY(lineData.EndP, out eY))
                eY = 0;

            float x = DrawInfoObj.Bounds.Width / 2f;

            System.Drawing.RectangleF rF;
            // Only the Y is really tested here. Left+10 is an X that lies inside the area.
            if (DrawInfoObj.IsInIt(DrawInfoObj.Bounds.Left + 10f, sY))
            {
                rF = new System.Drawing.RectangleF(x - h, sY - h, h * 2, h * 2);

                DrawSelectedFlag(g, rF);
            }

            if (DrawInfoObj.IsInIt(DrawInfoObj.Bounds.Left + 10f, eY))
            {
                rF = new System.Drawing.RectangleF(x - h, eY - h, h * 2, h * 2);

                DrawSelectedFlag(g, rF);
            }

        }

        /// <summary>
        /// Any level within 3 pixels selects for moving (the levels lie between pixels, so exact
        /// equality never hit). The handles at mid-width, within 5 pixels, select the start or end
        /// for resizing. The last match wins.
        /// </summary>
        public override DrawResizeMode GetSelectedObject(int x, int y)
        {
            OnIndex = -1;
            this.ResizeMode = DrawResizeMode.rmNone;

            if (!CurrInnerIDValidate())
                return this.ResizeMode;

            int MaxCount = CurrStockLineData.Data.Count;
            if (MaxCount == 0)
                return this.ResizeMode;

            float sY;
            float eY;
            float inY1;
            float inY2;
            float inY3;
            float outY1;
            float outY2;
            float outY3;
            float outY4;


            for (int i = 0; i < MaxCount; ++i)
            {
                DrawGoldLineData dt = CurrStockLineData.Data[i];
                if (OOP.ContainsDelOperateTag(dt.AccessType))
                    continue;

                // Failed conversions give 0, so such a level is tested as if it lay at row 0.
                if (!DrawInfoObj.DoConvertPtoY(dt.StartP, out sY))
                    sY = 0;

                if (!DrawInfoObj.DoConvertPtoY(dt.EndP, out eY))
                    eY = 0;

                if (!DrawInfoObj.DoConvertPtoY(dt.InP1, out inY1))
                    inY1 = 0;

                if (!DrawInfoObj.DoConvertPtoY(dt.InP2, out inY2))
                    inY2 = 0;

                if (!DrawInfoObj.DoConvertPtoY(dt.InP3, out inY3))
                    inY3 = 0;

                if (!DrawInfoObj.DoConvertPtoY(dt.OutP1, out outY1))
                    outY1 = 0;
                if (!DrawInfoObj.DoConvertPtoY(dt.OutP2, out outY2))
                    outY2 = 0;
                if (!DrawInfoObj.DoConvertPtoY(dt.OutP3, out outY3))
                    outY3 = 0;
                if (!DrawInfoObj.DoConvertPtoY(dt.OutP4, out outY4))
                    outY4 = 0;

                if ((System.Math.Abs(y - sY) < 3) ||
                    (System.Math.Abs(y - eY) < 3) ||
                    (System.Math.Abs(y - inY1) < 3) ||
                    (System.Math.Abs(y - inY2) < 3) ||
                    (System.Math.Abs(y - inY3) < 3) ||
                    (System.Math.Abs(y - outY1) < 3) ||
                    (System.Math.Abs(y - outY2) < 3) ||
                    (System.Math.Abs(y - outY3) < 3) ||
                    (System.Math.Abs(y - outY4) < 3))
                {
                    OnIndex = i;
                    this.ResizeMode = DrawResizeMode.rmMove;
                }

                // Handles are checked after the move test, so for the same element rmStart or
                // rmEnd replaces rmMove. End is checked last and wins when both handles are in
                // range.
                if (System.Math.Abs(x - DrawInfoObj.Bounds.Width / 2f) < 5)
                {
                    if (System.Math.Abs(y - sY) < 5)
                    {
                        OnIndex = i;
                        this.ResizeMode = DrawResizeMode.rmStart;
                    }
                    if (System.Math.Abs(y -eY) < 5)
                    {
                        OnIndex = i;
                        this.ResizeMode = DrawResizeMode.rmEnd;
                    }
                }
            }

            return this.ResizeMode;
        }
        /// <summary>
        /// Every level is shifted by the pixel dY (the levels span the width, so dX is not used),
        /// and the result is marked modified.
        /// </summary>
        public override bool MoveByOffset(int n, int dX, int dY)
        {
            // Unlike the line tool, there is no zero-offset check here, and the method always
            // returns true.
            DrawGoldLineData dt = CurrStockLineData.Data[n];

            float sY;
            if (!DrawInfoObj.DoConvertPtoY(dt.StartP, out sY))
                sY = 0;

            float eY;
            if (!DrawInfoObj.DoConvertPtoY(dt.EndP, out eY))
                eY = 0;

            float inY1;
            if (!DrawInfoObj.DoConvertPtoY(dt.InP1, out inY1))
                inY1 = 0;

            float inY2;
            if (!DrawInfoObj.DoConvertPtoY(dt.InP2, out inY2))
                inY2 = 0;

            float inY3;
            if (!DrawInfoObj.DoConvertPtoY(dt.InP3, out inY3))
                inY3 = 0;

            float outY1;
            if (!DrawInfoObj.DoConvertPtoY(dt.OutP1, out outY1))
                outY1 = 0;
            float outY2;
            if (!DrawInfoObj.DoConvertPtoY(dt.OutP2, out outY2))
                outY2 = 0;
            float outY3;
            if (!DrawInfoObj.DoConvertPtoY(dt.OutP3, out outY3))
                outY3 = 0;
            float outY4;
            if (!DrawInfoObj.DoConvertPtoY(dt.OutP4, out outY4))
                outY4 = 0;

            // Every level moves by the same pixel amount. For example, with dY=10, levels at rows
            // 120 and 150 move to 130 and 160.
            sY += dY;
            eY += dY;
            inY1 += dY;
            inY2 += dY;
            inY3 += dY;
            outY1 += dY;
            outY2 += dY;
            outY3 += dY;
            outY4 += dY;

            // A price is replaced only when its new row converts; otherwise that level keeps its
            // old price.
            float fP;
            if (DrawInfoObj.DoConvertYtoP(sY, out fP))
                dt.StartP = fP;
            if (DrawInfoObj.DoConvertYtoP(eY, out fP))
                dt.EndP = fP;
            if (DrawInfoObj.DoConvertYtoP(inY1, out fP))
                dt.InP1 = fP;
            if (DrawInfoObj.DoConvertYtoP(inY2, out fP))
                dt.InP2 = fP;
            if (DrawInfoObj.DoConvertYtoP(inY3, out fP))
                dt.InP3 = fP;
            if (DrawInfoObj.DoConvertYtoP(outY1, out fP))
                dt.OutP1 = fP;
            if (DrawInfoObj.DoConvertYtoP(outY2, out fP))
                dt.OutP2 = fP;
            if (DrawInfoObj.DoConvertYtoP(outY3, out fP))
                dt.OutP3 = fP;
            if (DrawInfoObj.DoConvertYtoP(outY4, out fP))
                dt.OutP4 = fP;
            
            OOP.PushMdyOperateTag(ref dt.AccessType);

            return true;
        }
        
        /// <summary>
        /// Overridden as a no-op, so the base behaviour is skipped for this tool. Levels are
        /// converted from prices on each use instead.
        /// </summary>
        public override void NPtoXY()
        {
            return;
        }
        public override bool Resize(int n, int x, int y, DrawResizeMode ResizeMode)
        {
            // Only Y is bounded, strictly inside Top and Bottom; X is not checked.
            if ((y > DrawInfoObj.Bounds.Top) && (y < DrawInfoObj.Bounds.Bottom))
            {
                float sY;
                float eY;
                if (!DrawInfoObj.DoConvertPtoY(CurrStockLineData.Data[n].StartP, out sY))
                    sY = 0;

                if (!DrawInfoObj.DoConvertPtoY(CurrStockLineData.Data[n].EndP, out eY))
                    eY = 0;

                DrawGoldLineData rData = CurrStockLineData.Data[n];
                float dY; //作为一个波段, 能够测出的幅度
                // dY is the signed range from start to end. Dragging the start uses the new start
                // and the old end. rmEnd, and any other mode, moves the end.
                if (ResizeMode == DrawResizeMode.rmStart)
                {
                    // For example, with sY=100 and eY=150, dragging the start to y=120 gives dY=30
                    // and sY=120.
                    dY = eY - y;
                    sY = y;
                    float fJ;
                    if (DrawInfoObj.DoConvertYtoP(y, out fJ))
                        rData.StartP = fJ;
                }
                else
                {
                    dY = y - sY;
                    float fJ;
                    if (DrawInfoObj.DoConvertYtoP(y, out fJ))
                        rData.EndP = fJ;
                }

                // Levels are measured from the start (the new one when it is dragged). For example,
                // with sY=100 and dY=50, InP1 is at 100+30.9=130.9 and OutP1 is at 100+80.9=180.9.
                float fP;
                if (DrawInfoObj.DoConvertYtoP(dY * 0.618f + sY, out fP))
                    rData.InP1 = fP;

                if (DrawInfoObj.DoConvertYtoP(dY * 0.381924f + sY, out fP))
                    rData.InP2 = fP;

                if (DrawInfoObj.DoConvertYtoP(dY * 0.23602903f + sY, out fP))
                    rData.InP3 = fP;

                // Dividing by the inner ratios puts the outer levels past the end for any nonzero
                // dY, on the same side as the end. OutP4's divisor has no inner counterpart.
                if (DrawInfoObj.DoConvertYtoP(dY / 0.618f + sY, out fP))
                    rData.OutP1 = fP;
                if (DrawInfoObj.DoConvertYtoP(dY / 0.381924f + sY, out fP))
                    rData.OutP2 = fP;
                if (DrawInfoObj.DoConvertYtoP(dY / 0.23602903f + sY, out fP))
                    rData.OutP3 = fP;
                if (DrawInfoObj.DoConvertYtoP(dY / 0.14586595f + sY, out fP))
                    rData.OutP4 = fP;

                // Tagged modified and reported as changed, even if no price conversion succeeded.
                OOP.PushMdyOperateTag(ref rData.AccessType);

                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Creates the current container on first use, as the line tool does. All nine levels then
        /// start at the click's Y, giving a range of zero height.
        /// </summary>
        public override bool MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (CurrInnerIDPos == -1)
            {
                StockDrawGoldLineData data = new StockDrawGoldLineData();
                data.SecurityExchange = DrawInfoObj.SecurityExchange;
                data.SecurityID = DrawInfoObj.SecurityID;
                data.Periods = DrawInfoObj.DataPeriods;
                data.Data = new System.Collections.Generic.List<DrawGoldLineData>();

                FData.Add(data);

                CurrInnerIDPos = FData.Count - 1;
            }

            this.Add(e.Y, e.Y, e.Y, e.Y, e.Y, e.Y, e.Y, e.Y, e.Y);

            return true;
        }
        public override bool MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!CurrInnerIDValidate())
                return false;

            int rMax = CurrStockLineData.Data.Count - 1;

            if (DrawInfoObj.IsInIt(e.X, e.Y))
            {
                DrawGoldLineData data = CurrStockLineData.Data[rMax];

                float sY;
                if (!DrawInfoObj.DoConvertPtoY(data.StartP, out sY))
                    sY = 0;

                // dY is signed. For example, with sY=200 and the pointer at 100, dY=-100, so InP1
                // is at row 138.2 and OutP1 at 38.2, both above the start.
                float dY = e.Y - sY;

                float fP;
                if (DrawInfoObj.DoConvertYtoP(e.Y, out fP))
                    data.EndP = fP;

                if (DrawInfoObj.DoConvertYtoP(dY * 0.618f + sY, out fP))
                    data.InP1 = fP;

                if (DrawInfoObj.DoConvertYtoP(dY * 0.381924f + sY, out fP))
                    data.InP2 = fP;

                if (DrawInfoObj.DoConvertYtoP(dY * 0.23602903f + sY, out fP))
                    data.InP3 = fP;

                if (DrawInfoObj.DoConvertYtoP(dY / 0.618f + sY, out fP))
                    data.OutP1 = fP;
                if (DrawInfoObj.DoConvertYtoP(dY / 0.381924f + sY, out fP))
                    data.OutP2 = fP;
                if (DrawInfoObj.DoConvertYtoP(dY / 0.23602903f + sY, out fP))
                    data.OutP3 = fP;
                if (DrawInfoObj.DoConvertYtoP(dY / 0.14586595f + sY, out fP))
                    data.OutP4 = fP;

                CurrStockLineData.Data[rMax] = data;

                return true;
            }
            else
            {
                return false;
            }
        }
        public override bool MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!CurrInnerIDValidate())
                return false;

            // rMax - 1 is the element just drawn.
            int rMax = CurrStockLineData.Data.Count;

            float pY;
            // The release row is converted to a price; a failed conversion compares against 0.
            if (!DrawInfoObj.DoConvertYtoP(e.Y, out pY))
                pY = 0;

            // Exact price equality with the start means the release row gives the same price as
            // the press. The X position is ignored, so a purely horizontal drag is dropped as
            // well.
            if (CurrStockLineData.Data[rMax - 1].StartP == pY)
            {
                // A click without a drag is dropped; its element, saved at mouse down, goes too.
                OOP.PushDelOperateTag(ref CurrStockLineData.Data[rMax - 1].AccessType);
                SaveData();
                CurrStockLineData.Data.RemoveAt(rMax - 1);
            }
            else
                SelectedIndex = rMax - 1;

            return true;
        }

        /// <summary>
        /// Writes the nine prices as attributes using current-culture float text. No date or time
        /// is stored.
        /// </summary>
        protected override void EntityObjToXMLData(DrawGoldLineData obj, System.Xml.XmlElement node)
        {
            this.SetAttributeData(node, "sP", obj.StartP.ToString());
            this.SetAttributeData(node, "eP", obj.EndP.ToString());
            this.SetAttributeData(node, "inP1", obj.InP1.ToString());
            this.SetAttributeData(node, "inP2", obj.InP2.ToString());
            this.SetAttributeData(node, "inP3", obj.InP3.ToString());
            this.SetAttributeData(node, "outP1", obj.OutP1.ToString());
            this.SetAttributeData(node, "outP2", obj.OutP2.ToString());
            this.SetAttributeData(node, "outP3", obj.OutP3.ToString());
            this.SetAttributeData(node, "outP4", obj.OutP4.ToString());
        }

        /// <summary>
        /// Reads back the attributes written by EntityObjToXMLData.
        /// </summary>
        protected override void XMLDataToEntityObj(System.Xml.XmlElement node, DrawGoldLineData obj)
        {
            obj.StartP = StrToFloat(node.GetAttribute("sP"));
            obj.EndP = StrToFloat(node.GetAttribute("eP"));
            obj.InP1 = StrToFloat(node.GetAttribute("inP1"));
            obj.InP2 = StrToFloat(node.GetAttribute("inP2"));
            obj.InP3 = StrToFloat(node.GetAttribute("inP3"));
            obj.OutP1 = StrToFloat(node.GetAttribute("outP1"));
            obj.OutP2 = StrToFloat(node.GetAttribute("outP2"));
            obj.OutP3 = StrToFloat(node.GetAttribute("outP3"));
            obj.OutP4 = StrToFloat(node.GetAttribute("outP4"));
        }
    }
    #endregion

    #region 平行斜线
    /// <summary>
    /// Data for a parallel line. It holds start, end and N anchors, each as date, time and price,
    /// alongside the floats SX, EX and WHnX.
    /// </summary>
    public class DrawPLineData : BaseObjData
    {
        public float SX, EX, WHnX;

        public int StartDate;
        public int StartTime;
        public int EndDate;
        public int EndTime;
        public int NDate;
        public int NTime;
        public float StartP;
        public float EndP;
        public float NP;
    }
    /// <summary>
    /// Binds the generic per-security container to DrawPLineData.
    /// </summary>
    public class StockDrawPLineData : BaseStockObjData<DrawPLineData>
    {
    }
    #endregion
}
