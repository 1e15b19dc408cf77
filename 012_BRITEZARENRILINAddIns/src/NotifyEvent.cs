/*
 * Callback signature for notifications that carry only the sender, with no event arguments.
 */
namespace BRITEZA.RENRILIN.AddIns
{
    public delegate void NotifyEvent(object sender);
}
