using BRITEZA.RENRILIN.Client.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 文字数据
    /// </summary>
    public class DrawTextData : BaseObjData
    {
        /// <summary>
        /// 文字的一级坐标
        /// </summary>
        public float SX;
        /// <summary>
        /// 文字的价格
        /// </summary>
        public float StartP;
        /// <summary>
        /// 文字的日期
        /// </summary>
        public int StartDate;
        /// <summary>
        /// 文字的时间
        /// </summary>
        public int StartTime;
        /// <summary>
        /// 文本的宽
        /// </summary>
        public int TextW;
        /// <summary>
        /// 文本的高
        /// </summary>
        public int TextH;
        /// <summary>
        /// 文字的内容
        /// </summary>
        public string Content;
        /// <summary>
        /// 老的文字内容
        /// </summary>
        public string OldContent;

    }

    /// <summary>
    /// Holds the text notes for one security, exchange and period.
    /// </summary>
    public class StockDrawTextData : BaseStockObjData<DrawTextData>
    { }
}
