/*
 * Holds the vertically stacked panes of a KLineView and handles their layout and selection. The
 * constructor creates the first pane, and neither Remove nor Clear can delete index 0, so Count
 * never drops below one. Mouse clicks on the chart select the pane under the cursor and redraw the
 * chart, and mouse moves update each pane's title and bound state. SetBounds lays the panes out
 * again in proportion when the total height changes, SetSplitter rescales the panes above and
 * below a dragged divider, and both raise BoundsChanged.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

#endregion

namespace BRITEZA.RENRILIN.AddIns {
	public class KLinePortionCollection : IEnumerable<KLinePortion> {
		#region 字段支持

		private EventHandler boundsChanged;
		private KLineView chart;// KLineView的引用
		private List<KLinePortion> portions;
		/// <summary>
		/// Index of the selected pane. It is not adjusted on removal; CurrentIndex pulls it back to
		/// Count − 1 when it runs past the end.
		/// </summary>
		private int iCur;

		#endregion
        
		#region 事件定义

		/// <summary>
		/// 区域尺寸被改变事件
		/// </summary>
		public event EventHandler BoundsChanged{
			add{boundsChanged += value;}
			remove {boundsChanged -= value;}
		}
        
		#endregion

	    #region 构造函数

		/// <summary>
		/// 构造函数，初始化一个区域，并初始化鼠标事件
		/// </summary>
		/// <param name="chart"></param>
		public KLinePortionCollection(KLineView chart) {
		    this.chart = chart;
            portions = new List<KLinePortion>();

		    KLinePortion portion = AddNew();
		    // Overrides the Space(25, 0) that AddNew gives to every pane.
		    portion.Space = new Space(40, 20);
            chart.MouseClick += (object sender, MouseEventArgs e) => {
                // Hit-tests the click against pane bounds. A click outside every pane returns −1
                // and is ignored, and clicking the already selected pane does not redraw.
                int i = portions.FindIndex(p => { return p.Portion.Bounds.Contains(e.Location); });
                if (i >= 0 && iCur != i) {
                    iCur = i;
                    chart.Draw();
                }

            };
		    chart.MouseMove += (object sender, MouseEventArgs e) => {
		                           ForEach(p => {
		                               // SetInTitleBound is called only while the pane is not
		                               // already in its title bound, whereas SetBoundVisible runs
		                               // on every mouse move.
		                               if (!p.InTitleBound) {
		                                   p.SetInTitleBound(e.Location);
		                               }
		                               p.SetBoundVisible(e.Location);
		                           });
		                       };
		}

		#endregion
        
		#region Public Method

		/// <summary>
		/// 当前有效的区域的索引
		/// </summary>
		public int CurrentIndex { get { return (iCur >= Count ? iCur = Count - 1 : iCur); } }

		/// <summary>
		/// 当前有效的区域
		/// </summary>
		public KLinePortion CurrentItem { get { return portions[CurrentIndex]; } }

		/// <summary>
		/// 区域的数量
		/// </summary>
		public int Count { get { return portions.Count; } }

		/// <summary>
		/// 删除当前激活的区域
		/// </summary>
		public void Remove() {
			// When the first pane is the current one, nothing is removed.
			Remove(CurrentIndex);
		}
        
		/// <summary>
		/// 删除指定索引的区域
		/// </summary>
		/// <param name="i">索引，不可为0</param>
		public void Remove(int i) {
		    // Index 0 and out-of-range indexes are ignored. The pane's header is removed before
		    // the pane leaves the list.
		    if (portions.Count <= i || i <= 0) return;
		    portions[i].RemoveHeader();

		    portions.RemoveAt(i);
		}

		/// <summary>
		/// 新增一个区域
		/// </summary>
		/// <returns></returns>
		public KLinePortion AddNew() {
			KLinePortion portion = new KLinePortion(chart);
			// New panes start with Space(25, 0). SetBounds lays out every pane again if any pane's
			// bounds are still empty.
			portion.Space = new Space(25, 0);
			portions.Add(portion);
			return portion;
		}
        
		/// <summary>
		/// 清除除第一个区域以外的所有区域
		/// </summary>
		public void Clear() {
			if (portions.Count > 1) {
				// Starts at 1 so that the first pane and its header are kept.
				for (int i = 1; i < portions.Count; i++) {
					KLinePortion portion = portions[i];
					portion.RemoveHeader();
				}
                portions.RemoveRange(1,portions.Count-1);
			}
		}

		/// <summary>
		/// 按照给定规则查找所有符合的KLinePortion
		/// </summary>
		/// <param name="match">规则条件，委托型</param>
		/// <returns>符合规则的KLinePortion</returns>
		public List<KLinePortion> FindAll(Predicate<KLinePortion> match)
		{
			return portions.FindAll(match);
		}

		/// <summary>
		/// 按照给定规则查找符合的首个 KLinePortion
		/// </summary>
		/// <param name="match">规则条件，委托型</param>
		/// <returns>符合规则的KLinePortion</returns>
		public KLinePortion Find(Predicate<KLinePortion> match)
		{
			return portions.Find(match);
		}

		/// <summary>
		/// 根据索引查找KLinePortion
		/// </summary>
		/// <param name="i">索引</param>
		/// <returns>查找结果</returns>
		public KLinePortion this[int i] {
			get {return portions[i];}
		}

		/// <summary>
		/// 对集合中的每一个项目执行指定操作
		/// </summary>
		/// <param name="action">执行的委托</param>
		public void ForEach(Action<KLinePortion> action) {
			if (action != null)
				foreach (KLinePortion t in portions)
					action(t);
		}

		#region SetBounds

		/// <summary>
		/// 确定图表的区域集合参数
		/// </summary>
		/// <param name="bounds">RectangleF型 区域集合参数</param>
		public void SetBounds(RectangleF bounds)
		{
			float height = 0;
			// Sums the current heights while stretching every pane to the new width; each pane
			// keeps its own Y and height.
			portions.ForEach(p => {
			                     height += p.Portion.Bounds.Height;
			                     p.Portion.Bounds = new RectangleF(p.Portion.Bounds.X, p.Portion.Bounds.Y, bounds.Width, p.Portion.Bounds.Height);
			                 });

		    // Matched to half a pixel (the float error of SetSplitter's scaling), so any height
		    // change or empty pane lays everything out again and drops dragged proportions. Pane 0
		    // gets two shares, others one: height 400 with 3 panes gives 0-200, 200-300, 300-400.
		    if (portions.Exists(p => p.Portion.Bounds.IsEmpty) || Math.Abs(height - bounds.Height) > 0.5f) {
				float h = bounds.Height / (portions.Count + 1);
				portions[0].Portion.Bounds = new RectangleF(bounds.X, bounds.Y, bounds.Width, h * 2);
				for (int i = 1; i < portions.Count; i++) {
					portions[i].Portion.Bounds = new RectangleF(bounds.X, bounds.Y + h * (i + 1), bounds.Width, h);
				}
			}
			if (boundsChanged != null)
				boundsChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// 通过给定的纵坐标寻找对应区域
		/// </summary>
		/// <param name="y">纵坐标</param>
		public KLinePortion Find(float y)
		{
			// Both edges count as inside, so a y on a shared edge matches the upper pane, which is
			// found first.
			return portions.Find(delegate(KLinePortion p) { return (y >= p.Portion.Bounds.Y && y <= p.Portion.Bounds.Bottom); });
		}

		#endregion

		#region SetSplitter

		/// <summary>
		/// 返回给出分隔条坐标所属的分隔条在集合中的索引
		/// </summary>
		/// <param name="y">给出的纵坐标</param>
		/// <returns>索引</returns>
		public int GetSplitterIndex(float y)
		{
			return portions.FindIndex(delegate(KLinePortion p)
			                          {
			                          	// Matches the first pane whose top lies within 3 pixels of
			                          	// y. Pane 0's top can match too, but SetSplitter ignores
			                          	// index 0.
			                          	return ((y - 3) <= p.Portion.Bounds.Y && (y + 3) >= p.Portion.Bounds.Y);
			                          });
		}


		/// <summary>
		/// 设置一个分隔条的位置
		/// </summary>
		/// <param name="iSplitter">分隔条的索引</param>
		/// <param name="y">位置纵坐标</param>
		public void SetSplitter(int iSplitter, float y) {
		    // Splitter i is the top edge of pane i; index 0 and out-of-range indexes are ignored.
		    if (portions.Count <= iSplitter || iSplitter <= 0) return;
		    float left = portions[0].Portion.Bounds.X;
		    float width = portions[0].Portion.Bounds.Width;
		    float currentHeight = 0;
		    // currentHeight becomes the total old height of the panes above the splitter.
		    for (int i = 0; i < iSplitter; i++) {
		        currentHeight += portions[i].Portion.Bounds.Height;
		    }
		    for (int i = 0; i < iSplitter; i++) {
		        // pc is the new span from pane 0's top down to y, divided by the old span. For
		        // example, with panes of 200 and 100 above, a top of 0 and y = 240, pc is 0.8, so
		        // the heights become 160 and 80.
		        float pc = (y - portions[0].Portion.Bounds.Y) / currentHeight;
		        // Each pane starts at the bottom of the pane just resized, so the panes stay
		        // contiguous.
		        float top = i > 0 ? portions[i - 1].Portion.Bounds.Bottom : portions[i].Portion.Bounds.Y;
		        portions[i].Portion.Bounds = new RectangleF(left, top, width, portions[i].Portion.Bounds.Height * pc);
		    }
		    currentHeight = 0;
		    for (int i = iSplitter; i < portions.Count; i++) {
		        currentHeight += portions[i].Portion.Bounds.Height;
		    }
		    for (int i = iSplitter; i < portions.Count; i++) {
		        // Panes from the splitter down start where the previous pane ends and are scaled
		        // by (old bottom of the last pane − y) / their old total, which keeps the overall
		        // bottom fixed. For example, a single 100-high pane ending at 400 with y = 240
		        // becomes 160 high, from 240 to 400.
		        portions[i].Portion.Bounds = new RectangleF(
		            left, portions[i - 1].Portion.Bounds.Bottom, width, portions[i].Portion.Bounds.Height
		                                                                * (portions[portions.Count - 1].Portion.Bounds.Bottom - y) / currentHeight
		        );
		    }
		    if (boundsChanged != null) {
		        boundsChanged(this, EventArgs.Empty);
		    }
		}

		#endregion
        
        #endregion

        #region IEnumerable<KLine> 成员
        /// <summary>
        /// 返回集合枚举器
        /// </summary>
        /// <returns>枚举器</returns>
        public IEnumerator<KLinePortion> GetEnumerator() {
            // Enumerates the underlying list directly, so adding or removing panes during
            // enumeration makes the List enumerator throw.
            return portions.GetEnumerator();
        }
        #endregion

        #region IEnumerable 成员

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
        #endregion
    }
}
