// Stand-in for the formula engine's common types (BRITEZA.IndexCenterCore.Common).
namespace BRITEZA.IndexCenterCore.Common
{
    public enum MarketType
    {
        SHSE, SZSE,
    }

    /// <summary>A security as the engine's tools name it: market and code.</summary>
    public class StockInfo
    {
        public MarketType MarketType;
        public string StockCode;
    }
}
