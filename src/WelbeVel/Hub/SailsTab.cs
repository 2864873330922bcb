/*
 * Sail settings reuse the flag unlock levels, prices and lookup.
 */
namespace WelbeVel.Hub
{
    using UnityEngine;

    public class SailsTab : FlagsTab
    {
    }
}
