namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 问题标记线的类型
    /// </summary>
    public enum TagLineType
    {
        /// <summary>
        /// Because this is 0, a field that was never assigned reads as ttNone.
        /// </summary>
        ttNone = 0, //未初始化
        ttUpArrow = 1, //上升箭头
        ttDownArrow = 2, //下降箭头
    }
}
