/*
 * Adds a bounds-checked lookup of the exchange, security id and period of one drawing group in
 * FData.
 */
using BRITEZA.RENRILIN.Entity;

namespace BRITEZA.RENRILIN.AddIns
{
    public partial class TBaseDrawObject<T, TT>
    {
        /// <summary>
        /// 第pos组画线所属的交易所、证券代码和周期；pos超出范围时返回false
        /// </summary>
        public bool GetInnerIDAtPos(int pos, out ExchangeType exchange, out string id, out DataPeriods periods)
        {
            if (pos < 0 || pos >= FData.Count)
            {
                // On failure the outs are None, null and Day; Day is also a real period, so
                // callers must test the return value.
                exchange = ExchangeType.None;
                id = null;
                periods = DataPeriods.Day;
                return false;
            }
            exchange = FData[pos].SecurityExchange;
            id = FData[pos].SecurityID;
            periods = FData[pos].Periods;
            return true;
        }
    }
}
