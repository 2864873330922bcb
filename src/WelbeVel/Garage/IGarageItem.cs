/*
 * Internal contract for garage entries; OnSelect takes a flag and an index.
 */
namespace WelbeVel.Garage
{
    internal interface IGarageItem
    {
        void OnSelect(bool select, int index);
        void OnDeselect();
    }
}
