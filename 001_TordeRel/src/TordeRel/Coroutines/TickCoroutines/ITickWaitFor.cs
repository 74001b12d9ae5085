/*
 * A wait condition advanced by Tick with elapsed time and checked through Finished.
 */
namespace TordeRel.Coroutines.TickCoroutines
{
	public interface ITickWaitFor
	{
		void Tick(float deltaTime);
		bool Finished { get; }
	}
}
