/*
 * Drives the fixed-step Farseer simulation from Unity's FixedUpdate and fires ordered per-step
 * hooks that other systems subscribe to. A level state reset stops the world. When the reset
 * completes, the world restarts with a seed-0 random and a zero step count, and it steps only in
 * Drive or Simulate. The world's start and end events toggle running and clear queued step
 * coroutines. Each FixedUpdate may first fast-forward toward fastForwardSteps and then runs speed
 * steps, capped per rendered frame. Each step runs the world, the hook actions, the coroutines,
 * the deferred deletions and a checksum, in that order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;

public class PhysicsSynchronizer : TordeRel.SingletonInitializationBehaviour<PhysicsSynchronizer>
{
	public bool running { get; private set; }

	public int steps { get; private set; }
	/// <summary>
	/// For example, 150 steps at a fixedDeltaTime of 0.02 gives 3 seconds. Because fixedDeltaTime
	/// is read live, changing it also rescales the time of steps already taken.
	/// </summary>
	public float simulatedTime { get { return steps * deltaTime; } }

	/// <summary>
	/// Number of FixedStep calls per permitted FixedUpdate; at 0 no normal stepping happens, but
	/// fast-forward still runs.
	/// </summary>
	public int speed = 1;

	/// <summary>
	/// Compared against the integer step count. FixedUpdate steps in a tight loop until steps
	/// reaches this value, and the per-frame cap does not apply to that loop.
	/// </summary>
	public float fastForwardSteps;

	public int maxFixedUpdatesPerFrame = 3;
	int updatesInFrame;

	/// <summary>
	/// updatesInFrame counts FixedUpdate calls within the frame recorded here; the value -1 makes
	/// the first call reset the count.
	/// </summary>
	int counterFrame = -1;

	public CSAction BeforeWorldStep = new CSAction();
	public CSAction SpawnVehicles = new CSAction();
	public CSAction CreateChecksum = new CSAction();
	public CSAction StepBridge = new CSAction();
	public CSAction StepVehicles = new CSAction();
	public CSAction StepVehicle_Portals = new CSAction();
	public CSAction HandleFixedUpdate = new CSAction();
	public CSAction AfterVehiclesStepped = new CSAction();

	List<FarseerCoroutine> farseerCoroutines = new List<FarseerCoroutine>();

	[System.NonSerialized]
	public bool doStep = true;

	FarseerWorld farseerWorld;
	LevelStateManager levelStateManager;

	[System.NonSerialized]
	public bool paused = false;

	public float deltaTime { get { return Time.fixedDeltaTime; } }

	public System.Random random;

	protected override void Awake () {
		base.Awake();
		// World start and end events are subscribed synchronously here, while the level-state
		// hooks wait in AwakeEx until their service is ready.
		this.farseerWorld = SingletonMonoBehaviour<FarseerWorld>.Instance;
		farseerWorld.OnBeforeSimulationStart += FarseerWorld_OnBeforeSimulationStart;
		farseerWorld.OnSimulationEnd += FarseerWorld_OnSimulationEnd;
	}

	protected override IEnumerable AwakeEx () {
		yield return WaitAll( base.AwakeEx(), GetService( ref levelStateManager ) );
		levelStateManager.OnStateResetComplete += StateResetComplete;
		levelStateManager.AddResetAction( StateReset );
	}

	protected override void OnDestroyEx () {
		base.OnDestroyEx();
		levelStateManager.OnStateResetComplete -= StateResetComplete;
		levelStateManager.RemoveResetAction( StateReset );
	}

	void StateReset ( LS lastState, LS state ) {
		switch ( state ) {
		case LS.Build:
		case LS.Drive:
		case LS.Simulate:
			StopSimulation();
			break;
		}
	}

	/// <summary>
	/// Build restarts the world without stepping, so bodies exist but FixedUpdate returns early;
	/// Drive and Simulate step it.
	/// </summary>
	void StateResetComplete ( LS state ) {
		GlobalEntityInstantiator.DeleteGameObjects();
		switch ( state ) {
		case LS.Build:
			StartSimulationWithoutStepping();
			break;
		case LS.Drive:
		case LS.Simulate:
			StartSimulation();
			break;
		}
	}

	void StartSimulation () {
		doStep = true;
		SeedRandomAndStartSimulation();
	}

	void StartSimulationWithoutStepping () {
		doStep = false;
		SeedRandomAndStartSimulation();
	}

	void SeedRandomAndStartSimulation () {
		// sometimes a GrayWolf Light object is being finalized while a FarseerPhysics.Collider is being finalized. 
		// This results in a crash. Calling GC.Collect() appears to resolve the issue.
		System.GC.Collect();
		// Every start uses seed 0, so each run draws the same random sequence.
		random = new System.Random( 0 );
		steps = 0;
		farseerWorld.StartSimulation();
	}

	void StopSimulation () {
		GlobalEntityInstantiator.DeleteGameObjects();
		farseerWorld.StopSimulation();
		random = null;
	}

	void FarseerWorld_OnBeforeSimulationStart () {
		running = true;
		farseerCoroutines.Clear();
	}

	void FarseerWorld_OnSimulationEnd () {
		running = false;
		farseerCoroutines.Clear();
	}

	void FixedUpdate () {
		// Reasons not to step
		if ( !doStep || paused ) return;
		if ( !running ) return;

		while ( steps < fastForwardSteps ) {
			// Before the first step, pending world changes are processed and an initial checksum
			// is made.
			if ( steps == 0 ) {
				farseerWorld.ProcessChanges();
				FireEvent( CreateChecksum );
			}
			FixedStep();
		}

		// If we haven't stepped in a while, we should skip a couple steps - and try again next frame.
		if ( Time.frameCount > counterFrame ) {
			updatesInFrame = 0;
			counterFrame = Time.frameCount;
		}
		updatesInFrame++;
		if ( updatesInFrame > maxFixedUpdatesPerFrame ) {
			return;
		}

		// Actually do the simulation step
		if ( steps == 0 ) {
			farseerWorld.ProcessChanges();
			FireEvent( CreateChecksum );
		}
		for ( int i = 0; i < speed; i++ ) {
			FixedStep();
		}
	}

	void FixedStep () {
		// Incremented first, so every hook fired below sees the number of the step being run.
		steps++;
		FireEvent( BeforeWorldStep );
		farseerWorld.Step( deltaTime );
		FireEvent( StepBridge );
		FireEvent( StepVehicles );
		FireEvent( StepVehicle_Portals );
		FireEvent( AfterVehiclesStepped );
		FireEvent( HandleFixedUpdate );
		FireEvent( SpawnVehicles );
		InvokeCoroutines();
		GlobalEntityInstantiator.DeleteGameObjects();
		FireEvent( CreateChecksum );
	}

	public void AddFarseerCoroutine ( FarseerCoroutine coroutine ) {
		farseerCoroutines.Add( coroutine );
	}

	void InvokeCoroutines () {
		for ( int i = 0; i < farseerCoroutines.Count; i++ ) {
			FarseerCoroutine c = farseerCoroutines[i];
			// Entries are dropped when m is null, when they are aborted, or when m's game object
			// is inactive in the hierarchy; i-- keeps the index on the element shifted into this
			// slot. Entries that are not running stay queued untouched.
			if ( c.m == null || c.aborted || !c.m.gameObject.activeInHierarchy ) {
				farseerCoroutines.RemoveAt( i );
				i--;
			} else if ( c.running ) {
				// Advances e repeatedly within one step until it yields null or a
				// CustomYieldInstruction whose keepWaiting is true; when e finishes, the entry is
				// removed and aborted.
				while ( c.p == null || !c.p.keepWaiting ) {
					bool finished = !c.e.MoveNext();
					if ( finished ) {
						farseerCoroutines.RemoveAt( i );
						c.Abort();
						i--;
						break;
					} else {
						if ( c.e.Current == null ) {
							c.p = null;
							break;
						}
						// Any other yielded object leaves p null after the error, so the loop
						// immediately advances e again.
						c.p = c.e.Current as CustomYieldInstruction;
						if ( c.p == null )
							Debug.LogError( "Only \"CustomYieldInstructions\" get handled!", this );
					}
				}
			}
		}
	}

	void FireEvent ( System.Action action ) {
		if ( action != null )
			action();
	}

	void FireEvent ( CSAction action ) {
		if ( action != null )
			action.Invoke();
	}

	public void Log ( string s, int step ) {
		if ( steps == step ) {
			Debug.Log( s );
			LogBodies();
		}
	}

	/// <summary>
	/// Each body's UserData is cast to FarseerRigidbody, and any other type throws. The "r"
	/// round-trip format prints floats exactly, so dumps from two runs can be compared value for
	/// value.
	/// </summary>
	public void LogBodies () {
		string log = string.Empty;
		foreach ( var b in SingletonMonoBehaviour<FarseerWorld>.Instance.IterateOverBodies() ) {
			Vector2 pos = b.Position.ToUnityVector();
			float rot = b.Rotation;
			Vector2 vel = b.LinearVelocity.ToUnityVector();
			float angVel = b.AngularVelocity;
			log += b.BodyId + "\t" + ((FarseerRigidbody)b.UserData).name + "   " +
				pos.ToString( "r" ) + "    " +
				rot.ToString( "r" ) + "    " +
				vel.ToString( "r" ) + "    " +
				angVel.ToString( "r" ) + "\n";
		}
		Debug.Log( log );
	}

}
