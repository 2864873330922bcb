/*
 * Declares Curvy generator contracts: resource loaders that create and destroy components for a
 * module, collections exposing their count and items, and modules answering slot data requests,
 * with path requests adding length and closed state.
 */
using UnityEngine;
namespace FluffyUnderware.Curvy.Generator
{
    public interface ICGResourceLoader
    {
        Component Create( CGModule module, string context );
        void Destroy( CGModule module, Component obj, string context, bool kill );
    }

    public interface ICGResourceCollection
    {
        int Count { get; }
        Component[] ItemsArray { get; }
    }

    public interface IOnRequestProcessing
    {
        /// <summary>
        /// requests is a params array, so callers may pass zero or more parameters.
        /// </summary>
        CGData[] OnSlotDataRequest( CGModuleInputSlot requestedBy, CGModuleOutputSlot requestedSlot, params CGDataRequestParameter[] requests );
    }

    public interface IOnRequestPath : IOnRequestProcessing
    {
        float PathLength { get; }

        bool PathIsClosed { get; }
    }

    /// <summary>
    /// Defines an external reference input
    /// </summary>
    public interface IExternalInput
    {
        bool SupportsIPE { get; }
    }
}
