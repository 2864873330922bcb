/*
 * Like IServerTime, but the callback receives a DateTime and a bool instead of a string.
 */
using System;

namespace WelbeVel.Services.Api
{
    public interface IServerTimeChecker : System.IDisposable
    {
        void GetServerTime(Action<DateTime, bool> callback);
    }
}
