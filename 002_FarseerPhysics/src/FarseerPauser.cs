/*
 * Mirrors the Pauser service's pause state onto the PhysicsSynchronizer. Once both services are
 * resolved, each change reported by the pauser sets or clears the synchronizer's paused flag, and
 * destroying this component always clears it.
 */
using TordeRel;
using System.Collections;

public class FarseerPauser : InitializationBehaviour
{
	Pauser pauser;
	PhysicsSynchronizer physicsSynchronizer;

	protected override IEnumerable AwakeEx ()
	{
		yield return WaitAll (
			base.AwakeEx (), 
			GetService (ref pauser), 
			GetService (ref physicsSynchronizer));
	}

	protected override void OnServiceChanged ()
	{
		base.OnServiceChanged ();

		if (HasChanged (pauser))
		{
			if (pauser.isPaused)
				physicsSynchronizer.paused = true;
			else UnPause ();
		}
	}

	protected override void OnDestroyEx ()
	{
		// Clearing the flag here means physics does not stay paused after this component goes
		// away.
		UnPause ();
		base.OnDestroyEx ();
	}

	void UnPause ()
	{
		physicsSynchronizer.paused = false;
	}
}
