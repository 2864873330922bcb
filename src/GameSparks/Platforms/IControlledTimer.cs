/*
 * Extends IGameSparksTimer with an Update that the caller drives with tick counts.
 */
namespace GameSparks.Platforms
{
	#region IControlledTimer

	public interface IControlledTimer : IGameSparksTimer
	{
		void Update(long ticks);
	}

	#endregion

}
