// Stand-in for the Farseer physics engine's World (FarseerPhysics.Dynamics): bodies, joints, contacts, stepping and ray casts.
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    // No impulse or joint solver: bodies move by their own velocities and pass through each other; contacts only raise events.
    public class World
    {
        public Vector2 Gravity;

        private int _nextBodyId;
        private readonly List<Body> _stepBodies = new List<Body>();

        public World(Vector2 gravity)
        {
            Gravity = gravity;
            BodyList = new List<Body>();
            JointList = new List<Joint>();
            ContactManager = new ContactManager(this);
        }

        // In creation order.
        public List<Body> BodyList { get; private set; }

        public List<Joint> JointList { get; private set; }

        public ContactManager ContactManager { get; private set; }

        internal int AddBody(Body body)
        {
            BodyList.Add(body);
            return _nextBodyId++;
        }

        internal void RemoveBody(Body body)
        {
            BodyList.Remove(body);
            for (int i = body.Joints.Count - 1; i >= 0; i--)
            {
                RemoveJoint(body.Joints[i]);
            }
            ContactManager.DestroyContacts(body, null);
        }

        // Joined bodies do not collide with each other.
        public void AddJoint(Joint joint)
        {
            if (JointList.Contains(joint))
            {
                return;
            }
            JointList.Add(joint);
            joint.BodyA.Joints.Add(joint);
            joint.BodyB.Joints.Add(joint);
        }

        public void RemoveJoint(Joint joint)
        {
            if (!JointList.Remove(joint))
            {
                return;
            }
            joint.BodyA.Joints.Remove(joint);
            joint.BodyB.Joints.Remove(joint);
        }

        // Bodies, fixtures and joints are added and removed at once, so no change is left waiting.
        public void ProcessChanges()
        {
        }

        // Updates the contacts and raises their events, moves the bodies, reports the touching contacts, then clears the forces.
        public void Step(float dt)
        {
            ContactManager.Collide();
            _stepBodies.Clear();
            _stepBodies.AddRange(BodyList);
            for (int i = 0; i < _stepBodies.Count; i++)
            {
                _stepBodies[i].Advance(dt, Gravity);
            }
            ContactManager.ReportAfterCollision();
            for (int i = 0; i < _stepBodies.Count; i++)
            {
                _stepBodies[i].ClearForces();
            }
        }

        // The callback gets fixture, point, normal and fraction of each hit and answers -1 to skip it, 0 to stop,
        // a fraction to clip the ray there, or 1 to go on unclipped. A ray starting inside a shape does not hit it.
        public void RayCast(Func<Fixture, Vector2, Vector2, float, float> callback, Vector2 point1, Vector2 point2)
        {
            RayCastInput input = new RayCastInput();
            input.Point1 = point1;
            input.Point2 = point2;
            input.MaxFraction = 1f;
            for (int i = 0; i < BodyList.Count; i++)
            {
                List<Fixture> fixtures = BodyList[i].FixtureList;
                for (int j = 0; j < fixtures.Count; j++)
                {
                    Fixture fixture = fixtures[j];
                    for (int child = 0; child < fixture.Shape.ChildCount; child++)
                    {
                        Vector2 end = point1 + input.MaxFraction * (point2 - point1);
                        AABB segment = new AABB(new Vector2(Math.Min(point1.X, end.X), Math.Min(point1.Y, end.Y)), new Vector2(Math.Max(point1.X, end.X), Math.Max(point1.Y, end.Y)));
                        AABB box;
                        fixture.GetAABB(out box, child);
                        RayCastOutput output;
                        if (!AABB.TestOverlap(ref segment, ref box) || !fixture.RayCast(out output, ref input, child))
                        {
                            continue;
                        }
                        float fraction = output.Fraction;
                        float value = callback(fixture, (1f - fraction) * point1 + fraction * point2, output.Normal, fraction);
                        if (value == 0f)
                        {
                            return;
                        }
                        if (value > 0f)
                        {
                            input.MaxFraction = value;
                        }
                    }
                }
            }
        }
    }
}
