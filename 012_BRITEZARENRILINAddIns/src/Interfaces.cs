using System;
using System.Drawing;
using BRITEZA.RENRILIN.Entity;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace BRITEZA.RENRILIN.AddIns
{
	/// <summary>
	/// 供请求界面调用的功能定义
	/// </summary>
    internal interface IActiveDiagram
    {
        /// <summary>
        /// 重置状态。，必需调用
        /// </summary>
        void Reset();
        /// <summary>
        /// 绘制活动对象：十字线
        /// </summary>
        /// <param name="getBounds">获取数据区域的方法</param>
        /// <param name="style">样式</param>
        /// <param name="g"></param>
        void DrawActiveObject(Action<Rectangle> getBounds, Style style, Graphics g);

        /// <summary>
        /// Lets the diagram add its own items to the chart context menu; an implementation may also
        /// clear the items already there.
        /// </summary>
        void AppendContextMenuStrip(ContextMenuStrip menu);
    }

    internal interface IDiagram
    {
        /// <summary>
        /// 绘制十字线（外部调用）
        /// </summary>
        /// <param name="getBounds">获取数据区域的方法</param>
        /// <param name="style">指标K线图样式</param>
        /// <param name="g">Graphics</param>
        void DrawActiveObject(Action<Rectangle> getBounds, Style style, Graphics g);
        /// <summary>
        /// 绘制元素（外部调用）
        /// </summary>
        /// <param name="i">项索引</param>
        /// <param name="x">x位置</param>
        /// <param name="w">项宽度</param>
        /// <param name="g">Graphics</param>
        void DrawElement(int i, float x, float w, Style style, System.Drawing.Graphics g);
        /// <summary>
        /// 初始化(外部调用)
        /// </summary>
        /// <param name="kd">数据</param>
        /// <param name="sd">个股信息</param>
        void Init(KLineData[] kd, StockData sd, XYStatus xyStatus);
        /// <summary>
        /// 更新数据(外部调用)
        /// </summary>
        /// <param name="sd">新个股信息</param>
        void Reset(StockData sd);
    }
    /// <summary>
    /// A drawn-object container; it keeps the current selection, hit tests, and moves, resizes and
    /// deletes marks.
    /// </summary>
    public interface IBaseDrawObject
    {
        System.Drawing.Color Color
        {
            get;
            set;
        }

        int CurrInnerIDPos
        {
            get;
            set;
        }

        int SelectedIndex
        {
            get;
            set;
        }

        int OnIndex
        {
            get;
            set;
        }

        AnalysisLineMode AnalysisLineMode
        {
            get;
            set;
        }

        DrawResizeMode ResizeMode
        {
            get;
            set;
        }

        /// <summary>
        /// 删除所有画图资料
        /// </summary>
        void DeleteAll();

        /// <summary>
        /// 删除选中的项
        /// </summary>
        void Delete();

        /// <summary>
        /// Returns the part of a mark under the point, or rmNone when nothing is hit.
        /// </summary>
        DrawResizeMode GetSelectedObject(int x, int y);

        /// <summary>
        /// 获得个股代码和周期得到对象
        /// </summary>
        /// <param name="secExchange"></param>
        /// <param name="secID"></param>
        /// <param name="periods"></param>
        /// <returns></returns>
        int GetInnerIDPos(ExchangeType secExchange, string secID, DataPeriods periods);

        /// <summary>
        /// 将日期、时间转换为X、YPrice位置
        /// </summary>
        void NPtoXY();

        /// <summary>
        /// 平移线段
        /// </summary>
        /// <param name="n">平移的线段索引</param>
        /// <param name="dX">X偏移量(X坐标)</param>
        /// <param name="dY">Y偏移量(Y坐标)</param>
        /// <returns></returns>
        bool MoveByOffset(int n, int dX, int dY);

        /// <summary>
        /// n is the mark's index and ResizeMode says which part moves to x and y.
        /// </summary>
        bool Resize(int n, int x, int y, DrawResizeMode ResizeMode);

        void Draw(Graphics g);

        /// <summary>
        /// The mouse handlers return bool, which can report whether the event was handled.
        /// </summary>
        bool MouseDown(Object sender, MouseEventArgs e);

        bool MouseMove(Object sender, MouseEventArgs e);

        bool MouseUp(Object sender, MouseEventArgs e);

        bool MouseDBClick(Object sender, MouseEventArgs e);

        void ExitDrawingMode();

        /// <summary>
        /// LoadData and SaveData persist the user's marks; LoadSystemData and ClearSystemData
        /// handle system lines kept apart from them.
        /// </summary>
        void LoadData();

        void SaveData();

        void LoadSystemData();

        void ClearSystemData();
    }
}
