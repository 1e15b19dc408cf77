/*
 * Callback signature that hands an AnalysisLineMode value to its handler for setting a drawing
 * mode.
 */
namespace BRITEZA.RENRILIN.AddIns
{
    public delegate void SetCenterDrawingMode(AnalysisLineMode mode);
}
