/*
 * Chart periods stored in one byte: the calendar periods take values 1 to 4, and the M-prefixed
 * periods take 5 to 9.
 */
namespace BRITEZA.RENRILIN.AddIns
{
    public enum KLineDataPeriods : byte
    {
        Day = 1,
        Week = 2,
        Month = 3,
        Year = 4,

        M5 = 5,
        M10 = 6,
        M15 = 7,
        M30 = 8,
        M60 = 9
    }
}
