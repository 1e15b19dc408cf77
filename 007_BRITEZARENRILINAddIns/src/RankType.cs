namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// Numeric values are used as one-based indices into the rank array and the grid, so they must
    /// stay 1..12 with no gaps.
    /// </summary>
    public enum RankType
    {
       //涨幅榜	1
        TopRise = 1,
       //成交额	2
        TopCapital = 2,
       //成交量	3
        TopVolChange = 3,
       //振幅榜	5
        TopSwing = 5,
       //跌幅榜	4
        TopFall = 4,
       //换手	6
        TopHandRate = 6,
       //涨速5分	7
        Top5MinRise = 7,
       //最近成交	8
        LastDeal = 8,
       //委比	9
        TopOrderDiff = 9,
       //总成交price已成交额/成交方量，只对指数
        TopDealPrice = 11,
       //跌速5分 10
        Top5MinFall = 10,
       //近期委比
        LastOrderDiff = 12,
    }
}
