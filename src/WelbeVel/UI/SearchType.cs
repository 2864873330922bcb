/*
 * Search modes: None at 0, or a search by type, tag or name.
 */
namespace WelbeVel.UI
{
    public enum SearchType
    {
        None,
        ByType,
        ByTag,
        ByName
    }
}
