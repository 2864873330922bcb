/*
 * Disposable contract that reads a Stream and returns its response as a string.
 */
using System.IO;

namespace WelbeVel.Services.Api
{
    public interface IStreamResponse : System.IDisposable
    {
        string GetResponse(Stream stream);
    }
}
