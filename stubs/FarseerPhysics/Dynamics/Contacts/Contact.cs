// Stand-in for the Farseer physics engine's Contact (FarseerPhysics.Dynamics.Contacts): two fixture children whose boxes overlap, and their manifold.
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Contacts
{
    public partial class Contact
    {
        public Manifold Manifold;

        internal int ChildIndexA;
        internal int ChildIndexB;
        internal bool Destroyed;
        internal int Stamp;
        private ContactVelocityConstraint _velocityConstraint;

        internal Contact(Fixture fixtureA, int childIndexA, Fixture fixtureB, int childIndexB)
        {
            FixtureA = fixtureA;
            ChildIndexA = childIndexA;
            FixtureB = fixtureB;
            ChildIndexB = childIndexB;
        }

        public Fixture FixtureA { get; private set; }

        public Fixture FixtureB { get; private set; }

        public bool Enabled { get; set; }

        public bool IsTouching { get; internal set; }

        // Normal from A to B and the contact points, in world space, halfway between the two surfaces.
        public void GetWorldManifold(out Vector2 normal, out FixedArray2<Vector2> points)
        {
            normal = Vector2.Zero;
            points = new FixedArray2<Vector2>();
            Body bodyA = FixtureA.Body;
            Body bodyB = FixtureB.Body;
            if (Manifold.PointCount == 0 || bodyA == null || bodyB == null)
            {
                return;
            }
            float radiusA = FixtureA.Shape.Radius;
            float radiusB = FixtureB.Shape.Radius;
            if (Manifold.Type == ManifoldType.Circles)
            {
                Vector2 pointA = MathUtils.Mul(ref bodyA._xf, Manifold.LocalPoint);
                Vector2 pointB = MathUtils.Mul(ref bodyB._xf, Manifold.Points[0].LocalPoint);
                normal = new Vector2(1f, 0f);
                if ((pointB - pointA).LengthSquared() > Settings.Epsilon * Settings.Epsilon)
                {
                    normal = pointB - pointA;
                    normal.Normalize();
                }
                points[0] = 0.5f * (pointA + radiusA * normal + pointB - radiusB * normal);
                return;
            }
            // The face belongs to A for FaceA and to B for FaceB; the points belong to the other body.
            bool faceA = Manifold.Type == ManifoldType.FaceA;
            Body faceBody = faceA ? bodyA : bodyB;
            Body pointBody = faceA ? bodyB : bodyA;
            float faceRadius = faceA ? radiusA : radiusB;
            float pointRadius = faceA ? radiusB : radiusA;
            normal = MathUtils.Mul(faceBody._xf.q, Manifold.LocalNormal);
            Vector2 planePoint = MathUtils.Mul(ref faceBody._xf, Manifold.LocalPoint);
            for (int i = 0; i < Manifold.PointCount; i++)
            {
                Vector2 clipPoint = MathUtils.Mul(ref pointBody._xf, Manifold.Points[i].LocalPoint);
                Vector2 onFace = clipPoint + (faceRadius - Vector2.Dot(clipPoint - planePoint, normal)) * normal;
                Vector2 onPoint = clipPoint - pointRadius * normal;
                points[i] = 0.5f * (onFace + onPoint);
            }
            if (!faceA)
            {
                normal = -normal;
            }
        }

        // Begin-touch runs the OnCollision handlers of both fixtures and bodies with one shared ReturnBool, then BeginContact and
        // PreSolveNewContact on both fixtures. A contact turned off does not count as touching, so the handlers run again next step.
        internal void Update(ContactManager contactManager)
        {
            Manifold oldManifold = Manifold;
            bool wasTouching = IsTouching;
            Body bodyA = FixtureA.Body;
            Body bodyB = FixtureB.Body;
            // Sensor contacts get a full manifold here and touch only when it has points, unlike
            // Farseer, which tests sensor shapes for overlap and leaves their manifold empty.
            FarseerPhysics.Collision.Collision.Collide(out Manifold, FixtureA.Shape, ChildIndexA, ref bodyA._xf, FixtureB.Shape, ChildIndexB, ref bodyB._xf);
            // No impulses are carried over from oldManifold, unlike Farseer, which copies the
            // normal and tangent impulses of points whose ids match.
            bool touching = Manifold.PointCount > 0;
            Enabled = true;
            if (touching && !wasTouching)
            {
                ReturnBool enabled = new ReturnBool();
                enabled.value = true;
                if (FixtureA.OnCollision != null)
                {
                    FixtureA.OnCollision(FixtureA, FixtureB, this, ref enabled);
                }
                if (FixtureB.OnCollision != null)
                {
                    FixtureB.OnCollision(FixtureB, FixtureA, this, ref enabled);
                }
                if (bodyA.OnCollision != null)
                {
                    bodyA.OnCollision(FixtureA, FixtureB, this, ref enabled);
                }
                if (bodyB.OnCollision != null)
                {
                    bodyB.OnCollision(FixtureB, FixtureA, this, ref enabled);
                }
                if (enabled.value && contactManager.BeginContact != null)
                {
                    contactManager.BeginContact(this, ref enabled);
                }
                if (FixtureA.PreSolveNewContact != null)
                {
                    FixtureA.PreSolveNewContact(this);
                }
                if (FixtureB.PreSolveNewContact != null)
                {
                    FixtureB.PreSolveNewContact(this);
                }
                if (Destroyed)
                {
                    return;
                }
                Enabled = enabled.value;
                IsTouching = enabled.value;
            }
            else if (!touching && wasTouching)
            {
                IsTouching = false;
                RaiseSeparation(contactManager);
            }
            // PreSolve runs for sensor contacts too, unlike Farseer, which skips sensors.
            if (IsTouching && !Destroyed && contactManager.PreSolve != null)
            {
                contactManager.PreSolve(this, ref oldManifold);
            }
        }

        internal void RaiseSeparation(ContactManager contactManager)
        {
            if (FixtureA.OnSeparation != null)
            {
                FixtureA.OnSeparation(FixtureA, FixtureB);
            }
            if (FixtureB.OnSeparation != null)
            {
                FixtureB.OnSeparation(FixtureB, FixtureA);
            }
            if (FixtureA.Body != null && FixtureA.Body.OnSeparation != null)
            {
                FixtureA.Body.OnSeparation(FixtureA, FixtureB);
            }
            if (FixtureB.Body != null && FixtureB.Body.OnSeparation != null)
            {
                FixtureB.Body.OnSeparation(FixtureB, FixtureA);
            }
            if (contactManager.EndContact != null)
            {
                contactManager.EndContact(this);
            }
        }

        // Normal and points from the world manifold, the effective normal mass at each point, and zero impulses.
        internal void ReportAfterCollision(ContactManager contactManager)
        {
            if (_velocityConstraint == null)
            {
                _velocityConstraint = new ContactVelocityConstraint();
            }
            ContactVelocityConstraint constraint = _velocityConstraint;
            Body bodyA = FixtureA.Body;
            Body bodyB = FixtureB.Body;
            Vector2 normal;
            FixedArray2<Vector2> points;
            GetWorldManifold(out normal, out points);
            constraint.normal = normal;
            constraint.pointCount = Manifold.PointCount;
            for (int i = 0; i < constraint.pointCount; i++)
            {
                float rnA = MathUtils.Cross(points[i] - bodyA.WorldCenter, normal);
                float rnB = MathUtils.Cross(points[i] - bodyB.WorldCenter, normal);
                float k = bodyA.InvMass + bodyB.InvMass + bodyA.InvI * rnA * rnA + bodyB.InvI * rnB * rnB;
                constraint.points[i].normalMass = k > 0f ? 1f / k : 0f;
                constraint.points[i].normalImpulse = 0f;
            }
            if (FixtureA.AfterCollision != null)
            {
                FixtureA.AfterCollision(FixtureA, FixtureB, this, constraint);
            }
            if (FixtureB.AfterCollision != null)
            {
                FixtureB.AfterCollision(FixtureB, FixtureA, this, constraint);
            }
            if (contactManager.PostSolve != null)
            {
                contactManager.PostSolve(this, constraint);
            }
        }
    }
}
