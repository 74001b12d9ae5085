/*
 * Attaches a Debug.Log handler to the fixture, contact-manager and body collision events reachable
 * from this object's FarseerRigidbody, so each callback prints its own name when the engine raises
 * it. All subscriptions are made once in Awake. The handlers ignore their arguments and leave any
 * ReturnBool they receive by reference unchanged, so they report contacts without altering how the
 * engine resolves them.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using UnityEngine;

public class FarseerLogContactEvents : MonoBehaviour {

	void Awake() {

		// Requires a FarseerRigidbody on this object and an existing FarseerWorld, because reading
		// body runs its lazy Initialize and gives null when no world is present.
		FarseerRigidbody frb = GetComponent<FarseerRigidbody>();

		//Fixture Events
		frb.body.FixtureList[0].AfterCollision += new AfterCollisionEventHandler(OnFixtureAfterCollision);
		// Only the first fixture in the body's list is hooked, so events on any further fixtures
		// of the same body are not logged by these four handlers.
		frb.body.FixtureList[0].BeforeCollision += new BeforeCollisionEventHandler(OnFixtureBeforeCollision);
		frb.body.FixtureList[0].OnCollision += new OnCollisionEventHandler(OnFixtureOnCollision);
		frb.body.FixtureList[0].OnSeparation += new OnSeparationEventHandler(OnFixtureOnSeparation);

		//ContactManager Events
		frb.body._world.ContactManager.BeginContact += new BeginContactDelegate(OnContactManagerBeginContact);
		// These events belong to the world's shared ContactManager, so they log contacts between
		// any bodies in the world, not only this one, and each instance of this component adds
		// another full set.
		frb.body._world.ContactManager.ContactFilter += new CollisionFilterDelegate(OnContactManagerContactFilter);
		frb.body._world.ContactManager.EndContact += new EndContactDelegate(OnContactManagerEndContact);
		frb.body._world.ContactManager.OnBroadphaseCollision += new BroadphaseDelegate(OnContactManagerOnBroadphaseCollision);
		frb.body._world.ContactManager.PostSolve += new PostSolveDelegate(OnContactManagerPostSolve);
		frb.body._world.ContactManager.PreSolve += new PreSolveDelegate(OnContactManagerPreSolve);

        // The body-level events are subscribed separately from the first-fixture events above.
        frb.body.OnCollision += OnBodyOnCollision;
        frb.body.OnSeparation += OnBodyOnSeparation;
	}

    private void OnBodyOnSeparation(Fixture fixtureA, Fixture fixtureB)
    {
        Debug.Log("OnBodyOnSeparation");
    }

    private void OnBodyOnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact, ref ReturnBool enabled)
    {
        Debug.Log("OnBodyOnCollision");
    }

    void OnContactManagerPreSolve(Contact contact, ref FarseerPhysics.Collision.Manifold oldManifold) {
		Debug.Log("OnContactManagerPreSolve");
	}

	void OnContactManagerBeginContact(Contact contact, ref ReturnBool enabled) {
		Debug.Log("OnContactManagerBeginContact");
	}

	void OnContactManagerPostSolve(Contact contact, ContactVelocityConstraint impulse) {
		Debug.Log("OnContactManagerPostSolve");
	}

	void OnContactManagerOnBroadphaseCollision(ref FixtureProxy proxyA, ref FixtureProxy proxyB) {
        Debug.Log("OnContactManagerOnBroadphaseCollision");
	}

	void OnContactManagerContactFilter(Fixture fixtureA, Fixture fixtureB, ref ReturnBool enabled) {
		Debug.Log("OnContactManagerContactFilter");
	}

	void OnContactManagerEndContact(Contact contact) {
		Debug.Log("OnContactManagerEndContact");
	}

	void OnFixtureAfterCollision(Fixture fixtureA, Fixture fixtureB, Contact contact, ContactVelocityConstraint impulse) {
		Debug.Log("OnFixtureAfterCollision");
	}

	void OnFixtureBeforeCollision(Fixture fixtureA, Fixture fixtureB, ref ReturnBool enabled) {
		Debug.Log("OnFixtureBeforeCollision");
	}

	void OnFixtureOnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact, ref ReturnBool enabled) {
        Debug.Log("OnFixtureOnCollision");
	}

	void OnFixtureOnSeparation(Fixture fixtureA, Fixture fixtureB) {
        Debug.Log("OnFixtureOnSeparation");
	}
}
