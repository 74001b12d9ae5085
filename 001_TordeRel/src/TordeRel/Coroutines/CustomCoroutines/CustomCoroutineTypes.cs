/*
 * Coroutine contracts: IYield and ISync expose a state and raise StateChanged. The enums supply
 * those states, each defaulting to None or Unknown, plus the sync modes.
 */
using System;

namespace TordeRel.Coroutines.CustomCoroutines
{
	public interface ICustomCoroutineBehaviour
	{
		event Action<ICustomCoroutineBehaviour> OnDisabled;
	}

	public interface ISync
	{
		SyncState SyncState { get; }
		event Action<SyncState> StateChanged;
	}

	public interface IYield
	{
		YieldState State { get; }
		event Action<IYield> StateChanged;
	}

	public enum SyncMode
	{
		None,
		Auto,
		Mine,
		Theirs,
		Force,
		Sequential
	}

	public enum SyncState
	{
		Unknown,
		Sync,
		Done,
		Error
	}

	public enum YieldState
	{
		None,
		Yielding,
		Done,
		Error
	}
}
