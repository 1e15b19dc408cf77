/*
 * Coordinates the chart's line-drawing tools by holding one draw object for each of seven
 * AnalysisLineMode values. It routes mouse input, selection, deletion, colour, loading and saving
 * to those objects. The current drawingMode picks which object receives MouseDown, MouseMove and
 * MouseUp. Modes without an object fall back to the ProcessSelect_ handlers, which select, move or
 * resize existing shapes. Any handler that reports a change ends in DoUpdate, which saves when
 * saveToDisk is set and then raises Update. All objects share one TDrawInfoObj that supplies the
 * data documents and current security fields, and a process-wide instance is built lazily through
 * Instance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using BRITEZA.IndexCenterCore.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    public class TDrawCenter : IDisposable
    {
        public static TDrawCenter Instance
        {
            get 
            {
                // The shared instance is created on first access with TDrawInfoObj.Instance and
                // with saving to disk turned on.
                if (_instance == null) _instance = new TDrawCenter(TDrawInfoObj.Instance, true); 
                return _instance;
            }
        }

        private static TDrawCenter _instance = null;

        #region 线段绘制对象

        private AnalysisLineDownload download = null;
        /// <summary>
        /// FObjs holds one draw object per mode and is filled once by InitDrawObjects. GetDrawObj
        /// returns null for any mode not in it, which sends mouse input to the select handlers.
        /// </summary>
        private Dictionary<AnalysisLineMode, IBaseDrawObject> FObjs = new Dictionary<AnalysisLineMode, IBaseDrawObject>();
        #endregion

        private AnalysisLineMode drawingMode = AnalysisLineMode.dmNone;
        private TagLineType tagLineType = TagLineType.ttUpArrow;
        /// <summary>
        /// movePt is the last mouse position used as the base for drag offsets in
        /// ProcessSelect_MouseMove, and oldPt keeps the position recorded before it.
        /// </summary>
        private Point oldPt;
        private Point movePt;
        private Color color = Color.Empty;
        public Control form = null;
        
        public NotifyEvent Update;            // 通知外部画图中心数据已经刷新

        private TDrawInfoObj drawInfoObj;
        private bool isDragging;
        private bool saveToDisk;

        /// <summary>
        /// 系统线段是否显示
        /// </summary>
        private bool isShowSystemLine = true;

        public TDrawCenter(TDrawInfoObj drawInfoObj, bool saveToDisk)
        {
            this.drawInfoObj = drawInfoObj;
            this.saveToDisk = saveToDisk;
            drawingMode = AnalysisLineMode.dmNone;

            // Both points start at the same fixed position until the first MouseDown records a
            // real one.
            oldPt = new Point(2000, 2000);
            movePt = oldPt;

            // InitDrawObjects also loads saved lines when saveToDisk is set, so construction reads
            // from disk.
            InitDrawObjects();

            download = new AnalysisLineDownload();
            download.DownloadChanged += download_DownloadChanged;
        }

        void download_DownloadChanged(object sender)
        {
            // Downloaded system lines arrive as SysDrawObj.xml.tmp. The old file is deleted first
            // because File.Move fails when the target exists, and then every object reloads its
            // system data.
            System.IO.File.Delete(AppDomain.CurrentDomain.BaseDirectory + "SysDrawObj.xml");
            System.IO.File.Move(AppDomain.CurrentDomain.BaseDirectory + "SysDrawObj.xml.tmp", AppDomain.CurrentDomain.BaseDirectory + "SysDrawObj.xml");
            LoadSystemData();
        }

        public TDrawInfoObj DrawInfoObj
        {
            get { return drawInfoObj; }
            set { drawInfoObj = value; }
        }

        public AnalysisLineMode DrawingMode
        {
            get
            {
                return drawingMode;
            }
            set
            {
                // Switching to dmNone takes the text object out of its drawing mode. Setting the
                // mode to its current value does nothing.
                if (drawingMode != value)
                {
                    drawingMode = value;

                    if (drawingMode == AnalysisLineMode.dmNone)
                    {
                        if (DrawTextObj != null)
                            DrawTextObj.ExitDrawingMode();
                    }
                }
            }
        }

        public TagLineType TagLineType
        {
            get { return tagLineType; }
            set { tagLineType = value; }
        }

        public Color Color
        {
            get { return color; }
            set
            {
                // A new colour is pushed to every draw object, so whichever tool is used next
                // draws with it.
                if (color != value)
                {
                    color = value;
                    foreach (var item in FObjs) item.Value.Color = color;
                }
            }
        }

        public void SetDrawingFrom(Control drawingForm)
        {
            form = drawingForm;
            if (DrawTextObj != null)
                DrawTextObj.SetDrawingFrom(drawingForm);
        }

        // 设置当前点，用于新文本框触发修改事件时设置文本框位置
        public void SetLeftTopPoint(PointF point)
        {
            if (DrawTextObj != null)
                DrawTextObj.LeftTopPoint = point;
        }

        /// <summary>
        /// 系统线段是否显示
        /// </summary>
        public bool IsShowSystemLine
        {
            get
            {
                return isShowSystemLine;
            }
            set
            {
                isShowSystemLine = value;
            }
        }

        #region IDisposable 成员
        public void Dispose()
        {
            foreach (var item in FObjs)
            {
            }
        }
        #endregion 


        #region event NotifyEvent KillFocus;添加TextBox失去焦点事件

        public event NotifyEvent KillFocus;
        private void OnKillFocus()
        {
            if (KillFocus != null)
                KillFocus(this);
        }

        #endregion



        private void InitDrawObjects()
        {
            // Every object gets a back reference to this center and the shared TDrawInfoObj. Both
            // SelectedIndex and OnIndex start at -1, meaning nothing is selected and nothing is
            // under the cursor.
            TDrawLineObj lineObj = new TDrawLineObj();
            lineObj.drawCenter = this;
            lineObj.DrawInfoObj = drawInfoObj;
            lineObj.SelectedIndex = -1;
            lineObj.OnIndex = -1;
            FObjs.Add(AnalysisLineMode.dmLine, lineObj);

            TDrawLineSegmentObj lineSegmentObj = new TDrawLineSegmentObj();
            lineSegmentObj.drawCenter = this;
            lineSegmentObj.DrawInfoObj = drawInfoObj;
            lineSegmentObj.SelectedIndex = -1;
            lineSegmentObj.OnIndex = -1;
            FObjs.Add(AnalysisLineMode.dmLineSegment, lineSegmentObj);

            TDrawGoldLineObj goldLineObj = new TDrawGoldLineObj();
            goldLineObj.drawCenter = this;
            goldLineObj.DrawInfoObj = drawInfoObj;
            goldLineObj.SelectedIndex = -1;
            goldLineObj.OnIndex = -1;
            FObjs.Add(AnalysisLineMode.dmGoldLine, goldLineObj);

            TDrawPLineObj pLineObj = new TDrawPLineObj();
            pLineObj.drawCenter = this;
            pLineObj.DrawInfoObj = drawInfoObj;
            pLineObj.SelectedIndex = -1;
            pLineObj.OnIndex = -1;
            FObjs.Add(AnalysisLineMode.dmPLine, pLineObj);

            TDrawGanLineObj ganLineObj = new TDrawGanLineObj();
            ganLineObj.drawCenter = this;
            ganLineObj.DrawInfoObj = drawInfoObj;
            ganLineObj.SelectedIndex = -1;
            ganLineObj.OnIndex = -1;
            FObjs.Add(AnalysisLineMode.dmGanLine, ganLineObj);

            TDrawTextObj textObj = new TDrawTextObj();
            textObj.drawCenter = this;
            // The text object sets drawingMode directly, skipping the DrawingMode setter's exit
            // step. It also requests DoUpdate when its box is drawn and forwards its lost-focus
            // event as KillFocus.
            textObj.SetCenterDrawingMode += delegate(AnalysisLineMode mode)
            {
                drawingMode = mode;
            };
            textObj.DrawTextBox += delegate(object sender)
            {
                DoUpdate();
            };
            textObj.KillFocus += delegate(object sender)
            {
                OnKillFocus();
            };                  // 添加TextBox失去焦点事件
            textObj.DrawInfoObj = drawInfoObj;
            textObj.SelectedIndex = -1;
            textObj.OnIndex = -1;
            FObjs.Add(AnalysisLineMode.dmText, textObj);

            TDrawTagLienObj tabLineObj = new TDrawTagLienObj();
            tabLineObj.drawCenter = this;
            tabLineObj.DrawInfoObj = drawInfoObj;
            tabLineObj.SelectedIndex = -1;
            tabLineObj.OnIndex = -1;
            FObjs.Add(AnalysisLineMode.dmTagLine, tabLineObj);

            // Saved lines are read only after every object is registered, because LoadData hands
            // the loaded document to each object in FObjs.
            if (saveToDisk)
                LoadData();
        }

        private void DoUpdate()
        {
            // With saveToDisk on, each change is written to disk before listeners are notified
            // through Update.
            if (saveToDisk)
                SaveData();
            if (Update != null)
                Update(this);
        }

        private bool ObjsDrawing = false;
        public bool DrawingStatus
        {
            get
            {
                // True only between MouseDown and MouseUp, and only while one of the listed
                // drawing or select modes is active. Modes such as dmNone, dmClear and dmDelete
                // give false.
                return (ObjsDrawing) && ((drawingMode == AnalysisLineMode.dmGanLine) ||
                    (drawingMode == AnalysisLineMode.dmGoldLine) || (drawingMode == AnalysisLineMode.dmLine) ||
                    (drawingMode == AnalysisLineMode.dmLineSegment) || (drawingMode == AnalysisLineMode.dmPLine) ||
                    (drawingMode == AnalysisLineMode.dmTagLine) || (drawingMode == AnalysisLineMode.dmText) ||
                    (drawingMode == AnalysisLineMode.dmSelect));
            }
        }

        /// <summary>
        /// 删除所有线段
        /// </summary>
        public void DeleteAll()
        {
            foreach (var item in FObjs)
            {
                item.Value.DeleteAll();
            }
            DoUpdate();
        }

        /// <summary>
        /// 删除当前选中的线段
        /// </summary>
        public void Delete()
        {
            // Only the first object found with a selection is asked to delete. DoUpdate runs even
            // when nothing was selected.
            foreach (var item in FObjs)
            {
                if (item.Value.SelectedIndex >= 0)
                {
                    item.Value.Delete();
                    break;
                }
            }
            DoUpdate();
        }

        public IBaseDrawObject GetDrawObj(AnalysisLineMode mode)
        {
            IBaseDrawObject drawObj;
            if (FObjs.TryGetValue(mode, out drawObj)) return drawObj;
            return null;
        }

        public TDrawLineObj DrawLineObj { get { return GetDrawObj(AnalysisLineMode.dmLine) as TDrawLineObj; } }
        public TDrawLineSegmentObj DrawLineSegmentObj { get { return GetDrawObj(AnalysisLineMode.dmLineSegment) as TDrawLineSegmentObj; } }
        public TDrawGoldLineObj DrawGoldLineObj { get { return GetDrawObj(AnalysisLineMode.dmGoldLine) as TDrawGoldLineObj; } }
        public TDrawPLineObj DrawPLineObj { get { return GetDrawObj(AnalysisLineMode.dmPLine) as TDrawPLineObj; } }
        public TDrawGanLineObj DrawGanLineObj { get { return GetDrawObj(AnalysisLineMode.dmGanLine) as TDrawGanLineObj; } }
        public TDrawTextObj DrawTextObj { get { return GetDrawObj(AnalysisLineMode.dmText) as TDrawTextObj; } }
        public TDrawTagLienObj DrawTagLienObj { get { return GetDrawObj(AnalysisLineMode.dmTagLine) as TDrawTagLienObj; } }

        public DrawResizeMode HasSelectedObject(int x, int y)
        {
            DrawResizeMode mode = DrawResizeMode.rmNone;
            // The first object reporting a hit wins, the others are cleared, and rmNone means no
            // object is under (x, y).
            foreach (var item in FObjs)
            {
                if (mode != DrawResizeMode.rmNone)
                {
                    item.Value.OnIndex = -1;
                    continue;
                }
                mode = item.Value.GetSelectedObject(x, y);
            }
            return mode;
        }

        /// <summary>
        /// 加载线段数据
        /// </summary>
        /// <returns></returns>
        public bool LoadData()
        {
            // Objects are reloaded only when the shared document loads. On failure they keep their
            // current data and false is returned.
            if (DrawInfoObj.LoadDataDocument())
            {
                foreach (var item in FObjs)
                {
                    item.Value.LoadData();
                }
                return true;
            }
            return false;
        }

        public bool LoadSystemData()
        {
            if (DrawInfoObj.LoadSystemDataDocument())
            {
                foreach (var item in FObjs)
                {
                    // Each object's system data is cleared before its reload, so every reload
                    // starts from empty system data.
                    item.Value.ClearSystemData();
                    item.Value.LoadSystemData();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 保存线段数据
        /// </summary>      
        public bool SaveData()
        {
            // Each object writes its shapes into the shared document first. Only then is the
            // document saved, and the result of that save is returned.
            foreach (var item in FObjs)
            {
                item.Value.SaveData();
            }
            return DrawInfoObj.SaveDataDocument();
        }

        /// <summary>
        /// 代码变更
        /// </summary>
        public void CodeNumChanged(object sender)
        {
            foreach (var item in FObjs)
            {
                // Each object recomputes its current position from the exchange, security ID and
                // data periods now held in drawInfoObj.
                item.Value.CurrInnerIDPos = item.Value.GetInnerIDPos(drawInfoObj.SecurityExchange, drawInfoObj.SecurityID, drawInfoObj.DataPeriods);
            }
        }

        /// <summary>
        /// 画线中心的绘制函数
        /// </summary>
        /// <param name="g"></param>
        public void Draw(Graphics g)
        {
            if (g == null) return;
            foreach (var item in FObjs)
                item.Value.Draw(g);
        }

        public void CleanObjsSelected()
        {
            foreach (var item in FObjs)
            {
                // A selection is dropped only when the object has nothing under the cursor
                // (OnIndex -1), so a shape that is still hovered stays selected.
                if (item.Value.SelectedIndex >= 0 && item.Value.OnIndex == -1)
                {
                    item.Value.SelectedIndex = -1;
                }
            }
        }

        public void MouseDown(Object sender, MouseEventArgs e)
        {
            bool bThreadUpdate = false;
            IBaseDrawObject drawObj = null;
            // dmClear and dmDelete act at once on the press. Every other mode first syncs the
            // selection and then hands the press to the mode's object or to the select logic.
            switch (drawingMode)
            {
                case AnalysisLineMode.dmClear:
                    DeleteAll();
                    bThreadUpdate = true;
                    break;
                case AnalysisLineMode.dmDelete:
                    // 如果删除当前对象，则为选中状态
                    foreach (var item in FObjs)
                    {
                        // Only the first object with a shape under the cursor is asked to delete;
                        // the rest are left alone.
                        if (item.Value.OnIndex >= 0)
                        {
                            drawObj = item.Value;
                            bThreadUpdate = true;
                            break;
                        }
                    }
                    if (bThreadUpdate && (drawObj != null))
                    {
                        drawObj.Delete();
                    }
                    break;
                default:
                    // 更新选中状态
                    foreach (var item in FObjs)
                    {
                        // Selection follows the cursor. Any object whose hovered index differs
                        // from its selected one takes the hovered index, and -1 clears the
                        // selection.
                        if (item.Value.OnIndex != item.Value.SelectedIndex)
                        {
                            item.Value.SelectedIndex = item.Value.OnIndex;
                            if (!bThreadUpdate)
                                bThreadUpdate = true;
                        }
                    }
                    // movePt becomes the press point, so the first drag step in
                    // ProcessSelect_MouseMove measures from where the button went down.
                    oldPt = movePt;
                    movePt = new Point(e.X, e.Y);
                    drawObj = GetDrawObj(drawingMode);
                    // A mode with no object in FObjs, such as dmNone or dmSelect, falls back to
                    // the select handler. A false result from either handler keeps any update
                    // already triggered above.
                    if (drawObj == null) bThreadUpdate = ProcessSelect_MouseDown(sender, e) ? true : bThreadUpdate;
                    else bThreadUpdate = drawObj.MouseDown(sender, e) ? true : bThreadUpdate;
                    break;
            }
            // Marks a press in progress for DrawingStatus until MouseUp clears it.
            ObjsDrawing = true;
            if (bThreadUpdate) DoUpdate();
        }

        public void MouseMove(Object sender, MouseEventArgs e)
        {
            IBaseDrawObject drawObj = GetDrawObj(drawingMode);
            bool bThreadUpdate = false;
            if (drawObj == null) bThreadUpdate = ProcessSelect_MouseMove(sender, e);
            else bThreadUpdate = drawObj.MouseMove(sender, e);
            if (bThreadUpdate) DoUpdate();
        }

        public void MouseUp(Object sender, MouseEventArgs e)
        {
            IBaseDrawObject drawObj = GetDrawObj(drawingMode);
            bool bThreadUpdate = false;
            if (drawObj == null) bThreadUpdate = ProcessSelect_MouseUp(sender, e);
            else {
                bThreadUpdate = drawObj.MouseUp(sender, e);
            }
            ObjsDrawing = false;
            if (bThreadUpdate) DoUpdate();
        }

        public void MouseDBClick(Object sender, MouseEventArgs e)
        {
            bool bThreadUpdate = false;
            // A double click reaches only the text object, and only when it has a current position
            // and a selected text.
            if (DrawTextObj != null && DrawTextObj.CurrInnerIDPos >= 0 && DrawTextObj.SelectedIndex >= 0)
                bThreadUpdate = DrawTextObj.MouseDBClick(sender, e);
            if (bThreadUpdate) DoUpdate();
        }

        public bool ProcessSelect_MouseDown(Object sender, MouseEventArgs e)
        {
            int i;
            bool bDoUpdate = false;
            foreach (var item in FObjs)
            {
                // All selections are cleared first, so after the second loop only shapes under the
                // cursor are selected.
                if (item.Value.SelectedIndex >= 0)
                {
                    item.Value.SelectedIndex = -1;
                    if (!bDoUpdate) bDoUpdate = true;
                }
            }
            // 选中当前画线对象
            foreach (var item in FObjs)
            {
                if (item.Value.OnIndex > -1)
                {
                    i = item.Value.OnIndex;
                    // The hovered index is saved before NPtoXY runs and is then set as the
                    // selection.
                    item.Value.NPtoXY();
                    item.Value.SelectedIndex = i;
                    if (!bDoUpdate) bDoUpdate = true;
                }
            }
            return bDoUpdate;
        }

        public bool ProcessSelect_MouseMove(Object sender, MouseEventArgs e)
        {
            bool bDoUpdate = false;
            // Drag handling runs only while the cursor is inside drawInfoObj's area.
            if (drawInfoObj.IsInIt(e.X, e.Y))
            {
                int i;
                foreach (var item in FObjs)
                {
                    i = item.Value.SelectedIndex;
                    if (i < 0) continue;
                    switch (item.Value.ResizeMode)
                    {
                        case DrawResizeMode.rmMove:
                            // A move uses the change since the last event and then advances
                            // movePt. For example, movePt (100,50) and a mouse at (104,47) move
                            // the shape by (4,-3), and movePt becomes (104,47).
                            bDoUpdate = item.Value.MoveByOffset(i, e.X - movePt.X, e.Y - movePt.Y);
                            movePt.X = e.X;
                            movePt.Y = e.Y;
                            break;
                        case DrawResizeMode.rmStart: case DrawResizeMode.rmEnd: case DrawResizeMode.rmResize:
                            // End-point and resize drags pass the absolute cursor position along
                            // with the object's current resize mode.
                            bDoUpdate = item.Value.Resize(i, e.X, e.Y, item.Value.ResizeMode);
                            break;
                    }
                }
            }
            return bDoUpdate;
        }

        public bool ProcessSelect_MouseUp(Object sender, MouseEventArgs e)
        {
            // Select mode never triggers an update on release, because drag changes were already
            // reported during MouseMove.
            return false;
        }

        #region bool IsDragging;领取TextBox拖拽属性

        public bool IsDragging
        {
            get { return isDragging; }
            set { isDragging = value; }
        }

        #endregion

        #region bool SaveToDisk;是否需要保存图片数据


        public bool SaveToDisk
        {
            get
            {
                return saveToDisk;
            }
            set
            {
                saveToDisk = value;
            }
        }

        #endregion
    }
}
