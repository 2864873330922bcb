using System;
using System.Collections.Generic;

namespace WelbeVel.Cloud
{
    /// <summary>
    /// Every operation is asynchronous and reports through its callback. Save and Delete report
    /// success as a bool. Saves are addressed by profile name, which must match across Load, Save
    /// and Delete.
    /// </summary>
    public interface IPlatformCloud
    {
        /// <summary>
        /// Load saved information for current User from the Cloud.
        /// </summary>
        /// <param name="name">Save profile name.</param>
        /// <param name="dataLoaded">The System.Action to run.</param>
        void Load(string name, Action<SaveInfo> dataLoaded);

        /// <summary>
        /// Save information for current User to the Cloud.
        /// </summary>
        /// <param name="dataSaved">The System.Action to run.</param>
        void Save(string name, SaveInfo savedData, Action<bool> dataSaved);

        /// <summary>
        /// Gets the available saves.
        /// </summary>
        /// <param name="availableSaves">The System.Action to run.</param>
        void GetAvailableSaves(Action<List<SaveMeta>> availableSaves);

        /// <summary>
        /// Delete the User's save from the Cloud and Local device
        /// </summary>
        /// <param name="dataDeleted">The System.Acton to run</param>
        void Delete(string name, Action<bool> dataDeleted);
    }
}
