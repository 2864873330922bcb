// Stand-in for the GooglePlayGames.Native namespace and the Android-only plugin types src/GooglePlayGames/Definitions.cs names (type only).
namespace GooglePlayGames.Native
{
}

#if UNITY_ANDROID
namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
    }
}

namespace GooglePlayGames
{
    public interface TokenClient
    {
    }
}
#endif
