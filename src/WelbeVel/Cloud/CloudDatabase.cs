namespace WelbeVel.Cloud
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GooglePlayGames.BasicApi;
    using UnityEngine;
    using WelbeVel.Common.Utility;

    /// <summary>
    /// Cloud database.
    /// </summary>
    public class CloudDatabase : Singleton<CloudDatabase>
    {
        public GameObject CloudSavingDisabledWarning;
        public GameObject Saving;

        /// <summary>
        /// Gets a value indicating whether this instance has loaded.
        /// </summary>
        /// <value><c>true</c> if this instance has loaded; otherwise, <c>false</c>.</value>
        public bool HasLoaded
        {
            get
            {
                // True as soon as any save data exists, including data created locally by SetData,
                // not only after a cloud load.
                return this.currentData != null;
            }
        }

        /// <summary>
        /// Gets or sets the on data loaded.
        /// </summary>
        /// <value>The on data loaded.</value>
        public static Action OnDataLoaded = null;

        /// <summary>
        /// Gets or sets the data saved.
        /// </summary>
        /// <value>The data saved.</value>
        public static Action<bool> DataSaved;

        /// <summary>
        /// Gets or sets the cloud data.
        /// </summary>
        /// <value>The cloud data.</value>
        protected IPlatformCloud cloudData
        {
            get
            {
                // Created lazily so static methods work even if Ini has not run, though Save still
                // refuses until initialized is set.
                if (this.cd == null)
                {
                    cd = new AndroidCloudSaving();     
                }
                return this.cd;
            }
            set
            {
                this.cd = value;
            }
        }

        /// <summary>
        /// The intialized.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// The cd.
        /// </summary>
        private IPlatformCloud cd;

        /// <summary>
        /// The currently loaded save information.
        /// </summary>
        protected SaveInfo currentData;

        /// <summary>
        /// The saved success.
        /// </summary>
        protected bool savedSuccess;

        /// <summary>
        /// The saving.
        /// </summary>
        private static bool saving;

        /// <summary>
        /// The has loaded.
        /// </summary>
        private static bool hasLoaded;

        /// <summary>
        /// The load complete.
        /// </summary>
        private bool loadComplete;

        /// <summary>
        /// The loading.
        /// </summary>
        private static bool loading;

        /// <summary>
        /// The load time.
        /// </summary>
        private static float loadTime;

        /// <summary>
        /// realtimeSinceStartup at the last save.
        /// </summary>
        private float lastSaveRealtime;

        /// <summary>
        /// Releases the current data.
        /// </summary>
        ~CloudDatabase()
        {
            this.currentData = null;
        }

        /// <summary>
        /// Ini this instance.
        /// </summary>
        protected override void Ini()
        {
            this.cloudData = new AndroidCloudSaving();

            this.initialized = true;

            Load();
        }

        /// <summary>
        /// Will override the current save data if there is newer save data available for download in the cloud.
        /// </summary>
        public static void OverrideCurrentSaveData(string name, System.Action<bool> dataLoaded = null)
        {
            // Make sure the player never forfets the playtime (just to make extra sure).
            SaveInfo oldSaveInfo = Singleton<CloudDatabase>.Instance.currentData;

            TimeSpan TotalTimePlayed = Singleton<CloudDatabase>.Instance.currentData.TotalTimePlayed;
            
            Debug.Log("Override current save called");
            Singleton<CloudDatabase>.Instance.cloudData.Load(name, (cloudSaveInfo) =>
            {
                if (cloudSaveInfo != null)
                {
                    Singleton<CloudDatabase>.Instance.currentData = cloudSaveInfo;
                    // The played time captured before loading is added to the cloud value.
                    Singleton<CloudDatabase>.Instance.currentData.TotalTimePlayed += TotalTimePlayed;
                    // Save adds the session's realtimeSinceStartup on top, and it returns at once
                    // if a save is already running or no load has finished.
                    CloudDatabase.Save();
                    
                    if (OnDataLoaded != null)
                    {
                        OnDataLoaded();
                    }

                    if (dataLoaded != null)
                    {
                        dataLoaded(true);
                    }
                }
                else if (dataLoaded != null)
                {
                    dataLoaded(false);
                }
            });
        }

        /// <summary>
        /// Will manually scan the cloud for new save data 
        /// </summary>
        /// <param name="callBack">Receives the name of the newer save.</param>
        public static void CheckForNewSaveData(Action<string> callBack)
        {
            bool foundNewSave = false;
            string saveName = string.Empty;
            TimeSpan bestTotalTimePlayed = new TimeSpan();
            Singleton<CloudDatabase>.Instance.cloudData.GetAvailableSaves((availableSaves) => 
            {
                foreach (SaveMeta saveMeta in availableSaves)
                {
                    // Picks the save with the most played time that also beats the current data.
                    // Example: current 5 h, saves of 6 h and 8 h gives the 8 h one.
                    if(saveMeta.TotalPlayedTime > Singleton<CloudDatabase>.Instance.currentData.TotalTimePlayed && saveMeta.TotalPlayedTime > bestTotalTimePlayed)
                    {
                        foundNewSave = true;
                        saveName = saveMeta.Name;
                        bestTotalTimePlayed = saveMeta.TotalPlayedTime;
                    }
                }

                if (foundNewSave && callBack != null)
                {
                    callBack(saveName);
                }
            });
        }

        public static bool IsSaving
        {
            get
            {
                return saving;
            }
        }

        /// <summary>
        /// Saves the data into the cloud and in the memory.
        /// </summary>
        /// <param name="Saved">If set to <c>true</c> saved.</param>
        public static void Save(Action<bool> Saved = null)
        {
            // Requires Ini to have run; the lazy cloudData getter alone is not enough.
            if (Singleton<CloudDatabase>.Instance == null || !Singleton<CloudDatabase>.Instance.initialized)
            {
                Debug.LogError("Cloud database instance is null");
                return;
            }

            if (Singleton<CloudDatabase>.Instance.currentData == null)
            {
                Debug.LogWarning("Current data is empty, call the Load() function first?");
                return;
            }

            // Only one save at a time, and none before a load finished with an authenticated user,
            // so progress is never uploaded over cloud data that was not read.
            if (saving || !CloudDatabase.hasLoaded)
            {
                return;
            }

            saving = true;

            var currentSave = Singleton<CloudDatabase>.Instance.currentData;
            // Adds only the time since the last save of this session.
            currentSave.TotalTimePlayed = currentSave.TotalTimePlayed.Add(TimeSpan.FromSeconds(Time.realtimeSinceStartup - Singleton<CloudDatabase>.Instance.lastSaveRealtime));
            Singleton<CloudDatabase>.Instance.lastSaveRealtime = Time.realtimeSinceStartup;
            currentSave.DeviceIdentifier = vg_interstitial.UniqueIdentifier;
            currentSave.Count++;

            if (Saved != null)
            {
                // Callers' handlers pile up on the static event until OnDataSaved fires and clears
                // them.
                DataSaved += Saved;
            }

            if (Singleton<CloudDatabase>.Instance.Saving != null)
            {
                Singleton<CloudDatabase>.Instance.Saving.SetActive(true);
            }

            if (Singleton<CloudDatabase>.Instance.cloudData == null)
            {
                Debug.LogError("Cloud data is null!");
                // Returning here leaves saving set to true and the Saving indicator on, so every
                // later Save is skipped.
                return;
            }

            Singleton<CloudDatabase>.Instance.cloudData.Save(vg_interstitial.UniqueIdentifier, currentSave, (Success) =>
            {
                Singleton<CloudDatabase>.Instance.savedSuccess = Success;
                Singleton<CloudDatabase>.Instance.OnDataSaved();

                if (Singleton<CloudDatabase>.Instance.Saving != null)
                {
                    Singleton<CloudDatabase>.Instance.Saving.SetActive(false);
                }

                // Cleared only inside the completion callback, so a platform that never answers
                // blocks all later saves.
                saving = false;
                Debug.Log("===================Saved data to cloud " + Success + "====================");
            });
        }

        /// <summary>
        /// Raises the data saved event.
        /// </summary>
        protected void OnDataSaved()
        {
            if (DataSaved != null)
            {
                DataSaved(this.savedSuccess);
                // Subscribers are dropped after each save, so a handler added once in Awake fires
                // only for the next save.
                DataSaved = null; // Destroy the event link.
            }
        }

        /// <summary>
        /// Gets a value indicating whether the database has loaded from the cloud or not.
        /// </summary>
        /// <value><c>true</c> if load complete; otherwise, <c>false</c>.</value>
        public bool LoadComplete
        {
            get
            {
                return this.loadComplete;
            }
        }

        /// <summary>
        /// Loads the complete database from either the cloud or the locally stored playerpreferences.
        /// </summary>
        /// <param name="loadOnlyCloud">If set to <c>true</c> load only cloud.</param>
        public static void Load(bool loadOnlyCloud = false)
        {
            if (CloudDatabase.saving)
            {
                return;
            }

            // A load in progress blocks new loads for 10 seconds of game time; after that another
            // load may start even if the first never returned.
            if (CloudDatabase.loading && CloudDatabase.loadTime + 10f > Time.time)
            {
                return;
            }

            CloudDatabase.loading = true;
            CloudDatabase.loadTime = Time.time;

            if (Singleton<CloudDatabase>.Instance.Saving != null)
            {
                Singleton<CloudDatabase>.Instance.Saving.SetActive(true);
            }

            if (string.IsNullOrEmpty(vg_interstitial.UniqueIdentifier))
            {
                Debug.Log("vg_interstitial UniqueIdentfier has not been set yet!");

                // Removed first, so the retry is subscribed once however often this branch runs.
                vg_interstitial.OnUniqueIdentifierSet -= RetryLoad;
                vg_interstitial.OnUniqueIdentifierSet += RetryLoad;
            }

            if (!UnityEngine.Social.localUser.authenticated)
            {
                Debug.Log("Social user not authenticated, aborting Cloud load");

                if (OnDataLoaded != null)
                {
                    OnDataLoaded();
                }

                if (Singleton<CloudDatabase>.Instance.Saving != null)
                {
                    Singleton<CloudDatabase>.Instance.Saving.SetActive(false);
                }

                CloudDatabase.loading = false;
                return;
            }

            Debug.Log("Database Load called");
            Singleton<CloudDatabase>.Instance.cloudData.Load(vg_interstitial.UniqueIdentifier, (cloudSaveInfo) =>
            {
                Debug.Log("Database Load executed");
                // A null result (failed or no save) keeps the data already held.
                if (cloudSaveInfo != null)
                {
                    Singleton<CloudDatabase>.Instance.currentData = cloudSaveInfo;
                }
                Singleton<CloudDatabase>.Instance.loadComplete = cloudSaveInfo != null;

                if (OnDataLoaded != null)
                {
                    OnDataLoaded();
                }

                if (Singleton<CloudDatabase>.Instance.Saving != null)
                {
                    Singleton<CloudDatabase>.Instance.Saving.SetActive(false);
                }

                bool authed = UnityEngine.Social.localUser.authenticated;
                // hasLoaded only turns true for an authenticated user, which keeps Save disabled
                // for players who are not signed in.
                if (authed)
                {
                    CloudDatabase.hasLoaded = true;
                }

                CloudDatabase.loading = false;
                Debug.Log("=================== On Cloud Data Loaded: " + (cloudSaveInfo != null) + " and localUsers authenticated: " + authed + "  ====================");
            });
        }

        static void RetryLoad()
        {
            Load();
        }

        /// <summary>
        /// Gets the time passed since the start of the game.
        /// </summary>
        /// <returns>The time passed since the start of the game in seconds.</returns>
        public static double GetTimePlayedInSeconds()
        {
            if (Singleton<CloudDatabase>.Instance.currentData != null)
            {
                return Singleton<CloudDatabase>.Instance.currentData.TotalTimePlayed.TotalSeconds;
            }

            // -1 marks "no data loaded" and is never a valid play time.
            return -1;
        }

        /// <summary>
        /// Sets the time played. You shouldn't use this function ony for tweaking data!
        /// </summary>
        /// <param name="seconds">Seconds.</param>
        public static void SetTimePlayed(double seconds)
        {
            // Throws when nothing is loaded, since currentData is not null-checked.
            Singleton<CloudDatabase>.Instance.currentData.TotalTimePlayed = TimeSpan.FromSeconds(seconds);
        }

        /// <summary>
        /// Compares the play time with local data and will return the best save data possible.
        /// </summary>
        /// <returns><c>true</c>, if total play time is overwritten, <c>false</c> otherwise.</returns>
        /// <param name="remote">Remote.</param>
        /// <param name="local">Local.</param>
        /// <param name="upToDateData">Up to date data.</param>
        protected virtual bool ComparePlayTimeWithLocalData(WelbeVel.Cloud.SaveInfo remote, WelbeVel.Cloud.SaveInfo local, out WelbeVel.Cloud.SaveInfo upToDateData)
        {
            var savedInfo = new List<WelbeVel.Cloud.SaveInfo>();

            savedInfo.Add(remote);
            savedInfo.Add(local);
            savedInfo.Add(this.currentData);

            WelbeVel.Cloud.SaveInfo correctSaveInfo = null;
            int position = -1;
            TimeSpan TotalPlayedTime = new TimeSpan();
            // Keeps the entry with the strictly largest play time; on ties the earlier entry wins,
            // so remote beats local and current.
            for (int i = 0; i < savedInfo.Count; i++)
            {
                if (savedInfo[i] == null)
                {
                    continue;
                }

                if (savedInfo[i].TotalTimePlayed > TotalPlayedTime)
                {
                    TotalPlayedTime = savedInfo[i].TotalTimePlayed;
                    correctSaveInfo = savedInfo[i];
                    position = i;
                }
            }

            // When every entry is null or has zero play time, a new empty SaveInfo is returned
            // instead of null.
            upToDateData = correctSaveInfo ?? new WelbeVel.Cloud.SaveInfo();

            // Returns true whenever remote was not chosen, including when nothing qualified and
            // position stays -1.
            return position != 0;
        }

        /// <summary>
        /// Deletes the key if it has it otherwise does nothing.
        /// </summary>
        /// <param name="key">Key.</param>
        public static void DeleteKey(string key)
        {
            // if there is no loaded info there will also be no sense in removing some records.
            if (Singleton<CloudDatabase>.Instance.currentData != null)
            {
                Singleton<CloudDatabase>.Instance.currentData.Savedata.Remove(key);
            }
        }

        /// <summary>
        /// Deletes everything stored in the game data from local and cloud.
        /// </summary>
        /// <param name="deleted">Deleted.</param>
        public static void DeleteGameData(System.Action<bool> deleted = null)
        {
            if (Singleton<CloudDatabase>.Instance.currentData != null)
            {
                // Only the local dictionary is cleared; play time and count in the save stay as
                // they are.
                Singleton<CloudDatabase>.Instance.currentData.Savedata.Clear();
            }
            else
            {
                Singleton<CloudDatabase>.Instance.currentData = new SaveInfo();
            }

            if (Singleton<CloudDatabase>.Instance.cloudData != null)
            {
                // The callback reports the cloud delete result only; local data is already cleared
                // regardless.
                Singleton<CloudDatabase>.Instance.cloudData.Delete(vg_interstitial.UniqueIdentifier, (succeeded) =>
                {
                    Debug.Log("Deleted save data: " + succeeded);
                    if (deleted != null)
                    {
                        deleted(succeeded);
                    }
                });    
            }
            else if (deleted != null)
            {
                deleted(false);
            }
        }

        /// <summary>
        /// Gets what data is saved in the cloud.
        /// </summary>
        /// <param name="availableSaves">Available saves.</param>
        public static void GetAvailableSaves(System.Action<List<SaveMeta>> availableSaves)
        {
            if (Singleton<CloudDatabase>.Instance.cloudData != null)
            {
                Singleton<CloudDatabase>.Instance.cloudData.GetAvailableSaves(availableSaves);
            }
            else if (availableSaves != null)
            {
                availableSaves(new List<SaveMeta>());
            }
        }

        #region Getters and Setters

        /// <summary>
        /// Sets the float.
        /// </summary>
        /// <returns><c>true</c>, if float was set, <c>false</c> otherwise.</returns>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public static void SetFloat(string key, float value)
        {
            CloudDatabase.SetData(key, BitConverter.GetBytes(value), DataType.Float);
        }

        /// <summary>
        /// Sets the long.
        /// </summary>
        /// <returns><c>true</c>, if long was set, <c>false</c> otherwise.</returns>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public static void SetLong(string key, long value)
        {
            // Stored as 8 bytes with the Int tag; GetInt reads only the first 4, so it gives the
            // low half of the long on little-endian devices.
            CloudDatabase.SetData(key, BitConverter.GetBytes(value), DataType.Int);
        }

        /// <summary>
        /// Sets the int.
        /// </summary>
        /// <returns><c>true</c>, if int was set, <c>false</c> otherwise.</returns>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public static void SetInt(string key, int value)
        {
            // Stored as 4 bytes with the Int tag; GetLong reading this key needs 8 bytes, throws
            // and so returns its default.
            CloudDatabase.SetData(key, BitConverter.GetBytes(value), DataType.Int);
        }

        /// <summary>
        /// Sets the string.
        /// </summary>
        /// <returns><c>true</c>, if string was set, <c>false</c> otherwise.</returns>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public static void SetString(string key, string value)
        {
            // ASCII turns non-ASCII characters into '?', so such text does not come back
            // unchanged; null is stored as empty.
            CloudDatabase.SetData(key, System.Text.Encoding.ASCII.GetBytes(value ?? string.Empty), DataType.String);
        }

        /// <summary>
        /// Sets the object.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public static void SetObject(string key, object value)
        {
            CloudDatabase.SetData(key, WelbeVel.Serialize.SerializeHelper.ObjectToByteArray(value), DataType.Object);
        }

        /// <summary>
        /// Sets the bool.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public static void SetBool(string key, bool value)
        {
            CloudDatabase.SetData(key, new byte[] { Convert.ToByte(value) }, DataType.Boolean);
        }

        /// <summary>
        /// Sets the byte array.
        /// </summary>
        /// <returns><c>true</c>, if byte array was set, <c>false</c> otherwise.</returns>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public static void SetByteArray(string key, byte[] value)
        {
            CloudDatabase.SetData(key, value, DataType.ByteArray);
        }

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <returns><c>true</c>, if data was set, <c>false</c> otherwise.</returns>
        /// <param name="key">Key.</param>
        /// <param name="Value">Value.</param>
        /// <param name="DataType">Data type.</param>
        protected static void SetData(string key, byte[] Value, DataType DataType)
        {
            // Writing before a load creates fresh data, which a later Load that finds a save
            // replaces.
            if (Singleton<CloudDatabase>.Instance.currentData == null)
            {
                Singleton<CloudDatabase>.Instance.currentData = new SaveInfo();
            }

            if (Singleton<CloudDatabase>.Instance.currentData.Savedata == null)
            {
                Singleton<CloudDatabase>.Instance.currentData.Savedata = new Dictionary<string, DataInfo>();
            }

            if (Singleton<CloudDatabase>.Instance.currentData.Savedata.ContainsKey(key))
            {
                // The entry is changed in place, so DataInfo must be a reference type for this to
                // stick.
                var data = Singleton<CloudDatabase>.Instance.currentData.Savedata[key];

                data.DataType = DataType;
                data.value = Value;
            }
            else
            {
                var data = new DataInfo();

                data.value = Value;
                data.DataType = DataType;

                Singleton<CloudDatabase>.Instance.currentData.Savedata.Add(key, data);
            }
        }
        
        /// <summary>
        /// Gets an object.
        /// </summary>
        /// <param name="key">Key.</param>
        public static object GetObject(string key)
        {
            try
            {
                // Every failure, including no loaded data or a broken payload, is turned into
                // null.
                if (Singleton<CloudDatabase>.Instance.currentData.Savedata.ContainsKey(key))
                {
                    var data = Singleton<CloudDatabase>.Instance.currentData.Savedata[key];
                    if (data.DataType == DataType.Object)
                    {
                        return WelbeVel.Serialize.SerializeHelper.ByteArrayToObject(data.value);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the object.
        /// </summary>
        /// <returns>The object.</returns>
        /// <param name="key">Key.</param>
        public static T GetObject<T>(string key) where T : class
        {
            // The cast throws when the stored object is of another type; only a missing or
            // non-object entry gives null.
            return (T)CloudDatabase.GetObject(key);
        }

        /// <summary>
        /// Gets the float.
        /// </summary>
        /// <returns>The float.</returns>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public static float GetFloat(string key, float defaultValue)
        {
            try
            {
                DataInfo data;
                if (Singleton<CloudDatabase>.Instance.currentData.Savedata.TryGetValue(key, out data))
                {
                    if (data.DataType == DataType.Float)
                    {
                        return System.BitConverter.ToSingle(data.value, 0);
                    }
                    else
                    {
                        return defaultValue;
                    }
                }

                return defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets the long.
        /// </summary>
        /// <returns>The long.</returns>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public static long GetLong(string key, long defaultValue)
        {
            try
            {
                DataInfo data;
                if (Singleton<CloudDatabase>.Instance.currentData.Savedata.TryGetValue(key, out data))
                {
                    if (data.DataType == DataType.Int)
                    {
                        return System.BitConverter.ToInt64(data.value, 0);
                    }
                    else
                    {
                        return defaultValue;
                    }
                }

                return defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets the int.
        /// </summary>
        /// <returns>The int.</returns>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public static int GetInt(string key, int defaultValue, bool debug = false)
        {
            try
            {
                DataInfo data;
                if (Singleton<CloudDatabase>.Instance.currentData.Savedata.TryGetValue(key, out data))
                {
                    if (data.DataType == DataType.Int)
                    {
                        if (debug)
                        {
                            Debug.Log("Returning: " + key + " with value: " + System.BitConverter.ToInt32(data.value, 0));
                        }
                        return System.BitConverter.ToInt32(data.value, 0);
                    }
                    else
                    {
                        if (debug)
                        {
                            Debug.Log("Cannot find: " + key + ", setting to defaultvalue: " + defaultValue);
                        }
                        return defaultValue;
                    }
                }
                else
                {
                    if (debug)
                    {
                        Debug.Log("Cannot find: " + key + ", setting to defaultvalue: " + defaultValue);
                    }
                    return defaultValue;
                }
            }
            catch
            {
                if (debug)
                {
                    Debug.Log("Cannot find: " + key + ", setting to defaultvalue: " + defaultValue);
                }
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets the string.
        /// </summary>
        /// <returns>The string.</returns>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public static string GetString(string key, string defaultValue)
        {
            try
            {
                DataInfo data;
                if (Singleton<CloudDatabase>.Instance.currentData.Savedata.TryGetValue(key, out data))
                {
                    if (data.DataType == DataType.String)
                    {
                        return System.Text.Encoding.ASCII.GetString(data.value);
                    }
                    else
                    {
                        return defaultValue;
                    }
                }
                else
                {
                    return defaultValue;
                }
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets the bool.
        /// </summary>
        /// <returns>The bool.</returns>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public static bool GetBool(string key, bool defaultValue = false)
        {
            try
            {
                DataInfo data;
                if (Singleton<CloudDatabase>.Instance.currentData.Savedata.TryGetValue(key, out data))
                {
                    if (data.DataType == DataType.Boolean)
                    {
                        // Any non-zero first byte reads as true; an empty array throws and falls
                        // back to the default.
                        return Convert.ToBoolean(data.value[0]);
                    }
                    else
                    {
                        return defaultValue;
                    }
                }
                else
                {
                    return defaultValue;
                }
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets the byte array.
        /// </summary>
        /// <returns>The byte array.</returns>
        /// <param name="key">Key.</param>
        public static byte[] GetByteArray(string key)
        {
            // Unlike the other getters this has no try block, so it throws when nothing is loaded.
            DataInfo data;
            if (Singleton<CloudDatabase>.Instance.currentData.Savedata.TryGetValue(key, out data))
            {
                if (data.DataType == DataType.ByteArray)
                {
                    // Returns the stored array itself, so changing it changes the save data.
                    return data.value;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Clear the specified key.
        /// </summary>
        /// <returns><c>true</c>, if key was removed, <c>false</c> otherwise.</returns>
        /// <param name="key">Key.</param>
        public static bool Clear(string key)
        {
            // Clear, ClearAll and ContainsKey throw when no data is loaded, because only Savedata
            // is null-checked.
            if (Singleton<CloudDatabase>.Instance.currentData.Savedata != null)
            {
                return Singleton<CloudDatabase>.Instance.currentData.Savedata.Remove(key);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Clears everything stored in the save data.
        /// </summary>
        public static void ClearAll()
        {
            if (Singleton<CloudDatabase>.Instance.currentData.Savedata != null)
            {
                Singleton<CloudDatabase>.Instance.currentData.Savedata.Clear();
            }
        }

        /// <summary>
        /// Contains the specified key.
        /// </summary>
        /// <param name="key">Key.</param>
        public static bool ContainsKey(string key)
        {
            if (Singleton<CloudDatabase>.Instance.currentData.Savedata != null)
            {
                return Singleton<CloudDatabase>.Instance.currentData.Savedata.ContainsKey(key);
            }
            else
            {
                return false;
            }
        }

        #endregion
    }
}
