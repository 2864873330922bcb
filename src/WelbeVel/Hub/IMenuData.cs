/*
 * Contract for types that expose a settable MenuBaseData through MenuData.
 */
namespace WelbeVel.Hub
{
    public interface IMenuData
    {
        MenuBaseData MenuData { get; set; }
    }
}
