/*
 * Disposable contract that delivers a DateTime and a string to a callback.
 */
namespace WelbeVel.Services.Api
{
    public interface IServerTime : System.IDisposable
    {
        void GetServerTime(System.Action<System.DateTime, string> callback);
    }
}
