/*
 * Text notes placed at a bar and a price, edited in place through one TextBox laid over the chart.
 * Clicking an empty spot adds a blank note, selects it and shows the box at the note's position;
 * clicking a note selects it, and a double-click reopens it with its text kept in OldContent.
 * Enter, or clearing the selection, writes the box text back and flags the note modified; an empty
 * result flags it deleted, saves and removes it, while Escape puts OldContent back. DrawObject
 * measures each note into TextW and TextH, which the hit test and the box size then use.
 * SetDrawingFrom must run before editing so the box has a parent.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 文 本 标 注
    /// </summary>
    public class TDrawTextObj : TBaseDrawObject<StockDrawTextData, DrawTextData>
    {
        #region 字 段

        /// <summary>
        /// The control that hosts the edit box.
        /// </summary>
        private Control FDrawingForm;    //绘图者界面
        /// <summary>
        /// Added to a note's chart coordinates to place the TextBox within its parent.
        /// </summary>
        public PointF LeftTopPoint = new PointF();    //界面左上角的坐标点
        /// <summary>
        /// A single shared edit box, read-only and hidden whenever no note is being edited.
        /// </summary>
        private TextBox textBox;
        private Font font;
        private Brush brush;

        #endregion

        #region 构 造 函 数

        public TDrawTextObj()
        {
            this.AnalysisLineMode = AnalysisLineMode.dmText;

            // The brush starts from the object's Color and the font starts regular; DrawObject
            // replaces the font on every draw.
            brush = new SolidBrush(Color);
            font = new Font("宋体", 14, FontStyle.Regular);
            textBox = new TextBox();
            textBox.BorderStyle = BorderStyle.None;
            textBox.TextAlign = HorizontalAlignment.Left;
            textBox.BackColor = Color.Black;
            textBox.ForeColor = Color.Yellow;
            textBox.Font = font;
            textBox.ReadOnly = true;
            // Both handlers need a valid current container and a selected note, and return early
            // otherwise.
            textBox.KeyDown += new KeyEventHandler(TextBoxKeyDown);
            textBox.TextChanged += new EventHandler(TextBoxTextChanged);
        }

        #endregion

        #region 方 法

        /// <summary>
        /// Puts the box on the drawing control and keeps it hidden until a note is edited.
        /// </summary>
        public void SetDrawingFrom(System.Windows.Forms.Control drawingForm)
        {
            FDrawingForm = drawingForm;

            textBox.Parent = FDrawingForm;
            textBox.Hide();
        }

        /// <summary>
        /// Adds a note with empty Content and OldContent at the click. SX keeps the raw X pixel,
        /// while the bar and price come from converting the click. The note is added only when a
        /// current container exists.
        /// </summary>
        private void Add(int startX, int startY, int endX, int endY, int selected, float slope)
        {
            if (CurrInnerIDPos > -1)
            {
                DrawTextData aData = new DrawTextData();
                aData.AccessType = OperateTag.otNew;
                aData.AccessTag = GetTag();

                aData.SX = startX;
                int tempvar;
                int index;
                if (DrawInfoObj.DoConvertXtoN(startX, out tempvar, out index))
                {
                    aData.StartDate = tempvar;
                    aData.StartTime = index;
                }
                float aVar;
                if (DrawInfoObj.DoConvertYtoP(startY, out aVar))
                    aData.StartP = aVar;
                aData.Content = "";
                aData.OldContent = "";

                this.CurrStockLineData.Data.Add(aData);
            }
        }

        public void ClearInvalidateTextData()
        {
            // Walks backward so RemoveAt never shifts a note not yet checked; both indices are
            // reset afterward because positions may have moved.
            for (int i = CurrStockLineData.Data.Count-1; i >= 0; i--)
            {
                if (CurrStockLineData.Data[i].Content.Length == 0)
                    CurrStockLineData.Data.RemoveAt(i);
            }
            OnIndex = -1;
            SelectedIndex = -1;
        }

        protected override void SetSelectedIndex(int aIndex)
        {
            // Read before the base call updates SelectedIndex, since the commit below needs the
            // note being left.
            int oldIndex = SelectedIndex;

            base.SetSelectedIndex(aIndex);

            // Only a deselection from a real note, while the box is open, commits the edit;
            // selecting another note changes nothing here.
            if (aIndex == -1 && oldIndex >= 0 && CurrStockLineData != null)
            {
                if (textBox.Visible)
                {
                    textBox.ReadOnly = true;
                    textBox.Hide();
                    DrawTextData aData = CurrStockLineData.Data[oldIndex];
                    aData.Content = textBox.Text;
                    // The edit is saved with the note.
                    OOP.PushMdyOperateTag(ref aData.AccessType);
                    if (aData.Content.Length == 0)
                    {
                        // The note removed is the one that was selected (oldIndex): SelectedIndex
                        // is already -1 here. Its element goes too.
                        OOP.PushDelOperateTag(ref aData.AccessType);
                        SaveData();
                        CurrStockLineData.Data.RemoveAt(oldIndex);
                        OnIndex = -1;
                        SelectedIndex = -1;
                    }

                    // Returns the drawing center to no drawing mode and tells listeners that focus
                    // has left the note.
                    if (SetCenterDrawingMode != null)
                        SetCenterDrawingMode.Invoke(AnalysisLineMode.dmNone);

                    if (KillFocus != null)
                        KillFocus(this);
                }
            }
        }

        protected override void setColor(Color value)
        {
            base.setColor(value);

            // Keeps the brush matching the new color.
            brush = new SolidBrush(value);
        }

        public override void DrawObject(Graphics g, int n)
        {
            if (!CurrInnerIDValidate())
                return;

            DrawTextData aData = CurrStockLineData.Data[n];
            if (aData.Author == "sys" && !drawCenter.IsShowSystemLine)
                return;

            if (!OOP.ContainsDelOperateTag(aData.AccessType))
            {
                if (DrawInfoObj.IsContainsData(aData.StartDate, aData.StartTime))
                {
                    // The selected note is drawn underlined; the font is rebuilt on every call.
                    if (n == SelectedIndex)
                        font = new Font("宋体", 14, FontStyle.Underline);
                    else
                        font = new Font("宋体", 14, FontStyle.Regular);
                    SizeF size = g.MeasureString(aData.Content, font);
                    // Example: text measuring 48.7 by 19.2 gives TextW 68 and TextH 20, because
                    // the casts drop the fractions before the padding is added.
                    aData.TextW = (int)size.Width + 20;
                    aData.TextH = (int)size.Height + 1;
                    float sX, sY;

                    if (n == SelectedIndex)
                    {
                        // While the box is shown it covers the selected note, so only the box text
                        // shows and the note is not drawn twice.
                        if (!textBox.Visible)
                            if (DrawInfoObj.DoConvertNtoX(aData.StartDate, aData.StartTime, out sX) &&
                                DrawInfoObj.DoConvertPtoY(aData.StartP, out sY))
                                TextOut(g, aData.Content, font, sX, sY);
                    }
                    else
                    {
                        if (DrawInfoObj.DoConvertNtoX(aData.StartDate, aData.StartTime, out sX) &&
                            DrawInfoObj.DoConvertPtoY(aData.StartP, out sY))
                            TextOut(g, aData.Content, font, sX, sY);
                    }
                }
            }
        }

        public override DrawResizeMode GetSelectedObject(int x, int y)
        {
            OnIndex = -1;
            ResizeMode = DrawResizeMode.rmNone;

            // No hit testing while a note is being edited.
            if (textBox.Visible)
                return ResizeMode;

            if (!CurrInnerIDValidate())
                return ResizeMode;

            int n = CurrStockLineData.Data.Count;
            if (n == 0)
                return ResizeMode;

            float startX, startY;

            for (int i = 0; i < n; i++)
            {
                if (OOP.ContainsDelOperateTag(CurrStockLineData.Data[i].AccessType))
                    continue;
                // A failed conversion puts that edge at 0.
                if(!DrawInfoObj.DoConvertNtoX(CurrStockLineData.Data[i].StartDate, CurrStockLineData.Data[i].StartTime, out startX))
                    startX = 0;
                if(!DrawInfoObj.DoConvertPtoY(CurrStockLineData.Data[i].StartP, out startY))
                    startY = 0;
                // The hit box runs from the note's converted point across TextW and TextH with
                // strict bounds, so a point exactly on an edge misses. The loop keeps going, so
                // the last overlapping note wins.
                if (x > startX && x < startX + CurrStockLineData.Data[i].TextW &&
                    y > startY && y < startY + CurrStockLineData.Data[i].TextH)
                {
                    OnIndex = i;
                    ResizeMode = DrawResizeMode.rmMove;
                }
            }

            return ResizeMode;
        }

        public override bool MoveByOffset(int n, int dX, int dY)
        {
            // Same IsEOF and IsBOF limits as the tag move: a note on the last or first bar cannot
            // move further that way.
            DrawTextData aData = CurrStockLineData.Data[n];
            if (dX > 0)
            {
                if (DrawInfoObj.IsEOF(aData.StartDate, aData.StartTime))
                    return false;
            }
            else if (dX < 0)
            {
                if (DrawInfoObj.IsBOF(aData.StartDate, aData.StartTime))
                    return false;
            }

            // The horizontal position is kept in SX pixels and turned back into a bar, so small
            // moves build up in SX. Example: SX 200 and dX 7 give 207, then whatever bar sits at
            // that pixel.
            aData.SX += dX;
            int tempvar;
            int index;
            if (DrawInfoObj.DoConvertXtoN(aData.SX, out tempvar, out index))
            {
                aData.StartDate = tempvar;
                aData.StartTime = index;
            }
            // Vertical moves go through pixels: the price becomes Y, dY is added, and the sum is
            // turned back into a price; a failed first conversion starts from Y 0.
            float startY;
            if (!DrawInfoObj.DoConvertPtoY(aData.StartP, out startY))
                startY = 0;
            float aVar;
            if (DrawInfoObj.DoConvertYtoP(startY + dY, out aVar))
                aData.StartP = aVar;
            OOP.PushMdyOperateTag(ref aData.AccessType);

            return true;
        }

        public override void NPtoXY()
        {
            if (!CurrInnerIDValidate())
                return;

            // Sets SX to the current pixel X of the note at OnIndex, so a following move starts
            // from where the note is now; OnIndex must be a valid index.
            DrawTextData aData = CurrStockLineData.Data[OnIndex];
            float aVar;
            if (DrawInfoObj.DoConvertNtoX(aData.StartDate, aData.StartTime, out aVar))
                aData.SX = aVar;
        }

        #endregion

        #region 属 性

        /// <summary>
        /// KillFocus fires when an edit ends, DrawTextBox after every key in the box, and
        /// SetCenterDrawingMode with dmNone when an edit closes.
        /// </summary>
        public event NotifyEvent KillFocus;
        public event NotifyEvent DrawTextBox;
        public event SetCenterDrawingMode SetCenterDrawingMode;

        #endregion

        #region 事 件

        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (!CurrInnerIDValidate() || SelectedIndex < 0)
                return;

            DrawTextData aData = CurrStockLineData.Data[SelectedIndex];

            // Enter commits, Escape cancels, and any other key copies the box text into Content
            // while the box is shown.
            switch (e.KeyValue)
            {
                case 13://回车键
                    textBox.ReadOnly = true;
                    textBox.Hide();

                    aData.Content = textBox.Text;
                    // The edit is saved with the note.
                    OOP.PushMdyOperateTag(ref aData.AccessType);
                    if (aData.Content.Length == 0)
                    {
                        // An emptied note is dropped; its element goes too.
                        OOP.PushDelOperateTag(ref aData.AccessType);
                        SaveData();
                        CurrStockLineData.Data.RemoveAt(SelectedIndex);
                        OnIndex = -1;
                        SelectedIndex = -1;
                    }
                    if (SetCenterDrawingMode != null)
                        SetCenterDrawingMode.Invoke(AnalysisLineMode.dmNone);

                    if (KillFocus != null)
                        KillFocus(this);
                    break;

                case 27://ESC

                    textBox.ReadOnly = true;
                    textBox.Hide();

                    // OldContent is empty for a note just added, so Escape on a new note removes
                    // it outright, without a delete flag or SaveData.
                    aData.Content = aData.OldContent;
                    if (aData.Content.Length == 0)
                    {
                        CurrStockLineData.Data.RemoveAt(SelectedIndex);
                        OnIndex = -1;
                        SelectedIndex = -1;
                    }

                    if (SetCenterDrawingMode != null)
                        SetCenterDrawingMode.Invoke(AnalysisLineMode.dmNone);

                    if (KillFocus != null)
                        KillFocus(this);
                    break;

                default:
                    if (textBox.Visible)
                        aData.Content = textBox.Text;
                    break;
            }

            // Raised after every key, including Enter and Escape.
            if (DrawTextBox != null)
                DrawTextBox(this);
        }

        void TextBoxTextChanged(object sender, EventArgs e)
        {
            // Sizes the box to the note's last measured TextW and TextH.
            if (textBox.Visible && CurrInnerIDValidate() && SelectedIndex >= 0)
            {
                textBox.Width = CurrStockLineData.Data[SelectedIndex].TextW;
                textBox.Height = CurrStockLineData.Data[SelectedIndex].TextH;
            }
        }

        public override bool MouseDown(object sender, MouseEventArgs e)
        {
            // Clicks are ignored while a note is being edited, and false is returned.
            if (textBox.Visible)
                return false;

            // Drops notes left empty before hit testing, so the indices below refer to the cleaned
            // list.
            if (CurrInnerIDValidate())
                ClearInvalidateTextData();

            if (GetSelectedObject(e.X, e.Y) != DrawResizeMode.rmNone)
            {
                SelectedIndex = OnIndex;
            }
            else
            {
                if (!CurrInnerIDValidate())
                {
                    StockDrawTextData aStockDrawTextData = new StockDrawTextData();
                    aStockDrawTextData.SecurityExchange = DrawInfoObj.SecurityExchange;
                    aStockDrawTextData.SecurityID = DrawInfoObj.SecurityID;
                    aStockDrawTextData.Periods = DrawInfoObj.DataPeriods;
                    aStockDrawTextData.Data = new List<DrawTextData>();

                    FData.Add(aStockDrawTextData);
                    CurrInnerIDPos = FData.Count - 1;
                }

                // Add appends, so Count - 1 is the new note.
                Add(e.X, e.Y, e.X, e.Y, 0, 0f);
                OnIndex = CurrStockLineData.Data.Count - 1;

                SelectedIndex = OnIndex;
                DrawTextData aData = CurrStockLineData.Data[SelectedIndex];
                float aVar;
                if (DrawInfoObj.DoConvertNtoX(aData.StartDate, aData.StartTime, out aVar))
                    textBox.Left = (int)(aVar + LeftTopPoint.X);
                float aVar3;
                if (DrawInfoObj.DoConvertPtoY(aData.StartP, out aVar3))
                    textBox.Top = (int)(aVar3 + LeftTopPoint.Y);
                textBox.Width = 50;//此处为第一次创建时显示的输入文本框的长度，因为初始时无文本内容，故固定为50，主要是保证有足够显示的大小
                textBox.Text = aData.Content;
                // Opens the box for typing and focuses it so that keys go to TextBoxKeyDown.
                textBox.ReadOnly = false;

                if (!textBox.Visible)
                    textBox.Show();
                textBox.Focus();
            }

            return true;
        }

        public override bool MouseDBClick(object sender, MouseEventArgs e)
        {
            // Does nothing without a selected note.
            if (SelectedIndex < 0)
                return false;

            DrawTextData aData = CurrStockLineData.Data[SelectedIndex];
            // Snapshot that Escape restores.
            aData.OldContent = aData.Content;
            CurrStockLineData.Data[SelectedIndex] = aData;

            float aVar;
            if (DrawInfoObj.DoConvertNtoX(aData.StartDate, aData.StartTime, out aVar))
                textBox.Left = (int)(aVar + LeftTopPoint.X);
            float aVar2;
            if (DrawInfoObj.DoConvertPtoY(aData.StartP, out aVar2))
                textBox.Top = (int)(aVar2 + LeftTopPoint.Y);

            // The box is sized to the measured text plus 3 pixels; SelectAll lets typing replace
            // the whole text.
            textBox.Width = aData.TextW + 3;
            textBox.Text = aData.Content;
            textBox.ReadOnly = false;

            if (!textBox.Visible)
                textBox.Show();
            textBox.Focus();
            textBox.SelectAll();

            return true;
        }

        public override void ExitDrawingMode()
        {
            // Closes the box without copying its text into the note.
            textBox.ReadOnly = true;
            textBox.Hide();

            if (KillFocus != null)
                KillFocus(this);
        }
        #endregion
               
        #region XMLData转换

        /// <summary>
        /// Saves the pixel X, the bar, the price, the measured size and both texts, so TextW and
        /// TextH are available for hit testing before the next draw.
        /// </summary>
        protected override void EntityObjToXMLData(DrawTextData obj, XmlElement node)
        {
            base.SetAttributeData(node, "sX", obj.SX.ToString());
            base.SetAttributeData(node, "sP", obj.StartP.ToString());
            base.SetAttributeData(node, "sD", obj.StartDate.ToString());
            base.SetAttributeData(node, "sT", obj.StartTime.ToString());

            base.SetAttributeData(node, "tW", obj.TextW.ToString());
            base.SetAttributeData(node, "tH", obj.TextH.ToString());

            base.SetAttributeData(node, "ct", obj.Content);
            base.SetAttributeData(node, "oct", obj.OldContent);
        }

        /// <summary>
        /// Reads the same attributes back; the two text attributes are taken as they are.
        /// </summary>
        protected override void XMLDataToEntityObj(XmlElement node, DrawTextData obj)
        {
            obj.SX = StrToInt(node.GetAttribute("sX"));
            obj.StartP = StrToFloat(node.GetAttribute("sP"));
            obj.StartDate = StrToInt(node.GetAttribute("sD"));
            obj.StartTime = StrToInt(node.GetAttribute("sT"));

            obj.TextW = StrToInt(node.GetAttribute("tW"));
            obj.TextH = StrToInt(node.GetAttribute("tH"));

            obj.Content = node.GetAttribute("ct");
            obj.OldContent = node.GetAttribute("oct");
        }
        #endregion
    }
}
