namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 生成线数据
    /// </summary>
    public class DrawGanLineData : BaseObjData
    {
        /// <summary>
        /// 开始坐标X值
        /// </summary>
        public float SX;
        /// <summary>
        /// 结束坐标X值
        /// </summary>
        public float EX;
        /// <summary>
        /// 开始时间日期
        /// </summary>
        public int StartDate;
        /// <summary>
        /// 开始时间小时
        /// </summary>
        public int StartTime;
        /// <summary>
        /// 结束时间日期
        /// </summary>
        public int EndDate;
        /// <summary>
        /// 结束时间小时
        /// </summary>
        public int EndTime;
        /// <summary>
        /// 开始坐标Y值
        /// </summary>
        public float StartP;
        /// <summary>
        /// 结束坐标Y值
        /// </summary>
        public float EndP;
    }

    /// <summary>
    /// Holds the gan lines drawn for one security, exchange and period.
    /// </summary>
    public class StockDrawGanLineData : BaseStockObjData<DrawGanLineData>
    {
    }
}
