/*
 * Disposable contract that returns a string for a given resource string.
 */
namespace WelbeVel.Services.Api
{
    public interface IHTML : System.IDisposable
    {
        string GetHTML(string resource);
    }
}
