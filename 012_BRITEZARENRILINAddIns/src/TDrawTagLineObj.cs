/*
 * Places small up or down arrow markers on the chart and lets them be hit-tested, dragged and
 * saved. Each TagLineData stores its spot as a bar (StartDate, StartTime) and a price (StartP),
 * plus a pixel delta, and converts to and from screen points through its owner's DrawInfoObj, so
 * DrawObj must be set before StartPoint is read or written. A mouse-down creates the per-security
 * container on first use and adds a tag there. Drawing, selection and moves all build the same
 * arrow outline from GetTagPoints, and moves and deletions are recorded in the AccessType flags.
 * XML conversion writes and reads the bar, price, type and delta.
 */
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 分类小标志标注
    /// </summary>
    public class TagLineData : BaseObjData
    {
        #region 字 段

        /// <summary>
        /// Owner whose DrawInfoObj does the pixel conversions; StartPoint uses it on every get and
        /// set.
        /// </summary>
        public TDrawTagLienObj DrawObj;
        /// <summary>
        /// Pixel gap between where the stored bar and price convert back to and the point last
        /// assigned; the getter subtracts it so the tag reads back at exactly the assigned spot.
        /// </summary>
        public float deltaX;
        public float deltaY;
        public TagLineType type;

        public int StartDate;
        public int StartTime;
        public float StartP;
        #endregion

        #region 属 性
        /// <summary>
        /// The getter converts the stored bar and price to pixels and removes the delta; if a
        /// conversion fails, that coordinate stays 0.
        /// </summary>
        public PointF StartPoint
        {
            get
            {
                PointF aPoint = new PointF();
                float aX;

                if (DrawObj.DrawInfoObj.DoConvertNtoX(this.StartDate, this.StartTime, out aX))
                    aPoint.X = aX - deltaX;

                float aY;
                if (DrawObj.DrawInfoObj.DoConvertPtoY(this.StartP, out aY))
                    aPoint.Y = aY - deltaY;

                return aPoint;
            }
            // Snaps the point to a bar and a price, sets haveChanged only when one of the three
            // stored values differs, then records the leftover pixel gap in deltaX and deltaY.
            set
            {
                haveChanged = false;

                int aDate;
                int aTime;
                if (DrawObj.DrawInfoObj.DoConvertXtoN(value.X, out aDate, out aTime))
                {
                    if (StartDate != aDate)
                    {
                        StartDate = aDate;
                        haveChanged = true;
                    }
                    if (StartTime != aTime)
                    {
                        StartTime = aTime;
                        haveChanged = true;
                    }
                }

                float aP;
                if (DrawObj.DrawInfoObj.DoConvertYtoP(value.Y, out aP))
                {
                    if (StartP != aP)
                    {
                        StartP = aP;
                        haveChanged = true;
                    }
                }

                // Example: assigning X 103.4 where the stored bar converts back to 105 gives
                // deltaX 1.6, and the getter then returns 105 - 1.6 = 103.4.
                float aX;
                if (DrawObj.DrawInfoObj.DoConvertNtoX(this.StartDate, this.StartTime, out aX))
                    deltaX = aX - value.X;

                float aY;
                if (DrawObj.DrawInfoObj.DoConvertPtoY(this.StartP, out aY))
                    deltaY = aY - value.Y;
            }
        }
        #endregion

        #region 方 法

        /// <summary>
        /// Works from the delta-adjusted point, so several one-pixel moves that stay on the same
        /// bar still add up in the delta instead of being lost to the snap.
        /// </summary>
        public void Offset(int dx, int dy)
        {
            PointF p = StartPoint;
            p.X += dx;
            p.Y += dy;
            StartPoint = p;
        }
        #endregion


    }

    public class StockTagLineData : BaseStockObjData<TagLineData>
    {

    }

    /// <summary>
    /// 分类小标志标注
    /// </summary>
    public class TDrawTagLienObj : TBaseDrawObject<StockTagLineData, TagLineData>
    {
        public TDrawTagLienObj()
        {
            this.AnalysisLineMode = AnalysisLineMode.dmTagLine;
        }

        #region 方 法

        /// <summary>
        /// Appends a tag at the start point using the drawing center's current tag type. The tag is
        /// added only when a current container exists, which MouseDown creates before calling this.
        /// </summary>
        private void Add(int startX, int startY, int endX, int endY, int selected, float slope)
        {
            TagLineData aTagLineData = new TagLineData();
            aTagLineData.DrawObj = this;
            aTagLineData.AccessType = OperateTag.otNew;
            aTagLineData.AccessTag = GetTag();

            aTagLineData.type = drawCenter.TagLineType;
            // DrawObj is assigned above first because this setter converts through it.
            aTagLineData.StartPoint = new Point(startX, startY);

            if (CurrInnerIDPos > -1)
            {
                CurrStockLineData.Data.Add(aTagLineData);
            }
        }

        #endregion

        #region 重 载

        /// <summary>
        /// Skips tags flagged deleted, system tags while they are hidden, and tags whose bar is
        /// outside the loaded data; the selected tag also gets a square marker.
        /// </summary>
        public override void DrawObject(Graphics g, int n)
        {
            if (!CurrInnerIDValidate())
                return;

            TagLineData aTagLineData = CurrStockLineData.Data[n];
            if (aTagLineData.Author == "sys" && !drawCenter.IsShowSystemLine)
                return;


            if (!OOP.ContainsDelOperateTag(aTagLineData.AccessType))
            {
                if (DrawInfoObj.IsContainsData(aTagLineData.StartDate, aTagLineData.StartTime))
                {
                    PointF point = aTagLineData.StartPoint;
                    DrawUpArrowTag(g, point, aTagLineData.type);
                    if (n == SelectedIndex)
                        DrawSelectedFlag(g, point);
                }
            }
        }
        /// <summary>
        /// Draws an 8-pixel square centred on the tag point, and only when IsInIt accepts that
        /// point.
        /// </summary>
        public void DrawSelectedFlag(Graphics g, PointF p)
        {
            int size = 4;
            if (DrawInfoObj.IsInIt(p.X, p.Y))
            {
                RectangleF aRectangle = new RectangleF(p.X - size, p.Y - size,
                    size * 2, size * 2);
                base.DrawSelectedFlag(g, aRectangle);
            }
        }

        /// <summary>
        /// The up arrow has its tip at p and extends toward larger Y: a head 12 wide and 6 tall,
        /// then a stem 6 wide down to Y + 12; the down arrow mirrors it. The eighth point repeats
        /// the tip to close the outline. Other types give an empty array, which nothing draws or
        /// hits.
        /// </summary>
        private PointF[] GetTagPoints(PointF p, TagLineType type)
        {
            switch (type)
            {
                case TagLineType.ttUpArrow:
                    PointF[] pArray = new PointF[8];
                    pArray[0] = p;
                    pArray[1] = new PointF(p.X - 6, p.Y + 6);
                    pArray[2] = new PointF(p.X - 3, p.Y + 6);
                    pArray[3] = new PointF(p.X - 3, p.Y + 12);
                    pArray[4] = new PointF(p.X + 3, p.Y + 12);
                    pArray[5] = new PointF(p.X + 3, p.Y + 6);
                    pArray[6] = new PointF(p.X + 6, p.Y + 6);
                    pArray[7] = p;
                    return pArray;
                case TagLineType.ttDownArrow:
                    PointF[] pArray2 = new PointF[8];
                    pArray2[0] = p;
                    pArray2[1] = new PointF(p.X - 6, p.Y - 6);
                    pArray2[2] = new PointF(p.X - 3, p.Y - 6);
                    pArray2[3] = new PointF(p.X - 3, p.Y - 12);
                    pArray2[4] = new PointF(p.X + 3, p.Y - 12);
                    pArray2[5] = new PointF(p.X + 3, p.Y - 6);
                    pArray2[6] = new PointF(p.X + 6, p.Y - 6);
                    pArray2[7] = p;
                    return pArray2;
                default:
                    return new PointF[0];
            }
        }
        /// <summary>
        /// 绘制向上小箭头标记
        /// </summary>
        /// <param name="g"></param>
        private void DrawUpArrowTag(Graphics g, PointF p, TagLineType type)
        {
            PointF[] pArray = GetTagPoints(p, type);
            Color c1, c2;

            // Up arrows use red, down arrows green, and any other type black and white.
            switch (type)
            {
                case TagLineType.ttUpArrow:
                    c1 = Color.Red;
                    c2 = Color.Red;
                    break;
                case TagLineType.ttDownArrow:
                    c1 = Color.Green;
                    c2 = Color.Green;
                    break;
                default:
                    c1 = Color.Black;
                    c2 = Color.White;
                    break;
            }

            DrawTagLine(g, pArray, c1, c2);
        }
        public override DrawResizeMode GetSelectedObject(int x, int y)
        {
            // Resets OnIndex and ResizeMode before testing, so a miss reports rmNone with no
            // index.
            OnIndex = -1;
            ResizeMode = DrawResizeMode.rmNone;
            if (!CurrInnerIDValidate())
                return ResizeMode;
            int n = CurrStockLineData.Data.Count;

            if (n == 0)
                return ResizeMode;

            PointF point;

            // The loop does not stop at a hit, so where arrows overlap, the highest index wins.
            for (int i = 0; i < n; i++)
            {
                TagLineData aTagLineData = CurrStockLineData.Data[i];
                // Tags tagged as deleted, and system tags while hidden, cannot be selected.
                if (OOP.ContainsDelOperateTag(aTagLineData.AccessType) || (aTagLineData.Author == "sys" && !drawCenter.IsShowSystemLine))
                    continue;

                point = aTagLineData.StartPoint;
                // The click is tested against the same outline that is drawn, through the ray test
                // in PIP.
                PointF[] pArray = GetTagPoints(point, aTagLineData.type);

                //测试光标是否在多边形区域内
                if (OOP.PIP(new PointF(x, y), pArray, pArray.Length))
                {
                    OnIndex = i;
                    ResizeMode = DrawResizeMode.rmMove;
                }

            }


            return ResizeMode;
        }
        public override bool MoveByOffset(int n, int dX, int dY)
        {
            // A zero move changes nothing and reports false.
            if (dX == 0 && dY == 0)
                return false;

            TagLineData aTagLineData = CurrStockLineData.Data[n];
            // A tag on the bar that IsEOF reports cannot move right, and one on the bar that IsBOF
            // reports cannot move left; in either case the vertical part of the move is refused
            // too.
            if (dX > 0)
            {
                if (DrawInfoObj.IsEOF(aTagLineData.StartDate, aTagLineData.StartTime))
                    return false;
            }
            else if (dX < 0)
            {
                if (DrawInfoObj.IsBOF(aTagLineData.StartDate, aTagLineData.StartTime))
                    return false;
            }

            aTagLineData.Offset(dX, dY);

            // Flags the tag as modified so the move is saved.
            OOP.PushMdyOperateTag(ref aTagLineData.AccessType);

            return true;
        }

        public override bool MouseDown(object sender, MouseEventArgs e)
        {
            // On the first tag for this security and period, creates its container from
            // DrawInfoObj and makes it current, so Add has a list to put the tag in.
            if (CurrInnerIDPos == -1)
            {
                StockTagLineData aStockTagLineData = new StockTagLineData();
                aStockTagLineData.SecurityExchange = DrawInfoObj.SecurityExchange;
                aStockTagLineData.SecurityID = DrawInfoObj.SecurityID;
                aStockTagLineData.Periods = DrawInfoObj.DataPeriods;
                aStockTagLineData.Data = new List<TagLineData>();

                FData.Add(aStockTagLineData);
                CurrInnerIDPos = FData.Count - 1;
            }

            Add(e.X, e.Y, e.X, e.Y, 0, 0f);
            return true;
        }
        #endregion

        #region XMLData转换

        /// <summary>
        /// Saves bar, price, type and pixel delta as short attributes: date and time as integer
        /// text, price and delta as float text.
        /// </summary>
        protected override void EntityObjToXMLData(TagLineData obj, XmlElement node)
        {
            this.SetAttributeData(node, "type", TagTypeToStr(obj.type));
            this.SetAttributeData(node, "sD", obj.StartDate.ToString());
            this.SetAttributeData(node, "sT", obj.StartTime.ToString());
            this.SetAttributeData(node, "sP", obj.StartP.ToString());

            this.SetAttributeData(node, "dX", obj.deltaX.ToString());
            this.SetAttributeData(node, "dY", obj.deltaY.ToString());
        }

        protected override void XMLDataToEntityObj(XmlElement node, TagLineData obj)
        {
            // Reattaches the owner first, because loaded tags need it for StartPoint.
            obj.DrawObj = this;
            obj.type = StrToTagType(node.GetAttribute("type"));
            obj.StartDate = StrToInt(node.GetAttribute("sD"));
            obj.StartTime = StrToInt(node.GetAttribute("sT"));
            obj.StartP = StrToFloat(node.GetAttribute("sP"));

            // The delta is saved and read as a float, so the pixel remainder comes back whole.
            obj.deltaX = StrToFloat(node.GetAttribute("dX"));
            obj.deltaY = StrToFloat(node.GetAttribute("dY"));
        }
        #endregion
    }
}
