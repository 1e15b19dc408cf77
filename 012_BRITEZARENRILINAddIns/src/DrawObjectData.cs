/*
 * Keeps the shared chart state and the generic base for chart marks that are stored in XML.
 * TDrawInfoObj holds the current security, period, drawing area, the user and system XML
 * documents, and the delegates the host sets to convert between bars, prices and pixels.
 * LoadDataDocument must run first: it loads or builds the user document and then reads the system
 * document. Each TBaseDrawObject then runs LoadData, which walks its mode's element into one
 * collection of marks per security and period and then merges the system marks. SaveData writes
 * changed marks back into the in-memory document, and SaveDataDocument writes that document to
 * disk.
 */
namespace BRITEZA.RENRILIN.AddIns
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using System.Drawing;
    using System.Windows.Forms;
    using System.IO;
    using BRITEZA.RENRILIN.Entity;

    /// <summary>
    /// Shared by every drawing object through its DrawInfoObj property. It holds the security and
    /// period being shown, the pixel area, both XML documents and the conversion delegates.
    /// </summary>
    public class TDrawInfoObj
    {
        /// <summary>
        /// The first read creates the instance and later reads return that same one. The
        /// constructor is public, so objects built with new are separate from it.
        /// </summary>
        public static TDrawInfoObj Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new TDrawInfoObj();

                return _instance;
            }
        }

        private static TDrawInfoObj _instance = null;

        /// <summary>
        /// The SecurityData setter replaces this whole object and raises OnCodeNumChange.
        /// SecurityExchange and SecurityID write into it without raising anything.
        /// </summary>
        private StockCode securityData;
		private DataPeriods dataPeriods = DataPeriods.Day;
		private RectangleF bounds;
		/// <summary>
		/// Bounds shrunk by 3 on each side. Only the IsInIt hit test uses it; the drawing helpers
		/// clip against Bounds.
		/// </summary>
		private RectangleF ClientBounds;
		private float dmWidth;
		private float dmSpaceWidth = 8;

		private int startPos;			//本段数据的起始点
		private int endPos;				//本段数据的终止点 
		private float maxPrice;			//本段数据的最高价
		private float minPrice;			//本段数据的最低价
		
		public TDrawInfoObj()
		{
            // A default code is set here so that SecurityExchange and SecurityID have an object to
            // read and write before any security is chosen.
            securityData = new StockCode(ExchangeType.SH, "600000");
            // The user file depends on the working directory at the time of construction; the
            // system file is read where the download puts it, beside the program.
            DataDocFile = Environment.CurrentDirectory + "\\DrawObj.xml";
            SysDataDocFile = AppDomain.CurrentDomain.BaseDirectory + "SysDrawObj.xml";
		}
		
		/// <summary>
		/// The field is stored before OnCodeNumChange is raised, so handlers see the new code.
		/// Assigning the same value again still raises the event.
		/// </summary>
		public StockCode SecurityData
		{
            set 
            {
                securityData = value;
                if(OnCodeNumChange != null)
                    OnCodeNumChange(this);
            }
            get { return securityData; }
		}

        public ExchangeType SecurityExchange
        {
            set { securityData.Exchange = value; }
            get { return securityData.Exchange; }
        }

        public string SecurityID
        {
            set { securityData.StockId = value; }
            get { return securityData.StockId; }
        }
		
		public DataPeriods DataPeriods
		{
			set    {	dataPeriods = value; }
			get    {	return dataPeriods;	}
		}
		
		/// <summary>
		/// Setting Bounds also recomputes ClientBounds. For example, Bounds (0, 0, 100, 50) gives
		/// ClientBounds (3, 3, 94, 44).
		/// </summary>
		public RectangleF Bounds
		{
			set 
			{
				bounds = value;
				ClientBounds = bounds;
                ClientBounds.Inflate(-3, -3);
			}
            get { return bounds; }
		}		

		/// <summary>
		/// Has no default and stays 0 until the host sets it.
		/// </summary>
		public float DMWidth
		{
			set	{ dmWidth = value; }
            get {	return dmWidth;	}
		}
				
		public float DMSpaceWidth
		{
			set	{ dmSpaceWidth = value;	}
            get { return dmSpaceWidth; }
		}

		public int StartPos
		{
            set { startPos = value; }
            get { return startPos; }
		}
		
		public int EndPos
		{
            set { endPos = value; }
            get { return endPos; }
		}
		
		public float MaxPrice
		{
            set { maxPrice = value; }
            get { return maxPrice;}
		}
		
		public float MinPrice
		{
			set 	{ minPrice = value; }
			get 	{ return minPrice; }
		} 

        /// <summary>
        /// The paths are filled by the constructor. Both documents stay null until LoadDataDocument
        /// and LoadSystemDataDocument run.
        /// </summary>
        string dataDocFile = string.Empty;
        string sysdataDocFile = string.Empty;
        XmlDocument dataDocument = null;
        XmlDocument sysdataDocument = null;

        public string DataDocFile
        {
            set { dataDocFile = value; }
            get { return dataDocFile; }
        }

        public string SysDataDocFile
        {
            set { sysdataDocFile = value; }
            get { return sysdataDocFile; }
        }

        public XmlDocument DataDocument
        {
            set { dataDocument = value; }
            get { return dataDocument; }
        }

        public XmlDocument SysDataDocument
        {
            set { sysdataDocument = value; }
            get { return sysdataDocument; }
        }

        /// <summary>
        /// These are fields, not constants. CreateDataDocument and GetModeNodeName read them at
        /// call time, so changing one before loading changes which element is built or looked up.
        /// ChangeNodeName has no drawing mode; it only carries the save timestamp.
        /// </summary>
        public string LineObjNodeName = "LINEOBJ";
        public string LineSegmentObjNodeName = "LINESEGMENTOBJ";
        public string GoldLineNodeName = "GOLDLINEOBJ";
        public string PLineNodeName = "PLINEOBJ";
        public string GanLineNodeName = "GANLINEOBJ";
        public string TextNodeName = "TEXTOBJ";
        public string TagLineName = "TAGOBJ";
        public string ChangeNodeName = "CHANGED";

        /// <summary>
        /// Must run on a new, empty document, because the declaration has to come before the root.
        /// It builds the root with one empty child per drawing mode plus the CHANGED element, in
        /// memory only, until SaveDataDocument writes it.
        /// </summary>
        private void CreateDataDocument()
        {
            //创建XML声明部分
            XmlDeclaration xDec = dataDocument.CreateXmlDeclaration("1.0", "GB2312", null);
            dataDocument.AppendChild(xDec);

            //创建根节点
            XmlElement xEle = dataDocument.CreateElement("DRAWOBJ");
            dataDocument.AppendChild(xEle);

            //创建第一个节点(LINEOBJ节点)
            XmlElement xEle1 = dataDocument.CreateElement(LineObjNodeName);
            xEle.AppendChild(xEle1);

            //创建第二个节点(LINESEGMENTOBJ节点)
            XmlElement xEle2 = dataDocument.CreateElement(LineSegmentObjNodeName);
            xEle.AppendChild(xEle2);

            //创建第二个节点(黄金分割线节点)
            XmlElement xEle3 = dataDocument.CreateElement(GoldLineNodeName);
            xEle.AppendChild(xEle3);

            //创建第二个节点(时间段价格点节点)
            XmlElement xEle4 = dataDocument.CreateElement(PLineNodeName);
            xEle.AppendChild(xEle4);

            //创建第二个节点(甘氏线节点)
            XmlElement xEle5 = dataDocument.CreateElement(GanLineNodeName);
            xEle.AppendChild(xEle5);

            //创建第二个节点(文本节点)
            XmlElement xEle6 = dataDocument.CreateElement(TextNodeName);
            xEle.AppendChild(xEle6);

            //创建第二个节点(标记线节点)
            XmlElement xEle7 = dataDocument.CreateElement(TagLineName);
            xEle.AppendChild(xEle7);

            //创建第二个节点(更改时间节点)
            XmlElement xEle8 = dataDocument.CreateElement(ChangeNodeName);
            xEle.AppendChild(xEle8);
        }

        /// <summary>
        /// Always replaces dataDocument, so marks changed in memory and not yet saved are lost. Any
        /// exception from reading the user file gives false. Failures in the system file do not,
        /// because LoadSystemDataDocument catches its own errors and its result is ignored here.
        /// </summary>
        public bool LoadDataDocument()
        {
            try
            {
                dataDocument = new XmlDocument();
                // With no resolver, DTDs and other external resources named in the file are not
                // fetched.
                dataDocument.XmlResolver = null;
                if (System.IO.File.Exists(dataDocFile))
                {
                    //加载已存在的数据文件
                    dataDocument.Load(dataDocFile);
                }
                else
                {
                    //创建一个新的XML数据文件
                    CreateDataDocument();
                }

                // The system document is reread every time the user document is loaded.
                LoadSystemDataDocument();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// TBaseDrawObject.SaveData only changes the in-memory document; this call makes the change
        /// last. Any exception, such as no document loaded yet or a path that cannot be written,
        /// gives false.
        /// </summary>
        public bool SaveDataDocument()
        {
            try
            {
                dataDocument.Save(dataDocFile);

                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool LoadSystemDataDocument()
        {
            try
            {
                // With no system file, or one that can't be read, SysDataDocument stays as it was
                // (null at first), and LoadSystemData then loads nothing.
                if (System.IO.File.Exists(sysdataDocFile))
                {
                    //加载已存在的数据文件
                    XmlDocument document = new XmlDocument();
                    document.XmlResolver = null;
                    document.Load(sysdataDocFile);
                    // The file is parsed into a local document and assigned only after Load
                    // succeeds, so a failed read keeps the previous SysDataDocument.
                    sysdataDocument = document;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        //获取Node名称
        public string GetModeNodeName(AnalysisLineMode mode)
        {
            // Each drawing mode owns one child of the root, and this returns its name. dmNone and
            // any mode without a case get an empty string.
            switch (mode)
            {
                case AnalysisLineMode.dmLine:
                    {
                        return LineObjNodeName;
                    }
                case AnalysisLineMode.dmLineSegment:
                    {
                        return LineSegmentObjNodeName;
                    }
                case AnalysisLineMode.dmGoldLine:
                    {
                        return GoldLineNodeName;
                    }
                case AnalysisLineMode.dmPLine:
                    {
                        return PLineNodeName;
                    }
                case AnalysisLineMode.dmGanLine:
                    {
                        return GanLineNodeName;
                    }
                case AnalysisLineMode.dmText:
                    {
                        return TextNodeName;
                    }
                case AnalysisLineMode.dmTagLine:
                    {
                        return TagLineName;
                    }
                default:
                    {
                        return "";
                    }
            }
        }

        #region 事件定义
        /// <summary>
        /// The host chart fills these delegates. The Do and Is wrappers below check each one for
        /// null before calling it.
        /// </summary>
        public BOF BOF;
        public EOF EOF;
        public ConvertNtoX ConvertNtoX;
        public ConvertXtoN ConvertXtoN;
        public ConvertPtoY ConvertPtoY;
        public ConvertYtoP ConvertYtoP;
        public ContainsData ContainsData;
        public NotifyEvent OnCodeNumChange;
        #endregion

        #region 事件触发相关
        /// <summary>
        /// Maps a bar's date and time to an x pixel. With no handler the result is x = 0 and false,
        /// so callers must check the returned flag rather than use the 0.
        /// </summary>
        public bool DoConvertNtoX(int date, int time, out float x)
        {
            if (ConvertNtoX != null)
                return ConvertNtoX(date, time, out x);
            else
            {
                x = 0;
                return false;
            }
            
        }
        
        /// <summary>
        /// The reverse of DoConvertNtoX: an x pixel to a bar's date and time, both 0 with false
        /// when no handler is set.
        /// </summary>
        public bool DoConvertXtoN(float x, out int date, out int time)
        {
            if (ConvertXtoN != null)
                return ConvertXtoN(x, out date, out time);
            else
            {
                date = 0;
                time = 0;
                return false;
            }
        }
        
        /// <summary>
        /// Maps a price to a y pixel. Without a handler, y is 0 and the result is false.
        /// </summary>
        public bool DoConvertPtoY(float price, out float y)
        {
            if (ConvertPtoY != null)
                return ConvertPtoY(price, out y);
            else
            {
                y = 0;
                return false;
            }
        }
        
        /// <summary>
        /// Maps a y pixel to a price. Without a handler, price is 0 and the result is false.
        /// </summary>
        public bool DoConvertYtoP(float y, out float price)
        {
            if (ConvertYtoP != null)
                return ConvertYtoP(y, out price);
            else
            {
                price = 0;
                return false;
            }
        }
        #endregion
        /// <summary>
        /// Without a handler, every bar counts as absent.
        /// </summary>
        public bool IsContainsData(int date, int time)
        {
            if (ContainsData != null)
                return ContainsData(date, time);
            else
                return false;
        }

        /// <summary>
        /// BOF and EOF both answer false when their handler is missing.
        /// </summary>
        public bool IsBOF(int date, int time)
        {
            if (BOF != null)
                return BOF(date, time);
            else
                return false;
        }

        public bool IsEOF(int date, int time)
        {
            if (EOF != null)
                return EOF(date, time);
            else
                return false;
        }

        /// <summary>
        /// Tests against the inset ClientBounds. With Bounds (0, 0, 100, 50), point (2, 10) lies
        /// inside Bounds but gives false here, and so does x = 97, because Contains excludes the
        /// right edge.
        /// </summary>
        public bool IsInIt(float x, float y)
        {
            return ClientBounds.Contains(x, y);
        }

    }

    /// <summary>
    /// One drawn mark. AccessTag names its XML element as D followed by the tag, AccessType records
    /// a pending change, and the Author "sys" marks items from the system file, which are never
    /// saved or deleted.
    /// </summary>
    public class BaseObjData
    {
        public int AccessTag;
        public OperateTag AccessType;
        protected bool haveChanged;
        public string Author;
        public DateTime DateTime;

        public bool HaveChanged
        {
            get { return haveChanged; }
        }
    }

    /// <summary>
    /// All marks of one drawing mode for one security and period. The key is the triple
    /// SecurityExchange, SecurityID and Periods.
    /// </summary>
    public class BaseStockObjData<T> where T : BaseObjData
    {
        public ExchangeType SecurityExchange;
        public string SecurityID;
        public DataPeriods Periods;
        public List<T> Data;
    }

    //线段绘制基类
    /// <typeparam name="T">BaseStockObjData 数据</typeparam>
    /// <typeparam name="TT">BaseObjData 数据</typeparam>
    public partial class TBaseDrawObject<T, TT> : IBaseDrawObject
        where T : BaseStockObjData<TT>, new()
        where TT : BaseObjData, new()
    {
        /// <summary>
        /// One collection per security and period, filled by LoadData. CurrInnerIDPos indexes into
        /// this list.
        /// </summary>
        protected List<T> FData;
        // T 范围内存储了 TT 类型的数据

        private int onIndex;
        /// <summary>
        /// Every drawing helper in this class builds its pens and brushes from this color, except
        /// DrawSelectedFlag and DrawTagLine.
        /// </summary>
        private Color color;
        private AnalysisLineMode analysisLineMode;
        private TDrawInfoObj drawInfoObj;

        public TDrawCenter drawCenter = null;
        /// <summary>
        /// -1 means no collection matches the current security and period; CurrStockLineData then
        /// returns null.
        /// </summary>
        private int currInnerIDPos = -1;

        /// <summary>
        /// The mode stays dmNone until AnalysisLineMode is set. LoadData needs a mode that
        /// GetModeNodeName maps to an existing element.
        /// </summary>
        public TBaseDrawObject()
        {
            analysisLineMode = AnalysisLineMode.dmNone;
            FData = new List<T>();
        }

        /// <summary>
        /// An index into the current collection's Data. It starts at 0; Delete and DeleteAll set it
        /// to -1.
        /// </summary>
        private int selectedIndex;
        
        #region 属性定义
        public int OnIndex 
        { 
            get { return onIndex; } 
            set { onIndex = value; } 
        } 

        public int TotalData 
        { 
            get { return FData.Count; } 
        }

        public int CurrInnerIDPos
        {
            get { return currInnerIDPos; }
            set { currInnerIDPos = value; }
        }

        /// <summary>
        /// The setter goes through the virtual setColor, so a subclass can react to color changes.
        /// SelectedIndex works the same way through SetSelectedIndex.
        /// </summary>
        public Color Color
        {
            get { return color; }
            set { setColor(value); }
        }
        virtual protected void setColor(Color value)
        {
            color = value;
        }

        public AnalysisLineMode AnalysisLineMode
        {
            get { return analysisLineMode; }
            set { analysisLineMode = value; }
        }

        public DrawResizeMode ResizeMode 
        {
            get { return resizeMode; }
            set { resizeMode = value; }
        }

        public TDrawInfoObj DrawInfoObj
        {
            get { return drawInfoObj; }
            set { drawInfoObj = value; }
        }
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { SetSelectedIndex(value); }
        }
        virtual protected void SetSelectedIndex(int aIndex)
        {
            selectedIndex = aIndex;
        }

        public XmlElement DrawObjectNode
        {
            get { return drawObjectNode; }
            set { drawObjectNode = value; }
        }

        public XmlElement SysDrawObjectNode
        {
            get { return sysdrawObjectNode; }
            set { sysdrawObjectNode = value; }
        }

        #endregion

        #region 操作相关
        /// <summary>
        /// The base object never moves, resizes or hits anything. Subclasses override these methods
        /// to take part in editing.
        /// </summary>
        public virtual bool MoveByOffset(int n, int dX, int dY)
        {
            return false;
        }

        public virtual bool Resize(int n, int x, int y, DrawResizeMode ResizeMode)
        {
            return false;
        }

        private DrawResizeMode resizeMode = DrawResizeMode.rmNone;

        public virtual DrawResizeMode GetSelectedObject(int x, int y)
        {
            return DrawResizeMode.rmNone;
        }

        /// <summary>
        /// Tags are unique within this object because the counter is only raised here, under a lock
        /// on this object. After loading user tags 3 and 7, maxTagValue is 7 and the next call
        /// returns 8.
        /// </summary>
        protected int GetTag()
        {
            lock (this)
            {
                maxTagValue++;
                return maxTagValue;
            }
        }

        /// <summary>
        /// Linear search for the first collection whose key, read through GetInnerIDAtPos, equals
        /// all three arguments. Returns -1 when the list is empty or nothing matches.
        /// </summary>
        public int GetInnerIDPos(ExchangeType secExchange, string secID, DataPeriods periods)
        {
            ExchangeType exchange;
            string id;
            DataPeriods dataPeriods;
            int count = TotalData;
            if (count == 0)
                return -1;
            for (int i = 0; i < count; i++)
            {
                if (GetInnerIDAtPos(i, out exchange, out id, out dataPeriods)
                    && exchange == secExchange && id == secID && periods == dataPeriods)
                    return i;
            }
            return -1;
        }

        #endregion

        #region 绘图

        /// <summary>
        /// Draws item n of the current collection. Draw calls it once for each index in list order.
        /// </summary>
        public virtual void DrawObject(Graphics g, int n)
        {
        }

        public virtual void NPtoXY()
        {
        }

        /// <summary>
        /// Text is skipped when y lies on or outside the top or bottom edge of Bounds; x is not
        /// checked. The brush uses the object's color.
        /// </summary>
        public void TextOut(Graphics g, string Text, Font font, float x, float y)
        {
            if (g == null)
                return;
            if (y <= drawInfoObj.Bounds.Top || y >= drawInfoObj.Bounds.Bottom)  //顶层、底层不绘制
            {
                return;
            }
            g.DrawString(Text, font, new SolidBrush(color), x, y);
        }

        /// <summary>
        /// Clips the segment to Bounds: first each end is slid along the line to the left or right
        /// edge, then to the top or bottom edge.
        /// </summary>
        public void Line(Graphics g, float startX, float startY, float endX, float endY)
        {
            if (g == null)
                return;
            float x1 = startX; float y1 = startY;
            float x2 = endX; float y2 = endY;
            // 0.001 is added to the x difference so a vertical segment does not divide by zero.
            // For example, (10, 10) to (10, 60) gives k = 50 / 0.001 = 50000.
            float k = (endY - startY) / ((endX - startX) + 0.001f);
            // A level segment above or below the area never meets it, so it is not drawn.
            if (k == 0 && (y1 < drawInfoObj.Bounds.Top || y1 > drawInfoObj.Bounds.Bottom))
                return;
            // A start point beyond a side edge is moved along the slope. For example, with Left =
            // 0 and a segment from (-20, 0) to (80, 50), k is about 0.5, so the start becomes (0,
            // 10).
            if (x1 > drawInfoObj.Bounds.Right)
            {
                y1 = (drawInfoObj.Bounds.Right - x1) * k + y1;
                x1 = drawInfoObj.Bounds.Right;
            }
            if (x1 < drawInfoObj.Bounds.Left)
            {
                y1 = (drawInfoObj.Bounds.Left - x1) * k + y1;
                x1 = drawInfoObj.Bounds.Left;
            }
            // The end point is moved using the start point, which may already have been moved;
            // both points lie on the same line.
            if (x2 > drawInfoObj.Bounds.Right)
            {
                x2 = drawInfoObj.Bounds.Right;
                y2 = (drawInfoObj.Bounds.Right - x1) * k + y1;
            }
            if (x2 < drawInfoObj.Bounds.Left)
            {
                x2 = drawInfoObj.Bounds.Left;
                y2 = (drawInfoObj.Bounds.Left - x1) * k + y1;
            }

            // Dividing by k is only reached when k is not 0, because a level segment beyond the
            // top or bottom has already returned.
            if (y1 > drawInfoObj.Bounds.Bottom)
            {
                x1 = (drawInfoObj.Bounds.Bottom - y1) / k + x1;
                y1 = drawInfoObj.Bounds.Bottom;
            }
            if (y1 < drawInfoObj.Bounds.Top)
            {
                x1 = (drawInfoObj.Bounds.Top - y1) / k + x1;
                y1 = drawInfoObj.Bounds.Top;
            }
            if (y2 < drawInfoObj.Bounds.Top)
            {
                x2 = (drawInfoObj.Bounds.Top - y1) / k + x1;
                y2 = drawInfoObj.Bounds.Top;
            }
            if (y2 > drawInfoObj.Bounds.Bottom)
            {
                x2 = (drawInfoObj.Bounds.Bottom - y1) / k + x1;
                y2 = drawInfoObj.Bounds.Bottom;
            }
            Pen pen = new Pen(color);
            g.DrawLine(pen, x1, y1, x2, y2);
        }

        public void LineEx(Graphics g, float startX, float startY, float endX, float endY)
        {
            // 计算方程直线方程y = k*x + b. 其中y = 0
            // 计算出与左/右边的交点, 看下, 是否在区域内.
            float k = (endY - startY) / ((endX - startX) + 0.001f);
            float x1 = drawInfoObj.Bounds.Left + 1;
            float y1 = (x1 - startX) * k + startY;
            if (y1 > drawInfoObj.Bounds.Bottom) 
            {
                y1 = drawInfoObj.Bounds.Bottom - 1;
                x1 = (y1 - startY) / k + startX;
            } else if (y1 < drawInfoObj.Bounds.Top) {
                y1 = drawInfoObj.Bounds.Top + 1;
                x1 = (y1 - startY) / k + startX;
            }

            // For example, with Bounds 0 to 100 wide and 0 to 50 high and points (10, 10) and (20,
            // 20), the right end at (99, about 99) is pulled back to about (49, 49).
            float x2 = drawInfoObj.Bounds.Right - 1;
            float y2 = (x2 - startX) * k + startY;
            if (y2 > drawInfoObj.Bounds.Bottom)
            {
                y2 = drawInfoObj.Bounds.Bottom - 1;
                x2 = (y2 - startY) / k + startX;
            }
            else if (y2 < drawInfoObj.Bounds.Top)
            {
                y2 = drawInfoObj.Bounds.Top + 1;
                x2 = (y2 - startY) / k + startX;
            }
            Line(g, x1, y1, x2, y2);
        }
        

        /// <summary>
        /// Writes the price with two decimals, 45 pixels left of the right edge. For example, 3.5
        /// prints as 3.50. The same top and bottom rule as TextOut applies.
        /// </summary>
        public void DrawRightPrice(Graphics g, float p, Font font, float y)
        {
            if (g == null)
                return;
            if (y <= drawInfoObj.Bounds.Top || y >= drawInfoObj.Bounds.Bottom)  //顶层、底层不绘制
            {
                return;
            }
            float x = drawInfoObj.Bounds.Right-45;
            string Text = string.Format("{0:F2}", p);
            g.DrawString(Text, font, new SolidBrush(color), x, y);
        }
        #endregion

        //在WINDOWS窗口内画矩形小块
        public void DrawSelectedFlag(Graphics g, RectangleF rect)
        {
            if (g == null)
                return;
            // Always a red outline with no fill, whatever Color is set.
            g.DrawRectangle(new Pen(Color.Red), rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// The pen and brush colors come from the caller rather than from Color.
        /// </summary>
        public void DrawTagLine(Graphics g, PointF[] points, Color penColor, Color brushColor)
        {
            g.DrawPolygon(new Pen(penColor), points);
            g.FillPolygon(new SolidBrush(brushColor), points);
        }

        #region 操作数据相关
        /// <summary>
        /// This mode's element in the user document, set by LoadData. Every node helper and
        /// SaveData build under it, so LoadData must run before SaveData.
        /// </summary>
        private XmlElement drawObjectNode = null;
        private XmlElement sysdrawObjectNode = null;
        protected int maxTagValue = 0;  //Tag标识最大值
        #endregion

        #region Node相关
        /// <summary>
        /// Finds or creates the exchange child, named T followed by the exchange's numeric value; a
        /// value of 1 gives T1. New elements come from DataDocument, so drawObjectNode must belong
        /// to that document.
        /// </summary>
        protected XmlElement GetExchangeTypeNode(ExchangeType type)
        {
            XmlNode oNode = drawObjectNode.SelectSingleNode(string.Format("T{0}", ExchangeTypeToStr(type)));
            XmlElement eEle = null;
            // 节点不存在时创建
            if (oNode == null)
                eEle = (XmlElement)drawObjectNode.AppendChild(drawInfoObj.DataDocument.CreateElement(
                    string.Format("T{0}", ExchangeTypeToStr(type))));
            else
                eEle = (XmlElement)oNode;
            return eEle;
        }

        /// <summary>
        /// Finds or creates S followed by the security id under the given node, for example
        /// S600000.
        /// </summary>
        protected XmlElement GetSecurityIDNode(XmlElement node, string secID)
        {
            XmlNode oNode = node.SelectSingleNode(string.Format("S{0}", secID));
            XmlElement eEle = null;
            if (oNode == null)
                eEle = (XmlElement)node.AppendChild(drawInfoObj.DataDocument.CreateElement(
                    string.Format("S{0}", secID)));
            else
                eEle = (XmlElement)oNode;
            return eEle;
        }

        /// <summary>
        /// Finds or creates P followed by the period's number under the given node.
        /// </summary>
        protected XmlElement GetPeriodsNode(XmlElement node, DataPeriods periods)
        {
            XmlNode oNode = node.SelectSingleNode(string.Format("P{0}", DataPeriodsToStr(periods)));
            XmlElement eEle = null;
            if (oNode == null) 
                eEle = (XmlElement)node.AppendChild(drawInfoObj.DataDocument.CreateElement(
                    string.Format("P{0}", DataPeriodsToStr(periods))));
            else
                eEle = (XmlElement)oNode;
            return eEle;
        }

        /// <summary>
        /// The same find-or-create done in one pass down three levels, creating every level below
        /// the first missing one. The period level is named S followed by the period's number.
        /// Loading strips the first letter of each level, so only the digits are read back.
        /// </summary>
        protected XmlElement GetSecurityPeriodsNode(ExchangeType type, string secID, DataPeriods periods)
        {
            XmlElement eEle = null;

            XmlNode oNode = drawObjectNode.SelectSingleNode(string.Format("T{0}", ExchangeTypeToStr(type)));
            if (oNode == null) // 节点不存在时创建
            {
                eEle = (XmlElement)drawObjectNode.AppendChild(drawInfoObj.DataDocument.CreateElement(
                    string.Format("T{0}", ExchangeTypeToStr(type))));
                XmlElement SEle = (XmlElement)eEle.AppendChild(drawInfoObj.DataDocument.CreateElement(
                    string.Format("S{0}", secID)));
                XmlElement PEle = (XmlElement)SEle.AppendChild(drawInfoObj.DataDocument.CreateElement(
                    string.Format("S{0}", DataPeriodsToStr(periods))));
                return PEle;
            }
            else
            {
                XmlNode sNode = oNode.SelectSingleNode(string.Format("S{0}", secID));
                if (sNode == null)
                {
                    XmlElement SEle = (XmlElement)oNode.AppendChild(drawInfoObj.DataDocument.CreateElement(
                        string.Format("S{0}", secID)));
                    XmlElement PEle = (XmlElement)SEle.AppendChild(drawInfoObj.DataDocument.CreateElement(
                        string.Format("S{0}", DataPeriodsToStr(periods))));
                    return PEle;
                }
                else
                {
                    XmlNode pNode = sNode.SelectSingleNode(string.Format("S{0}", DataPeriodsToStr(periods)));
                    if (pNode == null)
                    {
                        XmlElement PEle = (XmlElement)sNode.AppendChild(drawInfoObj.DataDocument.CreateElement(
                            string.Format("S{0}", DataPeriodsToStr(periods))));
                        return PEle;
                    }
                    else
                        return (XmlElement)pNode;
                }
            }
        }

        /// <summary>
        /// The mark element is D followed by the tag; tag 8 gives D8. A null node gives null.
        /// </summary>
        protected XmlElement FindElementByTag(XmlElement node, int tag)
        {
            if (node == null)
                return null;

            XmlElement ele = (XmlElement)node.SelectSingleNode(string.Format("D{0}", tag));
            return ele;
        }

        /// <summary>
        /// A new element starts with opr 0; SaveData overwrites it with 1 right after.
        /// </summary>
        protected XmlElement FindAndCreateElementByTag(XmlElement node, int tag)
        {
            if (node == null)
                return null;

            XmlElement ele = FindElementByTag(node, tag);
            if (ele == null)
            {
                ele = (XmlElement)node.AppendChild(drawInfoObj.DataDocument.CreateElement(string.Format("D{0}", tag)));
                SetAttributeData(ele, "opr", 0);
            }
            return ele;
        }

        /// <summary>
        /// Reuses an existing attribute or creates one from DataDocument, then stores
        /// value.ToString().
        /// </summary>
        protected void SetAttributeData(XmlElement node, string name, object value)
        {
            XmlAttribute attr;
            if (!node.HasAttribute(name))
            {
                attr = drawInfoObj.DataDocument.CreateAttribute(name);
                node.SetAttributeNode(attr);
            }
            else
            {
                attr = node.GetAttributeNode(name);
            }
            attr.Value = value.ToString();
        }

        /// <summary>
        /// Stamps the CHANGED element under the root with the local time of the save, to the
        /// second, in attribute cdt.
        /// </summary>
        protected void ModifyChangeDT()
        {
            XmlElement changEEle = DrawInfoObj.DataDocument.DocumentElement.SelectSingleNode(DrawInfoObj.ChangeNodeName) as XmlElement;
            if (changEEle == null)
                changEEle = DrawInfoObj.DataDocument.CreateElement(DrawInfoObj.ChangeNodeName);
            String ChangeDT = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
            SetAttributeData(changEEle, "cdt", ChangeDT);
        }
        #endregion

        #region 数据类型转换
        /// <summary>
        /// Stored as the enum's number, so renaming members does not change saved files.
        /// </summary>
        protected string ExchangeTypeToStr(ExchangeType type)
        {
            return "" + (int)type;
        }
        /// <summary>
        /// Accepts either the member name or the number of SH or SZ. Anything else, such as "XX",
        /// falls back to SH.
        /// </summary>
        protected ExchangeType StrToExchangeType(string str)
        {
            if (str == ExchangeType.SH.ToString() || str == ((int)ExchangeType.SH).ToString())
                return ExchangeType.SH;
            if (str == ExchangeType.SZ.ToString() || str == ((int)ExchangeType.SZ).ToString())
                return ExchangeType.SZ;
            return ExchangeType.SH;
        }

        protected string DataPeriodsToStr(DataPeriods periods)
        {
            return ""+(int)periods;
        }
        /// <summary>
        /// Text that is not a number becomes (DataPeriods)1. A number with no matching member is
        /// still cast unchecked.
        /// </summary>
        protected DataPeriods StrToDataPeriods(string str)
        {
            int periods;
            if (!Int32.TryParse(str, out periods))
                periods = 1;
            return (DataPeriods)periods;
        }
        
        protected string OperateTagToStr(OperateTag tag)
        {
            return ""+(int)tag;
        }
        /// <summary>
        /// Text that is not a number becomes (OperateTag)0. StrToTagType does the same with
        /// TagLineType.
        /// </summary>
        protected OperateTag StrToOperateTag(string str)
        {
            int opr;
            if (!Int32.TryParse(str, out opr))
                opr = 0;
            return (OperateTag)opr;
        }

        protected string TagTypeToStr(TagLineType tag)
        {
            return ""+(int)tag;
        }
        protected TagLineType StrToTagType(string str)
        {
            int tag;
            if (!Int32.TryParse(str, out tag))
                tag = 0;
            return (TagLineType)tag;
        }

        /// <summary>
        /// Text that is not a number gives 0. StrToFloat also gives 0, and it parses with the
        /// current culture's number format.
        /// </summary>
        protected int StrToInt(string str)
        {
            int val;
            if (!Int32.TryParse(str, out val))
                val = 0;
            return val;
        }
        protected float StrToFloat(string str)
        {
            float val;
            if (!Single.TryParse(str, out val))
                val = 0;
            return val;
        }
        #endregion

        #region 消息相关
        /// <summary>
        /// Returning false tells the caller the event was not handled. Subclasses override these
        /// methods to build and edit marks.
        /// </summary>
        public virtual bool MouseDown(object sender, MouseEventArgs e)
        {
            return false;
        }
        public virtual bool MouseMove(object sender, MouseEventArgs e)
        {
            return false;
        }
        public virtual bool MouseUp(object sender, MouseEventArgs e)
        {
            return false;
        }
        public virtual bool MouseDBClick(object sender, MouseEventArgs e)
        {
            return false;
        }
        public virtual void ExitDrawingMode()
        {

        }
        #endregion

        /// <summary>
        /// T is always a class, so with no current collection this returns null.
        /// </summary>
        public T CurrStockLineData
        {
            get 
            {
                if (CurrInnerIDPos > -1)
                    return FData[CurrInnerIDPos];
                else
                    return default(T);
            }
        }

        public bool CurrInnerIDValidate()
        {
            return CurrInnerIDPos >= 0;
        }

        /// <summary>
        /// Points CurrInnerIDPos at the first collection that matches DrawInfoObj's current
        /// security and period. When none match, the previous value is kept.
        /// </summary>
        protected void ResetCurrInnerIDPos()
        {
            for (int i = 0; i < TotalData; i++)
            {
                if (FData[i].SecurityExchange == DrawInfoObj.SecurityExchange && FData[i].SecurityID == DrawInfoObj.SecurityID
                    && FData[i].Periods == DrawInfoObj.DataPeriods)
                {
                    CurrInnerIDPos = i;
                    return;
                }
            }
        }

        #region 操作相关

        /// <summary>
        /// Marks every non-system item of the current collection for deletion. Items stay in Data
        /// and only their AccessType changes, so a later SaveData removes their elements.
        /// </summary>
        public void DeleteAll()
        {
            // 根据当前代码查询
            T dataCol = CurrStockLineData;
            if (dataCol == null)
                return;
            
            // 全部删除
            for (int i = 0; i < dataCol.Data.Count; i++)
            {
                TT data = CurrStockLineData.Data[i];
                if (data.Author == "sys")
                    continue;
                OOP.PushDelOperateTag(ref data.AccessType);
            }
            SelectedIndex = -1;
        }

        /// <summary>
        /// SelectedIndex must be a valid index into the current Data. System items are left alone
        /// and keep the selection.
        /// </summary>
        public void Delete()
        {
            if (!CurrInnerIDValidate())
                return;
            int count = CurrStockLineData.Data.Count;
            if (count == 0)
                return;
            T dataCol = CurrStockLineData;
            // The selected item is deleted, wherever the pointer is now.
            if (dataCol == null || SelectedIndex == -1)
                return;
            TT data = dataCol.Data[SelectedIndex];

            if (data.Author == "sys")
                return;
            OOP.PushDelOperateTag(ref data.AccessType);
            SelectedIndex = -1;
        }

        //在客户区的最上层画;
        public void Draw(Graphics g)
        {
            // Nothing is drawn without a current collection. Items are passed to DrawObject in
            // list order, so later items paint over earlier ones.
            if (!CurrInnerIDValidate())
                return;
            int count = this.CurrStockLineData.Data.Count;
            for (int i = 0; i < count; i++)
                DrawObject(g, i);
        }

        #endregion

        #region 加载
        /// <summary>
        /// Walks the mode element recursively. A node with children leads to its first child and to
        /// its next sibling. A childless node whose name starts with D is read as a mark, and its
        /// great-grandparent, grandparent and parent names, each without the first letter, give
        /// exchange, security and period. A D element that has child nodes is descended into
        /// instead.
        /// </summary>
        private void LoadStockLineObjData(bool canEdit, XmlNode node, ref int tag)
        {
            if (node == null)
                return;
            if (node.ChildNodes.Count > 0)
            {
                LoadStockLineObjData(canEdit, node.FirstChild, ref tag);
                LoadStockLineObjData(canEdit, node.NextSibling, ref tag);
            }
            else
            {
                if (node.Name.Substring(0, 1) == "D")
                {
                    if (node.ParentNode == null)
                        return;
                    
                    // 获取节点名
                    ExchangeType exchangeType = StrToExchangeType(node.ParentNode.ParentNode.ParentNode.Name.Substring(1));
                    string securityID = node.ParentNode.ParentNode.Name.Substring(1);
                    DataPeriods periods = StrToDataPeriods(node.ParentNode.Name.Substring(1));

                    // 从本地查询数据
                    T dataCol = FData.Find(delegate(T data)
                        {
                            return data.SecurityExchange == exchangeType
                                && data.SecurityID == securityID
                                && data.Periods == periods;
                        });
                    if (dataCol == null)
                    {
                        // 数据不存在则新建
                        dataCol = new T();
                        dataCol.SecurityExchange = exchangeType;
                        dataCol.SecurityID = securityID;
                        dataCol.Periods = periods;
                        dataCol.Data = new List<TT>();
                        // 添加到本地
                        FData.Add(dataCol);
                    }

                    // 遍历节点数据
                    for (int i = 0; i < node.ParentNode.ChildNodes.Count; i++)
                    {
                        XmlElement ele = node.ParentNode.ChildNodes[i] as XmlElement;
                        // A comment among the marks is no mark.
                        if (ele == null)
                            continue;
                        TT data = new TT();
                        // Loaded marks count as unchanged, so SaveData does not rewrite them
                        // unless they are edited.
                        data.AccessType = OperateTag.otNone;
                        data.AccessTag = StrToInt(ele.GetAttribute("tag"));
                        data.Author = ele.GetAttribute("auth");
                        // A time that cannot be parsed gets the current time in the user file
                        // (canEdit true). In the system file (canEdit false) the mark is dropped.
                        if (!DateTime.TryParse(ele.GetAttribute("dt"), out data.DateTime))
                        {
                            if (canEdit)
                                data.DateTime = DateTime.Now;
                            else
                                continue;
                        }
                        // Keeps the largest tag seen, so GetTag continues past every loaded tag.
                        tag = Math.Max(tag, data.AccessTag);
                        XMLDataToEntityObj(ele, data);
                        dataCol.Data.Add(data);
                    }
                }
                else
                {
                    // An empty element (a period left without marks) does not end the walk:
                    // its siblings are read.
                    LoadStockLineObjData(canEdit, node.NextSibling, ref tag);
                }
            }
        }

        /// <summary>
        /// Requires a loaded DataDocument and a mode whose element exists in it.
        /// </summary>
        public void LoadData()
        {
            DrawObjectNode = DrawInfoObj.DataDocument.DocumentElement.SelectSingleNode(
                        DrawInfoObj.GetModeNodeName(analysisLineMode)) as XmlElement;

            // 先加载数据
            int tag = 0;
            LoadStockLineObjData(true, DrawObjectNode.FirstChild, ref tag);
            // Taken from user marks only, before the system load, which uses its own tag counter.
            maxTagValue = tag;
            // 切换了证券代码
            ResetCurrInnerIDPos();

            // 加载系统设置的数据
            LoadSystemData();
        }
        #endregion

        #region 保存
        /// <summary>
        /// For each collection, finds or creates its period element. Marks flagged for deletion
        /// lose their element; other changed, non-system marks are rewritten; unchanged and system
        /// marks are skipped. Items are not removed from Data and their AccessType is not reset
        /// here. Only the in-memory document changes.
        /// </summary>
        public void SaveData()
        {
            for (int i = 0; i < TotalData; i++)
            {
                T dataCol = FData[i];
                XmlElement pEle = GetSecurityPeriodsNode(dataCol.SecurityExchange, dataCol.SecurityID, dataCol.Periods);
                for (int j = 0; j < dataCol.Data.Count; j++)
                {
                    TT data = dataCol.Data[j];
                    if (OOP.ContainsDelOperateTag(data.AccessType) )  //先删除再添加
                    {
                        XmlElement dEle = FindElementByTag(pEle, data.AccessTag);
                        if (dEle != null)
                        {
                            // The element's attributes and children are cleared before it is
                            // detached.
                            dEle.RemoveAll();
                            dEle.ParentNode.RemoveChild(dEle);
                        }
                    }
                    else if (data.AccessType != OperateTag.otNone && data.Author!="sys")
                    {
                        XmlElement dEle = FindAndCreateElementByTag(pEle, data.AccessTag);

                        // 更新修改项
                        SetAttributeData(dEle, "opr", "1");						    // 操作作记(operate) 1:新建||0:删除 
                        SetAttributeData(dEle, "tag", data.AccessTag.ToString());    // 识别标志(tag) 
                        SetAttributeData(dEle, "auth", "");               // 作者
                        // A mark with no time gets the current time, both in the object and in the
                        // dt attribute.
                        if (data.DateTime == DateTime.MinValue)
                            data.DateTime = DateTime.Now;
                        SetAttributeData(dEle, "dt", string.Format("{0:yyyy-MM-dd HH:mm:ss}", data.DateTime));

                        // 数据保存到节点
                        EntityObjToXMLData(data, dEle);
                    }
                }
            }
            // 修改保存时间
            ModifyChangeDT();
        }

        /// <summary>
        /// Hooks for subclass fields. The base writes and reads nothing beyond the shared
        /// attributes opr, tag, auth and dt.
        /// </summary>
        virtual protected void EntityObjToXMLData(TT obj, XmlElement node)
        {

        }
        virtual protected void XMLDataToEntityObj(XmlElement node, TT obj)
        {

        }
        #endregion

        #region 系统数据
        /// <summary>
        /// Runs backwards so RemoveAt does not shift items not yet visited. For Data [user, sys,
        /// sys], indexes 2 and 1 are removed and 0 is kept. Emptied collections remain in FData.
        /// </summary>
        public void ClearSystemData()
        {
            for (int i = 0; i < TotalData; i++)
            {
                T dataCol = FData[i];
                for (int j = dataCol.Data.Count - 1; j >= 0; j--)
                {
                    if (dataCol.Data[j].Author == "sys")
                        dataCol.Data.RemoveAt(j);
                }
            }
        }

        /// <summary>
        /// Reads the system document's element for this mode, when there is a system document.
        /// Without one, whatever SysDrawObjectNode already holds is used. Marks load with canEdit
        /// false, and the tag counter is discarded.
        /// </summary>
        public void LoadSystemData()
        {
            if (DrawInfoObj.SysDataDocument != null)
                SysDrawObjectNode = DrawInfoObj.SysDataDocument.DocumentElement.SelectSingleNode(
                            DrawInfoObj.GetModeNodeName(analysisLineMode)) as XmlElement;

            // 先加载数据
            int tag = 0;
            if (SysDrawObjectNode != null)
                LoadStockLineObjData(false, SysDrawObjectNode.FirstChild, ref tag);
            // The system marks may bring the first collection of the chart shown.
            ResetCurrInnerIDPos();
        }
        #endregion

    }
}
