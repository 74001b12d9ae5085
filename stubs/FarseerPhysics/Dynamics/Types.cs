// Stand-in for the Farseer physics engine's small types (FarseerPhysics.Dynamics): Category, BodyType, ReturnBool, FixtureProxy and the event delegates.
using System;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics.Contacts;

namespace FarseerPhysics.Dynamics
{
    // Collision category bits: a fixture collides with another when each one's CollidesWith holds a bit of the other's categories.
    [Flags]
    public enum Category
    {
        None = 0,
        All = int.MaxValue
    }

    public enum BodyType
    {
        Static = 0,
        Kinematic = 1,
        Dynamic = 2
    }

    // Passed by reference through multicast handlers, so any handler can turn a contact off by setting false.
    public struct ReturnBool
    {
        public bool value;
    }

    // One child of a fixture as the broad phase sees it.
    public struct FixtureProxy
    {
        public AABB AABB;
        public int ChildIndex;
        public Fixture Fixture;
        public int ProxyId;
    }

    public delegate void OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact, ref ReturnBool enabled);

    public delegate void OnSeparationEventHandler(Fixture fixtureA, Fixture fixtureB);

    public delegate void AfterCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact, ContactVelocityConstraint impulse);

    public delegate void BeforeCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, ref ReturnBool enabled);

    public delegate void OnTriggerEventHandler(Fixture connectedFixture, Fixture otherFixture, Contact contact);

    public delegate void CollisionFilterDelegate(Fixture fixtureA, Fixture fixtureB, ref ReturnBool enabled);

    public delegate void BeginContactDelegate(Contact contact, ref ReturnBool enabled);

    public delegate void EndContactDelegate(Contact contact);

    public delegate void PreSolveDelegate(Contact contact, ref Manifold oldManifold);

    public delegate void PostSolveDelegate(Contact contact, ContactVelocityConstraint impulse);

    public delegate void BroadphaseDelegate(ref FixtureProxy proxyA, ref FixtureProxy proxyB);
}
