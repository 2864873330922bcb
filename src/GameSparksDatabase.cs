/*
 * Reads and writes player save data on the GameSparks backend by sending LogEventRequests with
 * event keys, and with paths and values as attributes. Query sends one or more paths and hands the
 * first entry of the response's "data" list to a callback. Each typed Load*Value pair wraps Query
 * and has a second overload that pulls the typed value out of a GSData already received, using a
 * default when it is missing. Load returns the whole "data" list, and the SaveValue overloads send
 * one update request each. Results arrive only through callbacks, and errors are only logged.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using DaldeRio.Networking;
using UnityEngine;

public class GameSparksDatabase
{
    /// <summary>
    /// Event keys choose which server event handles the request; PATHKEY and VALUEKEY are the
    /// attribute names under which the path and value are sent.
    /// </summary>
    private const string SAVEDATAKEY = "SAVEDATA_UPDATE";
    private const string QUERYKEY = "SAVEDATA_QUERY";
    private const string LOADKEY = "SAVEDATA_LOAD";

    private const string PATHKEY = "PATH";
    private const string VALUEKEY = "VAL";

    #region Query One Value

    public static void Query(string path, Action<GSData> callback)
    {
        // The response lambda captures this variable, and it stays null when the "data" list is
        // empty.
        GSData query = null;
        new LogEventRequest().SetEventKey(QUERYKEY).SetEventAttribute(PATHKEY, path)
            .Send(response =>
            {
                if (response.HasErrors)
                {
                    Debug.Log(
                        "Error loading Player Data: " +
                        response.Errors.JSON
                    );
                }
                else
                {
                    var queries = response.ScriptData.GetGSDataList("data");
                    // Only the first entry is used and any further entries are ignored; for
                    // example, three returned entries still yield one callback with entry 0.
                    if (queries.Count > 0)
                        query = queries[0];

                    // On an error response or an empty result the callback is not invoked at all,
                    // so callers receive nothing in those cases.
                    if (query != null && callback != null)
                    {
                        callback(query);
                    }
                    if (NetworkGameHandler.debug > 0)
                        Debug.Log("Received Player Data: " + response.ScriptData.JSON);
                }
            });
    }

    #endregion

    #region Query Multiple Values

    /// <summary>
    /// Follows the same flow as the single-path overload, except that it writes no debug log on
    /// success.
    /// </summary>
    public static void Query(string[] paths, Action<GSData> callback)
    {
        GSData query = null;
        var request = new LogEventRequest().SetEventKey(QUERYKEY);

        // Every path is sent in one list; the answer holds the values of all of them.
        request.SetEventAttribute(PATHKEY, new List<string>(paths));

        request.Send(response =>
        {
            if (response.HasErrors)
            {
                Debug.Log(
                    "Error loading Player Data: " +
                    response.Errors.JSON
                );
            }
            else
            {
                var queries = response.ScriptData.GetGSDataList("data");
                if (queries.Count > 0)
                    query = queries[0];

                if (query != null && callback != null)
                {
                    callback(query);
                }
            }
        });
    }

    #endregion

    #region Save/Load

    /// <summary>
    /// Hands the callback the whole "data" list, unlike Query, which picks the first entry; on an
    /// error the callback is not called.
    /// </summary>
    public static void Load(Action<List<GSData>> callback)
    {
        new LogEventRequest().SetEventKey(LOADKEY).Send(
            response =>
            {
                if (response.HasErrors)
                {
                    Debug.Log(
                        "Error loading Player Data: " +
                        response.Errors.JSON
                    );
                }
                else
                {
                    if (NetworkGameHandler.debug > 0)
                        Debug.Log("Received Player Data");
                    callback(response.ScriptData.GetGSDataList("data"));
                }
            }
        );
    }

    #endregion

    #region Query String Value

    /// <summary>
    /// Runs Query and converts its result with the GSData overload below, so the callback fires
    /// only when Query delivers data.
    /// </summary>
    public static void LoadStringValue(string path, Action<string> callback)
    {
        Query(path, data => { callback(LoadStringValue(path, data)); });
    }

    public static string LoadStringValue(string path, GSData query)
    {
        // A missing path yields an empty string rather than null.
        return query.GetString(path) ?? string.Empty;
    }

    #endregion

    #region Query Float Value

    public static void LoadFloatValue(string path, Action<float> callback)
    {
        Query(path,
            data =>
            {
                callback(LoadFloatValue(path, data));
                return;
            });
    }

    public static float LoadFloatValue(string path, GSData query)
    {
        float? r = query.GetFloat(path);

        // A missing value becomes 0, so a path absent from the data gives 0.0f, the same result as
        // a stored zero.
        return r != null ? (float)r : 0.0f;
    }

    #endregion

    #region Query Int Value

    public static void LoadIntValue(string path, Action<int> callback)
    {
        Query(path,
            data =>
            {
                callback(LoadIntValue(path, data));
                return;
            });
    }

    public static int LoadIntValue(string path, GSData query)
    {
        int? r = query.GetInt(path);

        // As with floats, an absent int reads as 0.
        return r != null ? (int)r : 0;
    }

    #endregion

    #region Query Long Value

    public static void LoadLongValue(string path, Action<long> callback)
    {
        Query(path,
            data =>
            {
                callback(LoadLongValue(path, data));
                return;
            });
    }

    public static long LoadLongValue(string path, GSData query)
    {
        long? r = query.GetLong(path);

        return r != null ? (long)r : 0L;
    }

    #endregion

    #region Query List<string> Values

    public static void LoadStringListValue(string path, Action<List<string>> callback)
    {
        Query(path,
            data =>
            {
                callback(LoadStringListValue(path, data));
                return;
            });
    }

    public static List<string> LoadStringListValue(string path, GSData query)
    {
        // A missing list comes back as a new empty list, so callers can iterate over it without
        // checking for null.
        return query.GetStringList(path) ?? new List<string>();
    }

    #endregion

    #region Query List<int> Values

    public static void LoadIntListValue(string path, Action<List<int>> callback)
    {
        Query(path,
            data =>
            {
                callback(LoadIntListValue(path, data));
                return;
            });
    }

    public static List<int> LoadIntListValue(string path, GSData query)
    {
        return query.GetIntList(path) ?? new List<int>();
    }

    #endregion

    #region Query List<Long> Values

    public static void LoadLongListValue(string path, Action<List<long>> callback)
    {
        Query(path,
            data =>
            {
                callback(LoadLongListValue(path, data));
                return;
            });
    }

    public static List<long> LoadLongListValue(string path, GSData query)
    {
        return query.GetLongList(path) ?? new List<long>();
    }

    #endregion

    #region Save

    private static LogEventRequest SaveValue(string path)
    {
        // Builds the part that every save shares: the update event key plus the path. The public
        // overloads add the value under VALUEKEY and send the request; the cast lets them keep
        // chaining on a LogEventRequest.
        return (LogEventRequest)new LogEventRequest().SetEventKey(SAVEDATAKEY).SetEventAttribute(PATHKEY, path);
    }

    // Helper methods for saving single values with the specified type
    public static void SaveValue(string path, float value)
    {
        // The caller gets no signal of success or failure; a failure shows up only in Response's
        // log.
        SaveValue(path).SetEventAttribute(VALUEKEY, value).Send(Response);
    }

    public static void SaveValue(string path, string value)
    {
        SaveValue(path).SetEventAttribute(VALUEKEY, value).Send(Response);
    }

    public static void SaveValue(string path, int value)
    {
        SaveValue(path).SetEventAttribute(VALUEKEY, value).Send(Response);
    }

    public static void SaveValue(string path, long value)
    {
        SaveValue(path).SetEventAttribute(VALUEKEY, value).Send(Response);
    }

    // Helper methods for saving List<T> values
    public static void SaveValue(string path, List<string> value)
    {
        SaveValue(path).SetEventAttribute(VALUEKEY, value).Send(Response);
    }

    public static void SaveValue(string path, List<int> value)
    {
        SaveValue(path).SetEventAttribute(VALUEKEY, value).Send(Response);
    }

    public static void SaveValue(string path, List<long> value)
    {
        SaveValue(path).SetEventAttribute(VALUEKEY, value).Send(Response);
    }

    // Called when we get a LogEventResponse for a save
    private static void Response(LogEventResponse response)
    {
        // The same handler serves every SaveValue overload. Success is silent and only errors are
        // logged.
        if (response.HasErrors)
        {
            Debug.Log(
                "Error saving/loading Player Data: " +
                response.Errors.JSON
            );
        }
    }
    #endregion
}
