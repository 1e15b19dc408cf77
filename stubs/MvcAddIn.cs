// Stand-in for the client framework's MVC view of an add-in control (BRITEZA.RENRILIN.MVC.AddIn.ControlView).
namespace BRITEZA.RENRILIN.MVC.AddIn
{
    /// <summary>The view that the framework's MVC wraps around an add-in control.</summary>
    public class ControlView
    {
    }
}
