/*! \file
 * This file contains interfaces
 */
namespace FluffyUnderware.DevTools
{
    public interface IDTSingleton
    {
        void MergeDoubleLoaded(IDTSingleton newInstance);
    }

    public interface IPoolable
    {
        /// <summary>
        /// Both hooks take no arguments and return nothing, so any state they reset must live on
        /// the implementer.
        /// </summary>
        void OnBeforePush();
        void OnAfterPop();
    }

    public interface IDTGroupParsingAttribute
    {
        string Path { get; }
    }
}
