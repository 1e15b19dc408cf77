// Stand-in for the client's formula engine facade (BRITEZA.RENRILIN.Client.Common.Logic): its start.
namespace BRITEZA.RENRILIN.Client.Common
{
    public static partial class Logic
    {
        /// <summary>Starts the engine before a tool opens; the stand-in's data (stubs/data) is read on demand, so there is nothing to start.</summary>
        public static void Init()
        {
        }
    }
}
