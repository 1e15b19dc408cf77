/*
 * Maps each of the twelve RankType values to the title shown for that ranking. The field is static
 * readonly, so the dictionary reference is fixed but its entries can still be changed. A RankType
 * left out of the map has no title here.
 */
using System.Collections.Generic;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 各排名的标题。
    /// </summary>
    static class RankConst
    {
        public static readonly Dictionary<RankType, string> RankingTypeList = new Dictionary<RankType, string>
        {
            { RankType.TopRise, "涨幅榜" },
            { RankType.TopCapital, "成交额" },
            { RankType.TopVolChange, "成交量" },
            { RankType.TopFall, "跌幅榜" },
            { RankType.TopSwing, "振幅榜" },
            { RankType.TopHandRate, "换手" },
            { RankType.Top5MinRise, "涨速5分" },
            { RankType.LastDeal, "最近成交" },
            { RankType.TopOrderDiff, "委比" },
            { RankType.Top5MinFall, "跌速5分" },
            { RankType.TopDealPrice, "成交均价" },
            { RankType.LastOrderDiff, "近期委比" },
        };
    }
}
