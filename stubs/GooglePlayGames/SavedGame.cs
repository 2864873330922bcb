// Stand-in for GooglePlayGames.BasicApi.SavedGame (Google Play Games Saved Games): the signed-in player's saves are kept in memory.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        TimeoutError = -1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime,
        UseOriginal,
        UseUnmerged,
        UseManual,
        UseLastKnownGood,
        UseMostRecentlySaved
    }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
        string Description { get; }
        TimeSpan TotalTimePlayed { get; }
        DateTime LastModifiedTimestamp { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        private readonly string description;
        private readonly TimeSpan? playedTime;

        private SavedGameMetadataUpdate(Builder builder)
        {
            description = builder.NewDescription;
            playedTime = builder.NewPlayedTime;
        }

        public bool IsDescriptionUpdated
        {
            get { return description != null; }
        }

        public string UpdatedDescription
        {
            get { return description; }
        }

        public bool IsPlayedTimeUpdated
        {
            get { return playedTime.HasValue; }
        }

        public TimeSpan? UpdatedPlayedTime
        {
            get { return playedTime; }
        }

        /// <summary>
        /// The real builder can also set a PNG cover image, but this stub's builder carries only a
        /// description and a played time.
        /// </summary>
        public struct Builder
        {
            internal string NewDescription;
            internal TimeSpan? NewPlayedTime;

            public Builder WithUpdatedDescription(string description)
            {
                NewDescription = description;
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                NewPlayedTime = newPlayedTime;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate(this);
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback);

        void Delete(ISavedGameMetadata metadata);
    }
}

namespace GooglePlayGames
{
    /// <summary>
    /// Saves of the signed-in player, by file name. Opening a missing save makes an empty one;
    /// only a commit stores data. Every call fails with AuthenticationError when not signed in.
    /// </summary>
    internal class SavedGameClient : ISavedGameClient
    {
        internal class SavedFile
        {
            public byte[] Data = new byte[0];
            public string Description = string.Empty;
            public TimeSpan TotalTimePlayed;
            public DateTime LastModified;
        }

        private class Metadata : ISavedGameMetadata
        {
            public string Owner;
            public bool IsOpen { get; set; }
            public string Filename { get; set; }
            public string Description { get; set; }
            public TimeSpan TotalTimePlayed { get; set; }
            public DateTime LastModifiedTimestamp { get; set; }
        }

        private readonly PlayGamesPlatform platform;

        internal SavedGameClient(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        private static Metadata Describe(string owner, string filename, SavedFile file, bool open)
        {
            return new Metadata
            {
                Owner = owner,
                IsOpen = open,
                Filename = filename,
                Description = file.Description,
                TotalTimePlayed = file.TotalTimePlayed,
                LastModifiedTimestamp = file.LastModified
            };
        }

        /// <summary>
        /// The source and resolutionStrategy arguments are ignored in this stub, which keeps one
        /// version per save and so never has a conflict to resolve; the real client resolves
        /// conflicting versions by the strategy.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            PlayGamesPlatform.PlayerRecord player = platform.SignedIn;
            PlayGamesPlatform.NextFrame(() =>
            {
                if (player == null)
                {
                    callback(SavedGameRequestStatus.AuthenticationError, null);
                    return;
                }
                // Only a null or empty name is rejected here, while the real client also gives
                // BadInputError for names whose characters or length fall outside its allowed
                // filename pattern.
                if (string.IsNullOrEmpty(filename))
                {
                    callback(SavedGameRequestStatus.BadInputError, null);
                    return;
                }
                SavedFile file;
                if (!player.Saves.TryGetValue(filename, out file))
                {
                    file = new SavedFile { LastModified = DateTime.UtcNow };
                    player.Saves[filename] = file;
                }
                callback(SavedGameRequestStatus.Success, Describe(player.Id, filename, file, true));
            });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            SavedFile file;
            SavedGameRequestStatus status = Find(metadata, out file);
            byte[] data = file != null ? (byte[])file.Data.Clone() : null;
            PlayGamesPlatform.NextFrame(() => completedCallback(status, data));
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedFile file;
            SavedGameRequestStatus status = Find(metadata, out file);
            if (file != null)
            {
                file.Data = updatedBinaryData != null ? (byte[])updatedBinaryData.Clone() : new byte[0];
                if (updateForMetadata.IsDescriptionUpdated)
                    file.Description = updateForMetadata.UpdatedDescription;
                if (updateForMetadata.IsPlayedTimeUpdated)
                    file.TotalTimePlayed = updateForMetadata.UpdatedPlayedTime.Value;
                file.LastModified = DateTime.UtcNow;
            }
            ISavedGameMetadata committed = file != null ? Describe(((Metadata)metadata).Owner, metadata.Filename, file, false) : null;
            PlayGamesPlatform.NextFrame(() => callback(status, committed));
        }

        /// <summary>
        /// The source argument is ignored here, while the real client uses it to choose between
        /// cached and network data; listed saves come back with IsOpen false, as in the real
        /// client.
        /// </summary>
        public void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback)
        {
            PlayGamesPlatform.PlayerRecord player = platform.SignedIn;
            PlayGamesPlatform.NextFrame(() =>
            {
                var list = new List<ISavedGameMetadata>();
                if (player == null)
                {
                    callback(SavedGameRequestStatus.AuthenticationError, list);
                    return;
                }
                foreach (var pair in player.Saves)
                    list.Add(Describe(player.Id, pair.Key, pair.Value, false));
                callback(SavedGameRequestStatus.Success, list);
            });
        }

        public void Delete(ISavedGameMetadata metadata)
        {
            SavedFile file;
            if (Find(metadata, out file) == SavedGameRequestStatus.Success)
                platform.SignedIn.Saves.Remove(metadata.Filename);
        }

        /// <summary>The open save behind metadata handed out to the signed-in player.</summary>
        private SavedGameRequestStatus Find(ISavedGameMetadata metadata, out SavedFile file)
        {
            file = null;
            PlayGamesPlatform.PlayerRecord player = platform.SignedIn;
            if (player == null)
                return SavedGameRequestStatus.AuthenticationError;
            var own = metadata as Metadata;
            if (own == null || own.Owner != player.Id || !own.IsOpen || !player.Saves.TryGetValue(own.Filename, out file))
                return SavedGameRequestStatus.BadInputError;
            return SavedGameRequestStatus.Success;
        }
    }
}
