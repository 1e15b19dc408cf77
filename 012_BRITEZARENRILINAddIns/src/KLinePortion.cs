/*
 * Holds one vertical pane of a K-line chart. It gets indicator results and any attached strategy
 * results through Logic, turns the visible value span into a scale for the pane's bounds, and
 * paints axes, painting elements, a title with parameters, per-line value readouts and strategy
 * markers. The owner sets Portion.Bounds, calls Calculate or CalculateIdx, then InitRange for the
 * visible bar window, then Draw. InitRange and Draw both read result, and Draw records the title
 * rectangles that later hit tests and hover boxes use. In crosshair mode a child Header control
 * over the title row shows the hovered bar's values, and strategy titles and paths get hover
 * boxes.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using BRITEZA.CoreManagement;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.IndexCenterCore.Common;
using IRealTimeDataMgrEntity = BRITEZA.IRealTimeDataMgr.IRealTimeDataMgr;

using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 每个区间实例化的对象，类内部定义了该区间的工作区域（Bounds），以及取值范围（Range，Offset）
    /// </summary>
    public class KLinePortion
    {
        /// <summary>
        /// Indicator name used as the key for Logic results, IndexInfo lookups and stored
        /// parameters, and the start of the drawn title.
        /// </summary>
        string idxName = string.Empty;
        KLineView chart;
        /// <summary>
        /// Metadata for idxName; GetInfo reloads it whenever its Name no longer matches idxName.
        /// </summary>
        IndexInfo info;
        /// <summary>
        /// Strategies attached to this pane; AddStrategy keeps their names unique.
        /// </summary>
        List<StrategyEntity> strategy = new List<StrategyEntity>();
        /// <summary>
        /// Latest indicator output from CalculateIdx; while null, InitRange and Draw skip all
        /// indicator drawing.
        /// </summary>
        IndexResultSet result;
        /// <summary>
        /// Pixel margins at the top and bottom of the pane that InitRange keeps free of data.
        /// </summary>
        Space space;
        /// <summary>
        /// Current parameter values; null until GetParms or InitIdxInfo fill it, and cleared
        /// whenever GetInfo reloads info.
        /// </summary>
        List<float> parms;
        bool onlyKLine = false;
        /// <summary>
        /// Child control laid over the title row in crosshair mode, so the hovered bar's values can
        /// be shown without redrawing the whole chart.
        /// </summary>
        Control header;
        /// <summary>
        /// Created on the first hover over a title that has a comment, then reused.
        /// </summary>
        System.Windows.Forms.ToolTip toolTip;
        bool inTitleBound = false;

        public KLinePortion(KLineView chart)
        {
            this.chart = chart;

            header = new Header();
            header.Visible = false;
            // Header coordinates are offset by the header's location, so the chart's crosshair
            // keeps tracking while the cursor is over the header.
            header.MouseMove += (sender, e) => {
                if (header.Visible)
                {
                    this.chart.SetXY(new Point(header.Location.X + e.Location.X, header.Location.Y + e.Location.Y));
                }
            };
            header.Paint += (sender, e) => {
                if (header.Visible)
                {
                    // A system repaint wipes the header, so cur is reset to force the next
                    // DrawActiveObject to paint the readout again.
                    cur = -1;
                    this.chart.DrawActiveObjects();
                }
            };
            // The header lives in the chart's Controls until RemoveHeader takes it out.
            this.chart.Controls.Add(header);
        }

        private class Header : Control
        {
            public Header()
            {
                // The overlay cannot take focus, so clicking it leaves focus on the chart.
                SetStyle(ControlStyles.Selectable, false);
            }
        }

        public void RemoveHeader()
        {
            chart.Controls.Remove(header);
        }

        /// <summary>
        /// Bounds, Range and Offset of the pane: the owner sets Bounds, InitRange writes Range and
        /// Offset, and Reset zeroes them.
        /// </summary>
        PortionInfo pi = new PortionInfo();
        /// <summary>
        /// Only-K-line mode applies only to indicators flagged as main-image add-ins that are not
        /// main images. The setter ignores other cases, and the getter checks again because info
        /// can change after the flag is set.
        /// </summary>
        public bool OnlyKLine
        {
            get
            {
                return onlyKLine && info != null && info.MainImageAddIn && !info.MainImage;
            }
            set
            {
                if (info != null && info.MainImageAddIn && !info.MainImage)
                {
                    onlyKLine = value;
                }
            }
        }
        public string IdxName
        {
            get
            {
                return idxName;
            }
            set
            {
                idxName = value;
            }
        }
        public IndexInfo IndexInfo
        {
            get
            {
                return info;
            }
        }
        public PortionInfo Portion
        {
            get
            {
                return pi;
            }
        }

        public Space Space
        {
            get
            {
                return space;
            }
            set
            {
                space = value;
            }
        }

        /// <summary>
        /// Lets the caller seed or widen max and min before the indicator's own values are merged
        /// in.
        /// </summary>
        public delegate void SetRange(ref float max, ref float min);

        /// <summary>
        /// Finds the value span over bars offset..end and turns it into Range and Offset. max and
        /// min start at opposite extremes, and the callback may change them. Axis values, painting
        /// elements (only the K-line element in only-K-line mode) and output lines then widen them.
        /// Example: min 50, max 150, height 220 and margins 10 and 10 give 0.5 value per pixel,
        /// Range 110 and Offset 5 - 50 = -45.
        /// </summary>
        public void InitRange(int offset, int end, SetRange setRange)
        {
            float max = float.MinValue;
            float min = float.MaxValue;
            if (setRange != null)
            {
                setRange(ref max, ref min);
            }

            float tmp;
            if (result != null)
            {
                // Axis levels count toward the span only when Draw will draw them, which keeps the
                // reference lines in view.
                if (DrawAxises())
                {
                    foreach (float axi in result.Axises)
                    {
                        tmp = axi;
                        if (tmp > max)
                        {
                            max = tmp;
                        }
                        if (tmp < min)
                        {
                            min = tmp;
                        }
                    }
                }
                if (OnlyKLine)
                {
                    IPaintingElement element = result.PaintingElements.Find(e => e.ElementType == PaintingElementType.ET_KLine);
                    if (element != null)
                    {
                        element.GetRange(ref min, ref max, offset, end);
                    }
                }
                else
                {
                    foreach (IPaintingElement element in result.PaintingElements)
                    {
                        element.GetRange(ref min, ref max, offset, end);
                    }
                    foreach (OutputLines line in result.Lines)
                    {
                        // A single-value line contributes only its current value.
                        if (line.ValueType == Value_Type.VT_TimeValue)
                        {
                            if (line.CurrentValue > max)
                            {
                                max = line.CurrentValue;
                            }
                            else if (line.CurrentValue < min)
                            {
                                min = line.CurrentValue;
                            }
                        }
                        else if (line.ValueType == Value_Type.VT_TimeSeriesValue)
                        {
                            if (line.CurrentValues != null)
                            {
                                // Only indices inside both the visible window and the array are
                                // read, so a shorter array just stops early.
                                int index = offset;
                                while (index <= end && index < line.CurrentValues.Length)
                                {
                                    tmp = line.CurrentValues[index];
                                    if (tmp > max)
                                    {
                                        max = tmp;
                                    }
                                    else if (tmp < min)
                                    {
                                        min = tmp;
                                    }
                                    index++;
                                }
                            }
                        }
                    }
                }
                // A non-NaN MinValue from the result replaces whatever minimum was found.
                if (!float.IsNaN(result.MinValue)) {
                    min = result.MinValue;
                }

                //只有MaxValue的情况
                if (!float.MinValue.Equals(max) && float.MaxValue.Equals(min)) {
                    // Only a maximum was found. The span becomes min = max - |max| and max = max +
                    // |max|: max 5 gives 0..10, and max -4 gives -8..0.
                    min = max - Math.Abs(max);
                    max += Math.Abs(max);
                }
            }

            // A bound still at its starting extreme means no data, so Range and Offset keep their
            // previous values.
            if (float.MinValue.Equals(max) || float.MaxValue.Equals(min)) return;
            
            // factor is value units per pixel of the height left after both margins. Range covers
            // the full height in value units, and Offset adds the bottom margin in value units and
            // subtracts min.
            float factor = (max - min) / (pi.Bounds.Height - space.Top - space.Bottom);
            pi.Range = max - min + (space.Top + space.Bottom) * factor;
            pi.Offset = space.Bottom * factor - min;
        }

        /// <summary>
        /// Drops the metadata and results and zeroes the scale. idxName and strategies are kept;
        /// parms is rebuilt on the next GetParms because info is null.
        /// </summary>
        public void Reset()
        {
            info = null;
            result = null;
            pi.Range = 0;
            pi.Offset = 0;
        }

        /// <summary>
        /// 计算当前的指标结果集
        /// </summary>
        public void Calculate(IRealTimeDataMgrEntity dataMgr)
        {
            // The indicator is computed first, then each attached strategy from the same dataMgr.
            CalculateIdx(dataMgr);
            foreach (StrategyEntity entity in strategy)
            {
                entity.Result = GetStrategyResult(entity.Name, dataMgr);
            }
        }
        public void CalculateStrategy(string name, IRealTimeDataMgrEntity dataMgr)
        {
            // Adding first means Find always finds an entry for this name.
            AddStrategy(name);
            StrategyEntity entity = strategy.Find(it => it.Name == name);
            entity.Result = GetStrategyResult(name, dataMgr);
        }
        public StrategyResult GetStrategyResult(string name, IRealTimeDataMgrEntity dataMgr)
        {
            return Logic.GetStrategyResult(name, dataMgr);
        }

        public void ForEachStrategy(Action<string> action)
        {
            if (action != null)
            {
                foreach (StrategyEntity entity in strategy)
                {
                    action(entity.Name);
                }
            }
        }
        public void AddStrategy(string name)
        {
            // A name that already exists is ignored, so each name appears at most once.
            bool exist = strategy.Exists(entity => entity.Name == name);
            if (!exist)
            {
                strategy.Add(new StrategyEntity(name));
            }
        }
        public void RemoveStrategy(string name)
        {
            strategy.RemoveAll(entity => entity.Name == name);
        }
        public void ClearStrategy()
        {
            // Removes every entry, and with them their results, title rectangles and hit-test
            // paths.
            strategy.RemoveAll(entity => true);
        }

        public bool ContainStrategy(string name)
        {
            return strategy.Exists(entity => entity.Name == name);
        }

        /// <summary>
        /// 计算idx
        /// </summary>
        public void CalculateIdx(IRealTimeDataMgrEntity dataMgr)
        {
            // Parameters are loaded first, so the indicator is computed with the stored values or
            // the defaults for idxName.
            GetParms();

            result = Logic.GetResults(idxName, parms, dataMgr);
        }

        /// <summary>
        /// 配置指标参数（算法参数）后需要重新计算
        /// </summary>
        public bool CalculateIdx(string idxName, IRealTimeDataMgrEntity dataMgr)
        {
            // Recalculates only when the name changes; the same name returns false and keeps the
            // current result.
            if (this.idxName != idxName)
            {
                IdxName = idxName;
                CalculateIdx(dataMgr);
                return true;
            }
            else return false;
        }

        /// <summary>
        /// 设置指标参数（算法参数）
        /// </summary>
        public bool SetParms()
        {
            // An indicator without parameters returns false at once. On success the new values are
            // stored through IDXUtility, but result is not recomputed here.
            GetParms();
            if (info != null && parms != null && parms.Count > 0)
            {
                if (new IDXParmsSetting().SetParms(info, ref parms))
                {
                    IDXUtility.SetParms(idxName, parms);
                    return true;
                }
            }
            return false;
        }
        public void InitIdxInfo()
        {
            parms = null;
            // Reloads the metadata and overwrites the stored parameters with the defaults,
            // discarding any earlier custom values.
            info = Logic.SimpleIndexManager.GetIndexInfo(idxName);
            if (info != null && info.ParasList != null)
            {
                parms = info.ParasList.ConvertAll(p => p.DefaultValue);
                IDXUtility.SetParms(idxName, parms);
            }
        }

        RectangleF parmsBounds = RectangleF.Empty;
        RectangleF titleBounds = RectangleF.Empty;

        /// <summary>
        /// 指标是否可以设置参数（算法参数）
        /// </summary>
        public bool AllowSetParms(Point p)
        {
            RectangleF rect = pi.Bounds;
            // Hit-tests the title row across the pane's full width, not just the measured title
            // text. titleBounds is empty before the first Draw, so the test fails until then.
            rect = new RectangleF(titleBounds.X, titleBounds.Y, rect.Width, titleBounds.Height);
            return rect.Contains(p);
        }
        public bool AllowSetParms()
        {
            GetParms();
            return info != null && parms != null && parms.Count > 0;
        }
        public bool DrawAxises()
        {
            // Axes are drawn only when the indicator allows a coordinate line and its result
            // supplies at least one axis value.
            return info != null && !info.NoCoordinateLine && result != null && result.Axises != null && result.Axises.Count > 0;
        }

        public void Draw(bool vernier, KLineData[] kd, int offset, int end, Get getX, float unitWidth, Style style, Graphics g)
        {
            if (result != null)
            {
                if (DrawAxises())
                {
                    // The pane frame is drawn only together with the axes.
                    style.DrawRectangle(pi.Bounds, style.ForeColor, g);
                    //draw axis
                    float tmp;
                    float y;
                    foreach (float axi in result.Axises)
                    {
                        tmp = axi;
                        y = XYUtility.GetY(tmp, pi.Range, pi.Offset, pi.Bounds);
                        // Levels that map onto or outside the top or bottom edge are skipped. Each
                        // label sits at the right edge, centred vertically on its line.
                        if (y > pi.Bounds.Y && y < pi.Bounds.Bottom)
                        {
                            style.DrawHLine(y, pi.Bounds, style.ForeColor, System.Drawing.Drawing2D.DashStyle.Dot, g);
                            style.DrawString(string.Format("{0}", tmp), style.ForeColor, new RectangleF(pi.Bounds.Right, y - style.RowHeight / 2, 0, 0), g);
                        }
                    }
                }

                // Pixel row of value zero, passed to LineDiagram as its baseline.
                float zero = XYUtility.GetY(0, pi.Range, pi.Offset, pi.Bounds);
                //draw each curve and bar
                if (OnlyKLine)
                {
                    IPaintingElement element = result.PaintingElements.Find(e => e.ElementType == PaintingElementType.ET_KLine);
                    if (element != null)
                    {
                        ElementDrawer.Draw(element, pi, offset, end, getX, unitWidth, style, g);
                    }
                }
                else
                {
                    foreach (IPaintingElement element in result.PaintingElements)
                    {
                        switch (element.ElementType)
                        {
                            case PaintingElementType.ET_OutputLine:
                                OutputLines line = element as OutputLines;
                                // Output lines of any other value type are not drawn.
                                if (line.ValueType == Value_Type.VT_TimeSeriesValue
                                    || line.ValueType == Value_Type.VT_TimeValue
                                    )
                                {
                                    LineDiagram.Draw(kd, line, pi, offset, end, getX, zero, unitWidth, style, g);
                                }
                                break;
                            default:
                                ElementDrawer.Draw(element, pi, offset, end, getX, unitWidth, style, g);
                                break;
                        }
                    }
                }

                string name = idxName;
                GetParms();
                if (parms != null && parms.Count > 0)
                {
                    // The title is idxName followed by the parameters in brackets: a name X with
                    // parameters 5 and 10 gives "X(5,10)".
                    name += "(" + string.Join(",", parms.ConvertAll(f => f.ToString()).ToArray()) + ")";
                }
                style.DrawString(name, style.TagColor, Portion.Bounds, StringAlignment.Near, style.DefaultNumberFont, g);
                // The measured title rectangle places the header, the strategy title row, the
                // tooltip, and the AllowSetParms and SetBoundVisible hit tests.
                titleBounds.Location = pi.Bounds.Location;
                titleBounds.Size = g.MeasureString(name, style.DefaultNumberFont);

                // In crosshair mode the header shows the readout instead, so the readout for the
                // last visible bar is drawn only outside it.
                if (!vernier)
                {
                    DrawDetail(end, style, titleBounds, g);
                }
                // Strategy titles run left to right on the row under the indicator title, 2 pixels
                // apart.
                float l = pi.Bounds.X;
                foreach (StrategyEntity entity in strategy)
                {
                    if (entity.Result != null && (entity.Result.ShowStyle == StrategyShow.SS_FLAG || entity.Result.ShowStyle == StrategyShow.SS_CHANGE_INTERVAL))
                    {
                        // A new path on each draw; StrategyDiagram fills it, and DrawActiveObject
                        // later hit-tests it.
                        entity.Path = new System.Drawing.Drawing2D.GraphicsPath();
                        SizeF size = g.MeasureString(entity.Name, style.DefaultNumberFont);
                        entity.TitleBounds = new RectangleF(l, pi.Bounds.Y + titleBounds.Height, size.Width, size.Height);
                        StrategyResult result = entity.Result;
                        style.DrawString(entity.Name, result == null ? style.TagColor : result.CommentColor, entity.TitleBounds, StringAlignment.Near, style.DefaultNumberFont, g);
                        l += size.Width + 2;
                        StrategyResult sr = result;
                        PortionInfo p = pi;
                        // kd[offset] and kd[end] give the visible time span, so both indices must
                        // lie inside kd.
                        long s = kd[offset].GetLongDateTime();
                        long e = kd[end].GetLongDateTime();
                        GetKData getk = delegate(int index) { return kd[index]; };
                        // Maps a timestamp back to a bar index by linear search, giving -1 when no
                        // bar has that time.
                        GetIndex getIndex = delegate(long date) { return Array.FindIndex(kd, it => it.GetLongDateTime() == date); };
                        StrategyDiagram.Draw(sr, p, s, e, getk, getIndex, getX, unitWidth, style, g, kd, entity.Path);
                    }
                }
            }
            else
            {
                // With no result, a deleted-indicator notice is drawn only when the name is no
                // longer among the custom indices.
                if (!Logic.CustomIndexManager.ContainIndexName(idxName))
                {
                    style.DrawString("该指标已被删除", style.TagColor, Portion.Bounds, g);
                }
            }
        }
        /// <summary>
        /// Bar index last painted on the header; -1 makes the next call repaint it.
        /// </summary>
        int cur = -1;
        /// <summary>
        /// Called as the cursor moves. In crosshair mode it updates the header readout, then it
        /// draws hover boxes for strategies. Each box rectangle is passed to cacheRectange before
        /// it is painted.
        /// </summary>
        public void DrawActiveObject(bool vernier, XYStatus xyStatus, RectangleF bounds, Action<Rectangle> cacheRectange, Style style, Graphics g)
        {
            header.Visible = vernier;
            if (result != null && header.Visible)
            {
                header.SendToBack();
                // The header is redrawn only when the hovered bar changes.
                if (cur != xyStatus.Current)
                {
                    cur = xyStatus.Current;

                    // The header covers the rest of the title row to the right of the title text,
                    // inset 1 pixel at the top and right.
                    header.Bounds = Rectangle.Ceiling(new RectangleF(titleBounds.Right, pi.Bounds.Y + 1, pi.Bounds.Width - titleBounds.Width - 1, titleBounds.Height));
                    using (Graphics graphic = header.CreateGraphics())
                    { 
                        // Copying the chart pixels under the header first makes the header look
                        // see-through under the values drawn on top.
                        Image img = chart.CloneImage(header.Bounds);
                        if (img != null)
                        {
                            graphic.DrawImage(img, Point.Empty);
                            img.Dispose();
                        }
                        // Zero-width bounds at x 0 make the readout start 2 pixels inside the
                        // header.
                        DrawDetail(xyStatus.Current, style, new RectangleF(0, 0, 0, header.Height), graphic);
                    }
                }
            }
            else
            {
                cur = -1;
            }
            // Refreshes info in case idxName changed since the last draw.
            GetInfo();
            foreach (StrategyEntity entity in strategy)
            {
                if (entity.Result != null && (entity.Result.ShowStyle == StrategyShow.SS_FLAG || entity.Result.ShowStyle == StrategyShow.SS_CHANGE_INTERVAL))
                {
                    // Hovering over a flag or interval strategy title shows its comment in a box
                    // 10 pixels right of and 20 below the cursor.
                    if (entity.TitleBounds.Contains(xyStatus.X, xyStatus.Y))
                    {
                        string content = entity.Result.Comment;
                        if (!string.IsNullOrEmpty(content))
                        {
                            Rectangle rect = new Rectangle(new Point(xyStatus.X + 10, xyStatus.Y + 20), Size.Ceiling(g.MeasureString(content, SystemFonts.DefaultFont)));
                            cacheRectange(rect);
                            style.FillRectangle(rect, Color.FromArgb(220, 86, 84, 84), g);
                            style.DrawRectangle(rect, Color.FromArgb(86, 84, 84), g);
                            g.DrawString(content, SystemFonts.DefaultFont, new SolidBrush(entity.Result.CommentColor), rect);
                        }
                    }
                }
                if (entity.Result != null && entity.Path != null)
                {
                    // Hovering over the strategy's drawn path shows its name. This box can appear
                    // together with the comment box, at the same place.
                    if (entity.Path.IsVisible(xyStatus.X, xyStatus.Y))
                    {
                        string content = entity.Name;
                        if (!string.IsNullOrEmpty(content))
                        {
                            Rectangle rect = new Rectangle(new Point(xyStatus.X + 10, xyStatus.Y + 20), Size.Ceiling(g.MeasureString(content, SystemFonts.DefaultFont)));
                            cacheRectange(rect);
                            style.FillRectangle(rect, Color.FromArgb(220, 86, 84, 84), g);
                            style.DrawRectangle(rect, Color.FromArgb(86, 84, 84), g);
                            g.DrawString(content, SystemFonts.DefaultFont, new SolidBrush(entity.Result.CommentColor), rect);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes name:value pairs for every output line at bar i, left to right from bounds.Right
        /// + 2. Values use line.Precision decimals: precision 2 turns 3.14159 into "3.14".
        /// </summary>
        void DrawDetail(int i, Style style, RectangleF bounds, Graphics g)
        {
            if (result != null)
            {
                string tag = string.Empty;
                StringFormat sf = new StringFormat();
                RectangleF rect = new RectangleF(bounds.Right + 2, bounds.Y, 0, bounds.Height);
                string vstr;
                foreach (OutputLines line in result.Lines)
                {
                    switch (line.ValueType)
                    {
                        case Value_Type.VT_TimeValue:
                            vstr = string.Format("{0}:{1}", line.Name, string.Format("{0:F" + line.Precision + "}", line.CurrentValue));
                            rect.Size = g.MeasureString(vstr, style.DefaultNumberFont);
                            style.DrawString(vstr, line.LineColor, rect, StringAlignment.Near, style.DefaultNumberFont, g);
                            rect.X += rect.Width;
                            break;
                        case Value_Type.VT_TimeSeriesValue:
                            if (line.CurrentValues != null)
                            {
                                float[] arr = new float[line.CurrentValues.Length];
                                // Realigns the series so that arr[i] belongs to bar i. With 5
                                // values and Offset 2, arr[2..4] take CurrentValues[0..2] and
                                // arr[0..1] become NaN.
                                Array.Copy(line.CurrentValues, 0, arr, line.Offset, line.CurrentValues.Length - line.Offset);
                                if (line.Offset > 0)
                                {
                                    for (int index = 0; index < line.Offset; index++) {
                                        arr[index] = float.NaN;
                                    }
                                }
                                // Bars outside arr, or bars without a value, are left out of the
                                // readout.
                                if (arr.Length > i && i >= 0 && !float.IsNaN(arr[i]))
                                {
                                    tag = string.Empty;
                                    // The arrow compares with the previous bar. No arrow appears
                                    // when the values are equal or the previous one is NaN,
                                    // because comparisons with NaN are false.
                                    if (i > 0)
                                    {
                                        if (arr[i] > arr[i - 1])
                                        {
                                            tag = "↑";
                                        }
                                        else if (arr[i] < arr[i - 1])
                                        {
                                            tag = "↓";
                                        }
                                    }
                                    vstr = string.Format("{0}:{1}{2}", line.Name, string.Format("{0:F" + line.Precision + "}", arr[i]), tag);
                                    rect.Size = g.MeasureString(vstr, style.DefaultNumberFont);
                                    // An entry that would pass the pane's right edge wraps to the
                                    // next row, back at the starting x.
                                    if (rect.Right > Portion.Bounds.Right)
                                    {
                                        rect.Y += rect.Height;
                                        rect.X = bounds.Right + 2;
                                    }
                                    style.DrawString(vstr, line.LineColor, rect, StringAlignment.Near, style.DefaultNumberFont, g);
                                    rect.X += rect.Width;
                                }
                            }
                            break;
                    }
                    parmsBounds = titleBounds;
                    // Width runs from the readout's left bound to the end of the last entry drawn.
                    parmsBounds.Width = rect.X - bounds.X;
                }
            }
        }

        void GetInfo()
        {
            // Metadata is reloaded after a name change, and parms is cleared so GetParms rebuilds
            // it for the new indicator.
            if (info == null || info.Name != idxName)
            {
                parms = null;
                info = Logic.SimpleIndexManager.GetIndexInfo(idxName);
            }
        }
        void GetParms()
        {
            GetInfo();
            if (info != null && info.ParasList != null)
            {
                // Existing values are kept; parameters load only when parms is null.
                if (parms == null)
                {
                    var ps = IDXUtility.GetParms(idxName);
                    // Stored values are used only when their count matches the parameter list;
                    // otherwise the defaults apply.
                    if (ps == null || ps.Count == 0 || ps.Count != info.ParasList.Count)
                    {
                        //使用默认参数
                        parms = info.ParasList.ConvertAll(p => p.DefaultValue);
                    }
                    else
                    {
                        // parms becomes a new list holding the stored values.
                        parms = new List<float>();
                        parms.AddRange(ps);
                    }
                }
            }
        }

        public bool InTitleBound
        {
            get
            {
                return inTitleBound;
            }
        }
        /// <summary>
        /// Cursor position where the current hover over the title began; empty while the cursor is
        /// not over it.
        /// </summary>
        Point p = Point.Empty;
        /// <summary>
        /// Called repeatedly as the cursor moves. While the point is over a title that has a
        /// comment, the tooltip is built once and shown again at a fixed spot under the title.
        /// </summary>
        public void SetInTitleBound(Point point)
        {
            if (info != null && !string.IsNullOrEmpty(info.Comment) && titleBounds.Contains(point))
            {
                if (p.IsEmpty)
                {
                    p = point;
                    if (toolTip == null)
                    {
                        toolTip = new System.Windows.Forms.ToolTip();
                        toolTip.OwnerDraw = true;
                        toolTip.Popup += new PopupEventHandler(toolTip_Popup);
                        toolTip.Draw += new DrawToolTipEventHandler(toolTip_Draw);
                    }
                }
                // The title's point in the chart, as Show takes it: in the top-level window.
                Point pos = chart.TopLevelControl.PointToClient(chart.PointToScreen(new Point((int)titleBounds.X + 20, (int)titleBounds.Y + 30)));
                // The text passed is not what appears: toolTip_Draw paints info.Comment at the
                // size set by toolTip_Popup.
                toolTip.Show("0", chart.TopLevelControl, pos.X, pos.Y); 
            }
            else
            {
                // Leaving the title clears the hover start and hides any tooltip.
                p = Point.Empty;
                if (null != toolTip)
                {
                    toolTip.Hide(chart.FindForm());
                }
            }
        }
        public void SetBoundVisible(Point point)
        {
            // Only sets the flag read by InTitleBound; no tooltip is shown.
            if (info != null && !string.IsNullOrEmpty(info.Comment) && titleBounds.Contains(point))
            {
                inTitleBound = true;
            }
            else
            {
                inTitleBound = false;
            }
        }

        /// <summary>
        /// Owner-draw handler: dark translucent background (alpha 220), a border, and the indicator
        /// comment in gray across the tooltip bounds.
        /// </summary>
        void toolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            Graphics g = e.Graphics;
            g.FillRectangle(new SolidBrush(Color.FromArgb(220, 86, 84, 84)), e.Bounds);
            g.DrawRectangle(new Pen(Color.FromArgb(86, 84, 84)), e.Bounds);
            g.DrawString(info.Comment, SystemFonts.DefaultFont, new SolidBrush(Color.Gray), e.Bounds);
        }

        /// <summary>
        /// The tooltip takes the size of the comment text measured in the default font; only
        /// rect.Size is handed back.
        /// </summary>
        void toolTip_Popup(object sender, PopupEventArgs e)
        {
            using (Graphics g = chart.CreateGraphics())
            {
                Rectangle rect = new Rectangle(new Point((int)titleBounds.X, (int)titleBounds.Y), Size.Ceiling(g.MeasureString(info.Comment, SystemFonts.DefaultFont)));
                if (rect.Height < pi.Bounds.Height && rect.Bottom > pi.Bounds.Bottom)
                {
                    rect.Y -= rect.Bottom - (int)pi.Bounds.Bottom;
                }
                if (rect.Width < pi.Bounds.Width && rect.Right > pi.Bounds.Right)
                {
                    rect.X -= rect.Right - (int)pi.Bounds.Right;
                }
                e.ToolTipSize = rect.Size;
            }
        }
    }
}
