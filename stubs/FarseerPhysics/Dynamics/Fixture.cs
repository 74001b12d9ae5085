// Stand-in for the Farseer physics engine's Fixture (FarseerPhysics.Dynamics): a shape attached to a body, with its collision filter and events.
using System;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public class Fixture
    {
        public OnCollisionEventHandler OnCollision;
        public OnSeparationEventHandler OnSeparation;
        public AfterCollisionEventHandler AfterCollision;
        public BeforeCollisionEventHandler BeforeCollision;
        // Raised on both fixtures of a contact that has just begun to touch, after the OnCollision handlers of both.
        public Action<Contact> PreSolveNewContact;

        internal Fixture(Body body, Shape shape, object userData)
        {
            Body = body;
            Shape = shape;
            UserData = userData;
        }

        // Null once the fixture or its body has been disposed.
        public Body Body { get; internal set; }

        public Shape Shape { get; private set; }

        public object UserData { get; set; }

        public bool IsSensor { get; set; }

        public float Friction { get; set; }

        public float Restitution { get; set; }

        public Category CollisionCategories { get; set; } = (Category)1;

        public Category CollidesWith { get; set; } = Category.All;

        // Removes the fixture from its body, ending its contacts.
        public void Dispose()
        {
            if (Body != null)
            {
                Body.DestroyFixture(this);
            }
        }

        public void GetAABB(out AABB aabb, int childIndex)
        {
            Shape.ComputeAABB(out aabb, ref Body._xf, childIndex);
        }

        public bool TestPoint(ref Vector2 point)
        {
            return Shape.TestPoint(ref Body._xf, ref point);
        }

        public bool RayCast(out RayCastOutput output, ref RayCastInput input, int childIndex)
        {
            return Shape.RayCast(out output, ref input, ref Body._xf, childIndex);
        }

        // Each fixture's mask must hold a category bit of the other.
        internal static bool ShouldCollide(Fixture fixtureA, Fixture fixtureB)
        {
            return (fixtureA.CollidesWith & fixtureB.CollisionCategories) != Category.None &&
                   (fixtureA.CollisionCategories & fixtureB.CollidesWith) != Category.None;
        }
    }
}
