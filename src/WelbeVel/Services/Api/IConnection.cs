/*
 * Disposable connection whose bool-returning Connect hands a NetworkStream to a callback, with
 * failures described by Error.
 */
using System.Net.Sockets;

namespace WelbeVel.Services.Api
{
    public interface IConnection : System.IDisposable
    {
        string Error { get; }

        bool Connect(System.Action<NetworkStream> callback);
    }
}
