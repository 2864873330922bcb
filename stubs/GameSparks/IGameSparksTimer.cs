// Stand-in for GameSparks.Platforms.IGameSparksTimer (GameSparks SDK timer interface), base of src's IControlledTimer.
namespace GameSparks.Platforms
{
    public interface IGameSparksTimer
    {
    }
}
