using System;
using System.Drawing;
using BRITEZA.RENRILIN.Entity;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace BRITEZA.RENRILIN.AddIns
{
	/// <summary>
	/// 动作状态
	/// </summary>
	public enum ActionStatus
	{
        /// <summary>
        /// 无
        /// </summary>
        None = 0,
		/// <summary>
		/// K线图分割线鼠标悬浮
		/// </summary>
		SplitHover = 1,
		/// <summary>
		/// K线图分割线拖曳
		/// </summary>
		Split = 2,
		/// <summary>
		/// 区间放大
		/// </summary>
		Zoom = 3,
		/// <summary>
		/// 画线
		/// </summary>
		DrawLine = 4,
		/// <summary>
		/// 鼠标在「公告不提行标记」上
		/// </summary>
		BonusPointHover = 5,
		/// <summary>
		/// 区间统计
		/// </summary>
		ZoneStat = 6,
	}
	/// <summary>
	/// This parameterless Action delegate hides System.Action inside this namespace.
	/// </summary>
	public delegate void Action();
	/// <summary>
	/// 画线对象的操作模式
	/// </summary>
	public enum AnalysisLineMode
	{
		/// <summary>
		/// 无
		/// </summary>
		dmNone,
		/// <summary>
		/// 选择
		/// </summary>
		dmSelect,
		/// <summary>
		/// 直线
		/// </summary>
		dmLine,
		/// <summary>
		/// 黄金分割线
		/// </summary>
		dmGoldLine,
		/// <summary>
		/// 平行线
		/// </summary>
		dmPLine,
		/// <summary>
		/// 甘式线
		/// </summary>
		dmGanLine,
		/// <summary>
		/// 文字
		/// </summary>
		dmText,
		/// <summary>
		/// 线段
		/// </summary>
		dmLineSegment,
		/// <summary>
		/// 标志线
		/// </summary>
		dmTagLine,
		/// <summary>
		/// Delete and clear have fixed values, leaving 9 unused after dmTagLine, which is 8.
		/// </summary>
		dmDelete=10,
		dmClear=11
	}
	public enum BonusStatus
	{
		None = 0,
		Forwords = 1,
		Backwords = 2
	}
	/// <summary>
	/// 区段发生变换
	/// </summary>
	/// <param name="bounds"></param>
	public delegate void BoundsChanged(RectangleF bounds);
	/// <summary>
	/// 坐标类型
	/// </summary>
	public enum CoordinateType
	{
		/// <summary>
		/// 普通价格线性坐标
		/// </summary>
		Common = 0,
		/// <summary>
		/// 黄金分割线性坐标
		/// </summary>
		GoldenSection = 1,
		/// <summary>
		/// 百分比线性坐标
		/// </summary>
		Percent = 2,
		/// <summary>
		/// 对数线性坐标
		/// </summary>
		Log = 3
	}
	/// <summary>
	/// K线图的最小周期
	/// </summary>
	public enum DataPeriods
	{
		/// <summary>
		/// DrawAnalysisLine casts the chart's Periods to this enum, so these numbers must match the
		/// values it holds.
		/// </summary>
		Day=1,
		Week=2,
		Month=3,
		Year=4,
		/// <summary>
		/// 5分钟
		/// </summary>
		M5=5,
		/// <summary>
		/// 10分钟
		/// </summary>
		M10=6,
		/// <summary>
		/// 15分钟
		/// </summary>
		M15=7,
		/// <summary>
		/// 30分钟
		/// </summary>
		M30=8,
		/// <summary>
		/// 60分钟
		/// </summary>
		M60=9,
        /// <summary>
        /// 分时
        /// </summary>
        RTMin=99
	}
    /// <summary>
    /// Hit-test results for a mark; rmNone (0) means no mark was hit.
    /// </summary>
    public enum DrawResizeMode
    {
        /// <summary>
        /// 没选中
        /// </summary>
        rmNone = 0,
        /// <summary>
        /// 整体移动
        /// </summary>
        rmMove = 1,
        /// <summary>
        /// 平行曲线起点Y坐标线
        /// </summary>
        rmStart = 2,
        /// <summary>
        /// 平行曲线终点Y坐标线
        /// </summary>
        rmEnd = 3,
        /// <summary>
        /// 变换大小
        /// </summary>
        rmResize = 4
    }
    /// <summary>
    /// Maps a bar index to a screen x; PartLineElement skips any line whose x comes back
    /// non-positive.
    /// </summary>
    public delegate float Get(int i);
    public delegate KLineData GetKData(int i);
    public delegate int GetIndex(long date);
    /// <summary>
    /// The converters return false when the conversion is not possible, and the out values should
    /// then not be used.
    /// </summary>
    public delegate bool ConvertXtoN(float x, out int date, out int time);
    public delegate bool ConvertYtoP(float y, out float price);
    public delegate bool ConvertNtoX(int date, int time, out float x);
    public delegate bool ConvertPtoY(float price, out float y);
    public delegate bool ContainsData(int date, int time);
    public delegate bool EOF(int date, int time);
    public delegate bool BOF(int date, int time);
}
