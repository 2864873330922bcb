/*
 * Stores and fetches a SaveInfo in Google Play Games Saved Games under a save name. Load, Save and
 * Delete each first open the save by name, letting the client settle a conflict by keeping the
 * copy with the longest play time, and only then read, commit or delete. GetAvailableSaves lists
 * saves straight from the network. Results arrive later through the callbacks passed in, each
 * routed through Answer.
 */
namespace WelbeVel.Cloud
{
    using System;
    using System.Collections.Generic;
    using WelbeVel.Serialize;
    using GooglePlayGames;
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.BasicApi.SavedGame;

    /// <summary>
    /// Cloud saves through Google Play Games Saved Games: a save is opened by name and holds the
    /// serialized SaveInfo; its played time is kept in the save's metadata. Every call answers
    /// null, false or an empty list when the player is not signed in or the request fails.
    /// </summary>
    public class AndroidCloudSaving : IPlatformCloud
    {
        public AndroidCloudSaving()
        {
        }

        public void Load(string name, Action<SaveInfo> dataLoaded)
        {
            // An empty name answers at once, without any request to the client.
            if (string.IsNullOrEmpty(name))
            {
                Answer(dataLoaded, null);
                return;
            }
            ISavedGameClient client = PlayGamesPlatform.Instance.SavedGame;
            client.OpenWithAutomaticConflictResolution(name, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, (status, game) =>
            {
                if (status != SavedGameRequestStatus.Success)
                {
                    Answer(dataLoaded, null);
                    return;
                }

                client.ReadBinaryData(game, (readStatus, bytes) =>
                {
                    SaveInfo info = null;
                    // Any of these answers null: missing or empty bytes, a failed read, bytes that
                    // do not deserialize, or an object that is not a SaveInfo (the as cast).
                    // Callers therefore cannot tell a blank save from an error.
                    if (readStatus == SavedGameRequestStatus.Success && bytes != null && bytes.Length > 0)
                    {
                        try
                        {
                            info = SerializeHelper.ByteArrayToObject(bytes) as SaveInfo;
                        }
                        catch (Exception)
                        {
                            info = null;
                        }
                    }
                    Answer(dataLoaded, info);
                });
            });
        }

        public void Save(string name, SaveInfo savedData, Action<bool> dataSaved)
        {
            if (string.IsNullOrEmpty(name) || savedData == null)
            {
                Answer(dataSaved, false);
                return;
            }
            ISavedGameClient client = PlayGamesPlatform.Instance.SavedGame;
            client.OpenWithAutomaticConflictResolution(name, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, (status, game) =>
            {
                if (status != SavedGameRequestStatus.Success)
                {
                    Answer(dataSaved, false);
                    return;
                }

                // The played time stored in the metadata is what UseLongestPlaytime compares on
                // later opens, so a copy with a lower TotalTimePlayed can lose a conflict to
                // another copy.
                SavedGameMetadataUpdate update = new SavedGameMetadataUpdate.Builder()
                    .WithUpdatedPlayedTime(savedData.TotalTimePlayed)
                    .WithUpdatedDescription("Saved " + DateTime.Now)
                    .Build();

                client.CommitUpdate(game, update, SerializeHelper.ObjectToByteArray(savedData), (commitStatus, committed) =>
                {
                    // This is true only when the commit reports success; a failed open has already
                    // answered false.
                    Answer(dataSaved, commitStatus == SavedGameRequestStatus.Success);
                });
            });
        }

        public void GetAvailableSaves(Action<List<SaveMeta>> availableSaves)
        {
            // ReadNetworkOnly skips the local cache. On failure the list comes back empty rather
            // than null, so callers can always iterate it.
            PlayGamesPlatform.Instance.SavedGame.FetchAllSavedGames(DataSource.ReadNetworkOnly, (status, games) =>
            {
                List<SaveMeta> saves = new List<SaveMeta>();
                if (status == SavedGameRequestStatus.Success && games != null)
                {
                    foreach (ISavedGameMetadata game in games)
                    {
                        saves.Add(new SaveMeta { Name = game.Filename, TotalPlayedTime = game.TotalTimePlayed });
                    }
                }
                Answer(availableSaves, saves);
            });
        }

        public void Delete(string name, Action<bool> dataDeleted)
        {
            if (string.IsNullOrEmpty(name))
            {
                Answer(dataDeleted, false);
                return;
            }
            ISavedGameClient client = PlayGamesPlatform.Instance.SavedGame;
            client.OpenWithAutomaticConflictResolution(name, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, (status, game) =>
            {
                if (status != SavedGameRequestStatus.Success)
                {
                    Answer(dataDeleted, false);
                    return;
                }
                // Delete takes no callback here, so true means the save opened and the delete was
                // requested, not that the delete was confirmed.
                client.Delete(game);
                Answer(dataDeleted, true);
            });
        }

        /// <summary>
        /// This lets every method accept a null callback; the value is then dropped.
        /// </summary>
        static void Answer<T>(Action<T> callback, T value)
        {
            if (callback != null)
            {
                callback(value);
            }
        }
    }
}
