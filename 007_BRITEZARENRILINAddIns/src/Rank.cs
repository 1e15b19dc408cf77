/*
 * Holds one ranking: its RankType and its securities, first place first. The constructor keeps the
 * array passed in rather than a copy, so later writes to that array show through Items.
 */
namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 一个排名：排名类型与其证券，排名第一的在前。
    /// </summary>
    public class Rank
    {
        private RankType rankingType;
        private RankItem[] items;

        public Rank(RankType rankingType, RankItem[] items)
        {
            this.rankingType = rankingType;
            this.items = items;
        }

        public RankType RankingType
        {
            get { return rankingType; }
        }

        public RankItem[] Items
        {
            get { return items; }
        }
    }
}
