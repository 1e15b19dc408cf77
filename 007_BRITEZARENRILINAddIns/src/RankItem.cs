/*
 * Holds one ranked security: its code, its last price and the value the ranking is ordered by. All
 * three are set once in the constructor and are only read afterward.
 */
namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 排名中的一个证券：代码、最新价和排名所依的数值（单位见 RankDiagram 的显示）。
    /// </summary>
    public class RankItem
    {
        /// <summary>
        /// RankPanel fills this from a 12-byte UTF-16 field with trailing NULs trimmed, so it holds
        /// at most six characters.
        /// </summary>
        private string stockId;
        private float lastPx;
        private float value;

        public RankItem(string stockId, float lastPx, float value)
        {
            this.stockId = stockId;
            this.lastPx = lastPx;
            this.value = value;
        }

        public string StockId
        {
            get { return stockId; }
        }

        public float LastPx
        {
            get { return lastPx; }
        }

        public float Value
        {
            get { return value; }
        }
    }
}
