/*
 * Disposable contract that reports internet connectivity as a single bool.
 */
namespace WelbeVel.Services.Api
{
    public interface IInternetConnectivity : System.IDisposable
    {
        bool HasInternetConnectivity();
    }
}
