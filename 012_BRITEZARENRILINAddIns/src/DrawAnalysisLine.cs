/*
 * Connects a line-drawing center and its drawing info to a K-line view, so that users can draw,
 * select, move and delete analysis marks on the chart's price pane. The constructor takes both
 * objects from their static Instance properties. It injects this object's converters between
 * screen x/y and bar date/time or price. It also routes the view's mouse and keyboard events, and
 * the diagram's period, bounds and stock changes, into the center. DrawLineMode switches tools: on
 * leaving dmNone it saves the view's action status and cursor, and on returning it restores them.
 * SelectedAnalysisObj carries selection state from the mouse handlers to AppendContextMenuStrip.
 * ResetDrawObjsEvents repeats the constructor's wiring so the center's callbacks point back at
 * this object.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.IndexCenterCore.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// Inherits BoundsDiagram, whose BoundsChanged event, Visible flag, SetBounds and Top/Bottom
    /// edges are used below.
    /// </summary>
    class DrawAnalysisLine : BoundsDiagram
    {
        private TDrawCenter drawCenter;
        private AnalysisLineMode analyLineMode = AnalysisLineMode.dmNone;
        private float maxPrice = 0;
        private float minPrice = 0;
        private TDrawInfoObj drawInfoObj;
        /// <summary>
        /// Set by any left press and cleared on release; while set, MouseMove only forwards to the
        /// center.
        /// </summary>
        private bool isDragging = false;
        /// <summary>
        /// Holds the diagram's Vernier setting while a selected mark is being dragged, and is put
        /// back on MouseUp.
        /// </summary>
        private bool isVernier = false;
        private KLineView kLineView = null;
        private KLineDiagram kLineDiagram = null;
        /// <summary>
        /// Action status the view had before entering DrawLine, restored when the mode returns to
        /// dmNone.
        /// </summary>
        private ActionStatus lastActionStatus = ActionStatus.None;
        /// <summary>
        /// Cursor captured when the mode leaves dmNone, restored when it returns.
        /// </summary>
        private Cursor operCursor;
        /// <summary>
        /// 0 means nothing is selected, 1 means the pointer has hovered a mark's move area, and 2
        /// means a left press hit a mark; state 2 reduces the context menu to a single delete item.
        /// </summary>
        private byte SelectedAnalysisObj = 0;
        public TDrawCenter DrawCenter
        {
            get { return drawCenter; }
            set { drawCenter = value; }
        }
        public AnalysisLineMode AnalyLineMode
        {
            get { return analyLineMode; }
            set { analyLineMode = value; }
        }
        public float MaxPrice
        {
            get { return maxPrice; }
            set { maxPrice = value; }
        }
        public float MinPrice
        {
            get { return minPrice; }
            set { minPrice = value; }
        }
        public TDrawInfoObj DrawInfoObj
        {
            get { return drawInfoObj; }
            set { drawInfoObj = value; }
        }

        public DrawAnalysisLine(KLineView view, KLineDiagram kDig)
        {

            kLineView = view;
            kLineDiagram = kDig;
            //initialize
            drawInfoObj = TDrawInfoObj.Instance;
            // Starts at Day until PeriodsChanged copies the diagram's period.
            drawInfoObj.DataPeriods = DataPeriods.Day;
            drawCenter = TDrawCenter.Instance;
            drawCenter.Color = Color.Yellow;
            drawCenter.Update = new NotifyEvent(Update);
            drawCenter.SetDrawingFrom(kLineView);
            drawInfoObj.OnCodeNumChange = new NotifyEvent(drawCenter.CodeNumChanged);
            // Ignores the passed bounds and copies the first portion's rectangle, so the drawing
            // info works in the price pane rather than in the whole diagram.
            this.BoundsChanged += (bounds) =>
            {
                drawInfoObj.Bounds = new RectangleF(kLineDiagram.Portions[0].Portion.Bounds.X, kLineDiagram.Portions[0].Portion.Bounds.Y, kLineDiagram.Portions[0].Portion.Bounds.Width, kLineDiagram.Portions[0].Portion.Bounds.Height);
            };

            #region 注入驱动

            // From here on, the center converts coordinates through this object's kLineDiagram.
            drawCenter.DrawInfoObj.ConvertXtoN = this.ConvertXtoN;
            drawCenter.DrawInfoObj.ConvertYtoP = this.ConvertYtoP;
            drawCenter.DrawInfoObj.ConvertNtoX = this.ConvertNtoX;
            drawCenter.DrawInfoObj.ConvertPtoY = this.ConvertPtoY;
            drawCenter.DrawInfoObj.ContainsData = this.ContainsData;
            drawCenter.DrawInfoObj.EOF = this.EOF;
            drawCenter.DrawInfoObj.BOF = this.BOF;

            #endregion
            kDig.XYStatusChanged += (sender, target) =>
            {

                SetData();
            };
            kDig.PeriodsChanged += (sender, e) =>
            {
                drawInfoObj.DataPeriods = (DataPeriods)kDig.Periods;
                // Marks are filed by period too, so the objects take the marks of the new period
                // (new marks are filed under it) before the tier is redrawn.
                drawCenter.CodeNumChanged(this);
                view.DrawTier();
            };
            kDig.PortionBoundsChanged += (sender, e) =>
            {

                // Recomputes this object's own bounds from the view, which also raises
                // BoundsChanged and refreshes the drawing info's rectangle, before the tier is
                // redrawn.
                SetBounds(kLineView.Bounds);
                SetData();
                view.DrawTier();
            };
            // A note ends (Enter, Esc or deselection) with the center set back to dmNone through its
            // field, so the view leaves the drawing status here.
            drawCenter.KillFocus += (sender) =>
            {
                // The status check stops this handler from overwriting the view's status when the
                // view is not drawing.
                if (DrawLineMode == AnalysisLineMode.dmNone && kLineView.ActionStatus == ActionStatus.DrawLine)
                {
                    Visible = false;
                    kLineView.ActionStatus = lastActionStatus;
                    kLineView.Cursor = operCursor;
                }
            };
            //个股切换
            view.StockChanged += (sender, target) =>
            {
                drawInfoObj.SecurityData = target.Data;
            };

            view.MouseDown += (sender, e) =>
            {
                if (e.Button == MouseButtons.Left)
                {
                    // The center gets the press only in drawing status, or when an earlier hover
                    // or hit set a selection state.
                    if ((kLineView.ActionStatus == ActionStatus.DrawLine) || (SelectedAnalysisObj > 0))
                    {
                        // Cleared first so that it ends up as 2 only if this press actually hits a
                        // mark.
                        SelectedAnalysisObj = 0;

                        drawCenter.MouseDown(sender, e);
                        var isSelected = drawCenter.HasSelectedObject(e.X, e.Y);
                        // When a mark is hit, the current Vernier setting is saved and turned off
                        // for the length of the drag.
                        if (isSelected != DrawResizeMode.rmNone)
                        {
                            SelectedAnalysisObj = 2;
                            isVernier = kLineDiagram.Vernier;
                            kLineDiagram.Vernier = false;
                        }
                    }
                    else
                    {
                        if (SelectedAnalysisObj > 0)
                        {
                            SelectedAnalysisObj = 0;
                            drawCenter.CleanObjsSelected();
                            kLineView.DrawTier();
                        }
                    }

                    // Set for every left press, even outside drawing, so that moves until release
                    // go to the center.
                    isDragging = true;
                }
            };

            view.MouseUp += (sender, e) =>
            {
                // Only the left button draws, as in MouseDown; a right click opens the menu.
                if (e.Button != MouseButtons.Left)
                    return;
                // Fetched before DrawLineMode is reset below, because GetDrawObj is keyed by the
                // current drawing mode.
                IBaseDrawObject drawObj = drawCenter.GetDrawObj(drawCenter.DrawingMode);
                // In text mode the center is not given MouseUp and the mode stays set, so the note
                // stays open until KillFocus ends it.
                if (drawCenter.DrawingMode != AnalysisLineMode.dmText)
                {
                    drawCenter.MouseUp(sender, e);
                    // Goes through the setter, so each finished stroke restores the view's status
                    // and cursor and turns the tier off.
                    DrawLineMode = AnalysisLineMode.dmNone;
                }
                isDragging = false;
                if (SelectedAnalysisObj == 2)
                {
                    kLineDiagram.Vernier = isVernier;
                    // A stroke that leaves no mark selected (a click without a drag, a fan, parallel
                    // lines) leaves the whole menu, not 删除该对象 alone.
                    if (drawObj != null && drawObj.SelectedIndex < 0)
                        SelectedAnalysisObj = 0;
                }
            };

            view.MouseDoubleClick += (sender, e) =>
            {
                drawCenter.MouseDBClick(sender, e);
            };

            view.MouseMove += (sender, e) =>
            {
                if (isDragging)//如果是拖曳事件向下执行
                {
                    drawCenter.MouseMove(sender, e);
                    return;
                }
                // The cursor is only changed inside the price pane; outside it, it keeps its last
                // shape.
                if (kDig.Portions[0].Portion.Bounds.Contains(e.X, e.Y))
                {

                    var isSelected = drawCenter.HasSelectedObject(e.X, e.Y);
                    // Handles and resize areas show Cross once the mark is selected (state 2), and
                    // SizeAll before that.
                    if ((isSelected == DrawResizeMode.rmStart) || (isSelected == DrawResizeMode.rmEnd) || (isSelected == DrawResizeMode.rmResize))
                    {
                        //在变换大小状态上
                        if (SelectedAnalysisObj == 2)
                            kLineView.Cursor = Cursors.Cross;
                        else
                            kLineView.Cursor = Cursors.SizeAll;
                    }
                    else if (isSelected == DrawResizeMode.rmMove)
                    {
                        //在移动标记上
                        kLineView.Cursor = Cursors.SizeAll;
                        // Hovering a move area sets state 1, so the next left press is routed to
                        // the center even outside drawing status.
                        if (SelectedAnalysisObj == 0)
                            SelectedAnalysisObj = 1;
                    }
                    else if (kLineView.ActionStatus == ActionStatus.DrawLine)
                        kLineView.Cursor = Cursors.Cross;
                    else
                        kLineView.Cursor = Cursors.Default;
                }
            };

            view.KeyDown += (sender, e) =>
            {
                if (e.KeyValue == 46)//del
                {
                    // Acts on whatever the center has selected, in any mode, and then redraws the
                    // tier.
                    this.DrawCenter.Delete();
                    kLineView.DrawTier();
                    return;
                }
            };
        }

        private void Update(object sender)
        {
            // Passed to the center as its Update callback, so a change inside the center repaints
            // only the tier.
            kLineView.DrawTier();
        }

        #region 注入驱动
        /// <summary>
        /// Returns false with date and time set to 0 when x falls outside the loaded bars, or none
        /// are loaded.
        /// </summary>
        private bool ConvertXtoN(float x, out int date, out int time)
        {
            // The bar index comes from the visible bar count N and the scroll Offset across the
            // diagram's bounds.
            int index = XYUtility.GetIndex(x, kLineDiagram.XYStatus.N, kLineDiagram.XYStatus.Offset, kLineDiagram.Bounds);

            if (kLineDiagram.PeriodData == null || index < 0 || index >= kLineDiagram.PeriodData.Length)
            {

                date = 0;
                time = 0;
                return false;
            }
            else
            {
                date = kLineDiagram.PeriodData[index].TradeDate;
                time = kLineDiagram.PeriodData[index].TradeTime;
                return true;
            }

        }
        private bool ConvertYtoP(float y, out float price)
        {
            // The price is read from the first portion's range and offset; the method returns true
            // for every y, with no bounds check.
            price = XYUtility.GetData(y, kLineDiagram.Portions[0].Portion.Range, kLineDiagram.Portions[0].Portion.Offset, kLineDiagram.Portions[0].Portion.Bounds);
            return true;
        }
        private bool ConvertNtoX(int date, int time, out float x)
        {
            x = 0;
            if (kLineDiagram.PeriodData == null)
                return false;
            // If no bar matches, FindIndex returns -1 and the conversion fails.
            int index = Array.FindIndex<KLineData>(kLineDiagram.PeriodData, data => data.TradeDate == date && data.TradeTime == time);
            // The x is computed even when index is -1, but the return value then reports failure.
            x = XYUtility.GetX(index, kLineDiagram.XYStatus.N, kLineDiagram.XYStatus.Offset, kLineDiagram.Bounds);
            return index >= 0;
        }
        private bool ConvertPtoY(float price, out float y)
        {
            // Returns true for every price, with no range check.
            y = XYUtility.GetY(price, kLineDiagram.Portions[0].Portion.Range, kLineDiagram.Portions[0].Portion.Offset, kLineDiagram.Portions[0].Portion.Bounds);
            return true;
            
        }
        private bool ContainsData(int date, int time)
        {
            if (kLineDiagram.PeriodData == null)
                return false;
            // Linear search on date and time together, so each call costs one pass over the loaded
            // bars.
            int index = Array.FindIndex<KLineData>(kLineDiagram.PeriodData, data => data.TradeDate == date && data.TradeTime == time);
            return index >= 0;
        }
        private bool EOF(int date, int time)
        {
            if (kLineDiagram.PeriodData == null || kLineDiagram.PeriodData.Length == 0)
                return false;
            // True only when both date and time equal those of the last loaded bar.
            return date == kLineDiagram.PeriodData[kLineDiagram.PeriodData.Length - 1].TradeDate
                && time == kLineDiagram.PeriodData[kLineDiagram.PeriodData.Length - 1].TradeTime;
        }
        private bool BOF(int date, int time)
        {
            if (kLineDiagram.PeriodData == null || kLineDiagram.PeriodData.Length == 0)
                return false;
            // True only when both date and time equal those of the first loaded bar.
            return date == kLineDiagram.PeriodData[0].TradeDate
                && time == kLineDiagram.PeriodData[0].TradeTime;
        }
        #endregion

        public void ResetDrawObjsEvents()
        {
            // Repeats the constructor's callback and converter wiring, so that the center and the
            // drawing info call back into this instance.
            drawCenter.Update = new NotifyEvent(Update);
            drawCenter.SetDrawingFrom(kLineView);
            drawInfoObj.OnCodeNumChange = new NotifyEvent(drawCenter.CodeNumChanged);
            #region 注入驱动

            drawCenter.DrawInfoObj.ConvertXtoN = this.ConvertXtoN;
            drawCenter.DrawInfoObj.ConvertYtoP = this.ConvertYtoP;
            drawCenter.DrawInfoObj.ConvertNtoX = this.ConvertNtoX;
            drawCenter.DrawInfoObj.ConvertPtoY = this.ConvertPtoY;
            drawCenter.DrawInfoObj.ContainsData = this.ContainsData;
            drawCenter.DrawInfoObj.EOF = this.EOF;
            drawCenter.DrawInfoObj.BOF = this.BOF;

            #endregion
        }

        private void SetData()
        {
        }

        public AnalysisLineMode DrawLineMode
        {
            get { return DrawCenter.DrawingMode; }
            set
            {
                // Setting the same mode again does nothing, so status and cursor are not captured
                // twice.
                if (DrawCenter.DrawingMode != value)
                {
                    // The cursor is captured only when leaving dmNone, so a switch from one tool
                    // to another keeps the first cursor.
                    if (DrawCenter.DrawingMode == AnalysisLineMode.dmNone)
                        operCursor = kLineView.Cursor;
                    DrawCenter.DrawingMode = value;

                    if (DrawCenter.DrawingMode == AnalysisLineMode.dmNone)
                    {
                        // Leaving drawing hides this layer, turns the tier off and repaints the
                        // full chart together with its active objects.
                        Visible = false;
                        kLineView.ActionStatus = lastActionStatus;
                        kLineView.Cursor = operCursor;
                        kLineView.Tier = false;
                        kLineView.Draw();
                        kLineView.DrawActiveObjects();
                    }
                    else
                    {
                        Visible = true;
                        kLineView.Tier = true;
                        // Not overwritten when already in DrawLine, so a tool switch does not
                        // record DrawLine as the status to return to.
                        if (kLineView.ActionStatus != ActionStatus.DrawLine)
                            lastActionStatus = kLineView.ActionStatus;
                        kLineView.ActionStatus = ActionStatus.DrawLine;
                        kLineView.DrawTier();
                    }
                }
            }
        }
        public bool IsShowSystemLine
        {
            get
            {
                return drawCenter.IsShowSystemLine;
            }
            set
            {
                drawCenter.IsShowSystemLine = value;
                // Unlike mark edits, which repaint only the tier, this setting triggers a full
                // chart redraw.
                kLineView.Draw();
            }
        }
        public void Draw(Graphics g)
        {
            SetData();
            drawCenter.Draw(g);
        }

        private float GetCursorPrice(int x, int y)
        {
            // Returns 0 when y lies within one pixel of the top or bottom edge, or beyond it.
            if (y < Top + 1 || y > Bottom - 1)
                return 0;
            else
                return XYUtility.GetData(y, kLineDiagram.Portions[0].Portion.Range, kLineDiagram.Portions[0].Portion.Offset, kLineDiagram.Portions[0].Portion.Bounds);
        }



        public void AppendContextMenuStrip(ContextMenuStrip menu)
        {
            // When a mark was hit (state 2), the menu's existing items are replaced by a single
            // delete item.
            if (SelectedAnalysisObj == 2)
            {
                menu.Items.Clear();
                var mtem = new ToolStripMenuItem("删除该对象", null, (sender, e) =>
                {

                    DrawCenter.Delete();
                    kLineView.DrawTier();

                });
                menu.Items.Add(mtem);
            }
            else
            {
                menu.Items.Add(new ToolStripSeparator());
                // The 画线 item's own handler is empty; it only holds the tool submenu.
                var item = new ToolStripMenuItem("画线", null, (sender, e) =>
                {
                });
                menu.Items.Add(item);
                var mtem = new ToolStripMenuItem("直线", null, (sender, e) =>
                {
                    DrawLineMode = AnalysisLineMode.dmLine;
                });
                item.DropDownItems.Add(mtem);
                // Each tool item is checked when it is the center's current drawing mode.
                mtem.Checked = this.DrawLineMode == AnalysisLineMode.dmLine;
                var mtemLine = new ToolStripMenuItem("线段", null, (sender, e) =>
                {
                    DrawLineMode = AnalysisLineMode.dmLineSegment;
                });
                item.DropDownItems.Add(mtemLine);
                mtemLine.Checked = this.DrawLineMode == AnalysisLineMode.dmLineSegment;
                var mtemPLine = new ToolStripMenuItem("平行线", null, (sender, e) =>
                {
                    DrawLineMode = AnalysisLineMode.dmPLine;
                });
                item.DropDownItems.Add(mtemPLine);
                mtemPLine.Checked = this.DrawLineMode == AnalysisLineMode.dmPLine;
                var mtemGoldLine = new ToolStripMenuItem("黄金分割线", null, (sender, e) =>
                {
                    DrawLineMode = AnalysisLineMode.dmGoldLine;
                });
                item.DropDownItems.Add(mtemGoldLine);
                mtemGoldLine.Checked = this.DrawLineMode == AnalysisLineMode.dmGoldLine;
                var mtemRhLine = new ToolStripMenuItem("甘式线", null, (sender, e) =>
                {
                    DrawLineMode = AnalysisLineMode.dmGanLine;
                });
                item.DropDownItems.Add(mtemRhLine);
                mtemRhLine.Checked = this.DrawLineMode == AnalysisLineMode.dmGanLine;
                var mtemText = new ToolStripMenuItem("文字", null, (sender, e) =>
                {
                    DrawLineMode = AnalysisLineMode.dmText;
                });
                item.DropDownItems.Add(mtemText);
                mtemText.Checked = this.DrawLineMode == AnalysisLineMode.dmText;
                var mtemDelAll = new ToolStripMenuItem("删除所有画线", null, (sender, e) =>
                {
                    // Clears every mark through the center, then repaints the tier.
                    drawCenter.DeleteAll();
                    kLineView.DrawTier();
                });
                item.DropDownItems.Add(mtemDelAll);



            }
        }
    }
}
