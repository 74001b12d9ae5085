// Stand-in for the Farseer physics engine's Body (FarseerPhysics.Dynamics): a rigid body with pose, velocities, mass and fixtures.
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public class Body
    {
        internal World _world;
        internal Transform _xf;
        internal Sweep _sweep;
        internal readonly List<Joint> Joints = new List<Joint>();
        internal bool IsDisposed;

        private BodyType _bodyType;
        private float _mass;
        private float _invMass;
        // Rotational inertia about the centre of mass.
        private float _inertia;
        private float _invI;
        private Vector2 _linearVelocity;
        private float _angularVelocity;
        private Vector2 _force;
        private float _torque;
        private bool _awake = true;
        private bool _sleepingAllowed = true;

        public OnCollisionEventHandler OnCollision;
        public OnSeparationEventHandler OnSeparation;

        // The body joins the world at once.
        public Body(World world, Vector2 position, float rotation, BodyType bodyType, object userData)
        {
            _world = world;
            _bodyType = bodyType;
            UserData = userData;
            FixtureList = new List<Fixture>();
            SetTransform(ref position, rotation);
            ResetMassData();
            BodyId = world.AddBody(this);
        }

        public int BodyId { get; private set; }

        public object UserData { get; set; }

        public List<Fixture> FixtureList { get; private set; }

        public float LinearDamping { get; set; }

        public float AngularDamping { get; set; }

        public bool IgnoreGravity { get; set; }

        internal float InvMass
        {
            get { return _invMass; }
        }

        internal float InvI
        {
            get { return _invI; }
        }

        public Vector2 Position
        {
            get { return _xf.p; }
            set { SetTransform(ref value, _sweep.A); }
        }

        // Radians, counter-clockwise.
        public float Rotation
        {
            get { return _sweep.A; }
            set
            {
                Vector2 position = _xf.p;
                SetTransform(ref position, value);
            }
        }

        public void SetTransform(ref Vector2 position, float rotation)
        {
            _xf.Set(position, rotation);
            _sweep.C = MathUtils.Mul(ref _xf, _sweep.LocalCenter);
            _sweep.C0 = _sweep.C;
            _sweep.A = rotation;
            _sweep.A0 = rotation;
        }

        public void GetTransform(out Transform transform)
        {
            transform = _xf;
        }

        public Vector2 GetLocalPoint(Vector2 worldPoint)
        {
            return MathUtils.MulT(ref _xf, worldPoint);
        }

        internal Vector2 GetWorldPoint(Vector2 localPoint)
        {
            return MathUtils.Mul(ref _xf, localPoint);
        }

        public Vector2 GetWorldVector(Vector2 localVector)
        {
            return MathUtils.Mul(_xf.q, localVector);
        }

        internal Vector2 GetLocalVector(Vector2 worldVector)
        {
            return MathUtils.MulT(_xf.q, worldVector);
        }

        public Vector2 LinearVelocity
        {
            get { return _linearVelocity; }
            set
            {
                if (_bodyType == BodyType.Static)
                {
                    return;
                }
                if (value.LengthSquared() > 0f)
                {
                    Awake = true;
                }
                _linearVelocity = value;
            }
        }

        // Radians per second.
        public float AngularVelocity
        {
            get { return _angularVelocity; }
            set
            {
                if (_bodyType == BodyType.Static)
                {
                    return;
                }
                if (value != 0f)
                {
                    Awake = true;
                }
                _angularVelocity = value;
            }
        }

        // Zero for static and kinematic bodies; set only on dynamic bodies, where zero or less becomes one.
        public float Mass
        {
            get { return _mass; }
            set
            {
                if (_bodyType != BodyType.Dynamic)
                {
                    return;
                }
                _mass = value > 0f ? value : 1f;
                _invMass = 1f / _mass;
            }
        }

        // Rotational inertia about the body origin.
        public float Inertia
        {
            get { return _inertia + _mass * _sweep.LocalCenter.LengthSquared(); }
            set
            {
                if (_bodyType != BodyType.Dynamic || !(value > 0f))
                {
                    return;
                }
                _inertia = value - _mass * _sweep.LocalCenter.LengthSquared();
                _invI = _inertia > 0f ? 1f / _inertia : 0f;
            }
        }

        public Vector2 LocalCenter
        {
            get { return _sweep.LocalCenter; }
            set
            {
                if (_bodyType != BodyType.Dynamic)
                {
                    return;
                }
                MoveCenter(value);
            }
        }

        public Vector2 WorldCenter
        {
            get { return _sweep.C; }
        }

        // Moving the centre of mass keeps the velocity of the points of the body.
        private void MoveCenter(Vector2 localCenter)
        {
            Vector2 oldCenter = _sweep.C;
            _sweep.LocalCenter = localCenter;
            _sweep.C = MathUtils.Mul(ref _xf, localCenter);
            _sweep.C0 = _sweep.C;
            _linearVelocity += MathUtils.Cross(_angularVelocity, _sweep.C - oldCenter);
        }

        // Mass, centre and inertia from the fixtures' densities and areas; a dynamic body without any gets mass one.
        public void ResetMassData()
        {
            _mass = 0f;
            _invMass = 0f;
            _inertia = 0f;
            _invI = 0f;
            if (_bodyType != BodyType.Dynamic)
            {
                _sweep.LocalCenter = Vector2.Zero;
                _sweep.C = _xf.p;
                _sweep.C0 = _xf.p;
                return;
            }
            Vector2 localCenter = Vector2.Zero;
            float inertia = 0f;
            for (int i = 0; i < FixtureList.Count; i++)
            {
                Shape shape = FixtureList[i].Shape;
                if (shape.Density == 0f)
                {
                    continue;
                }
                float mass;
                Vector2 center;
                float shapeInertia;
                shape.ComputeMass(out mass, out center, out shapeInertia);
                _mass += mass;
                localCenter += mass * center;
                inertia += shapeInertia;
            }
            if (_mass > 0f)
            {
                _invMass = 1f / _mass;
                localCenter = _invMass * localCenter;
            }
            else
            {
                _mass = 1f;
                _invMass = 1f;
            }
            if (inertia > 0f)
            {
                _inertia = inertia - _mass * localCenter.LengthSquared();
                _invI = _inertia > 0f ? 1f / _inertia : 0f;
            }
            MoveCenter(localCenter);
        }

        public bool SleepingAllowed
        {
            get { return _sleepingAllowed; }
            set
            {
                _sleepingAllowed = value;
                if (!value)
                {
                    Awake = true;
                }
            }
        }

        // Bodies never fall asleep by themselves; one put to sleep stops and is not moved until woken.
        public bool Awake
        {
            get { return _awake; }
            set
            {
                // Farseer also puts a body to sleep by itself once it has rested long enough, if
                // sleeping is allowed. This stub changes the flag only here.
                _awake = value;
                if (!value)
                {
                    _linearVelocity = Vector2.Zero;
                    _angularVelocity = 0f;
                    _force = Vector2.Zero;
                    _torque = 0f;
                }
            }
        }

        // Changing the type resets the mass data and drops the body's contacts, which are found again on the next step.
        public BodyType BodyType
        {
            get { return _bodyType; }
            set
            {
                if (_bodyType == value)
                {
                    return;
                }
                _bodyType = value;
                ResetMassData();
                if (value == BodyType.Static)
                {
                    _linearVelocity = Vector2.Zero;
                    _angularVelocity = 0f;
                }
                Awake = true;
                _force = Vector2.Zero;
                _torque = 0f;
                if (!IsDisposed)
                {
                    _world.ContactManager.DestroyContacts(this, null);
                }
            }
        }

        // Through the centre of mass.
        public void ApplyForce(Vector2 force)
        {
            ApplyForce(force, _sweep.C);
        }

        public void ApplyForce(Vector2 force, Vector2 point)
        {
            if (_bodyType != BodyType.Dynamic)
            {
                return;
            }
            Awake = true;
            _force += force;
            _torque += MathUtils.Cross(point - _sweep.C, force);
        }

        public void ApplyTorque(float torque)
        {
            if (_bodyType != BodyType.Dynamic)
            {
                return;
            }
            Awake = true;
            _torque += torque;
        }

        public void ApplyLinearImpulse(Vector2 impulse)
        {
            ApplyLinearImpulse(impulse, _sweep.C);
        }

        public void ApplyLinearImpulse(Vector2 impulse, Vector2 point)
        {
            if (_bodyType != BodyType.Dynamic)
            {
                return;
            }
            Awake = true;
            _linearVelocity += _invMass * impulse;
            _angularVelocity += _invI * MathUtils.Cross(point - _sweep.C, impulse);
        }

        public void ApplyAngularImpulse(float impulse)
        {
            if (_bodyType != BodyType.Dynamic)
            {
                return;
            }
            Awake = true;
            _angularVelocity += _invI * impulse;
        }

        // The fixture keeps the shape instance, so its owner can change it in place.
        public Fixture CreateFixture(Shape shape, object userData)
        {
            Fixture fixture = new Fixture(this, shape, userData);
            FixtureList.Add(fixture);
            if (shape.Density > 0f)
            {
                ResetMassData();
            }
            return fixture;
        }

        internal void DestroyFixture(Fixture fixture)
        {
            if (!FixtureList.Remove(fixture))
            {
                return;
            }
            _world.ContactManager.DestroyContacts(this, fixture);
            fixture.Body = null;
            ResetMassData();
        }

        // Removes the body, its joints and contacts from the world; its fixtures are left without a body.
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            _world.RemoveBody(this);
            IsDisposed = true;
            for (int i = 0; i < FixtureList.Count; i++)
            {
                FixtureList[i].Body = null;
            }
            FixtureList.Clear();
        }

        // One step: forces, gravity and damping change the velocity of a dynamic body; an awake moving body moves by its velocity.
        internal void Advance(float dt, Vector2 gravity)
        {
            if (_bodyType == BodyType.Static || !_awake || IsDisposed)
            {
                return;
            }
            _sweep.C0 = _sweep.C;
            _sweep.A0 = _sweep.A;
            if (_bodyType == BodyType.Dynamic)
            {
                Vector2 acceleration = _invMass * _force;
                if (!IgnoreGravity)
                {
                    acceleration += gravity;
                }
                _linearVelocity += dt * acceleration;
                _angularVelocity += dt * _invI * _torque;
                _linearVelocity *= Clamp01(1f - dt * LinearDamping);
                _angularVelocity *= Clamp01(1f - dt * AngularDamping);
            }
            float translation = dt * _linearVelocity.Length();
            if (translation > Settings.MaxTranslation)
            {
                _linearVelocity *= Settings.MaxTranslation / translation;
            }
            float rotation = System.Math.Abs(dt * _angularVelocity);
            if (rotation > Settings.MaxRotation)
            {
                _angularVelocity *= Settings.MaxRotation / rotation;
            }
            _sweep.C += dt * _linearVelocity;
            _sweep.A += dt * _angularVelocity;
            _xf.q.Set(_sweep.A);
            _xf.p = _sweep.C - MathUtils.Mul(_xf.q, _sweep.LocalCenter);
        }

        internal void ClearForces()
        {
            _force = Vector2.Zero;
            _torque = 0f;
        }

        private static float Clamp01(float value)
        {
            return value < 0f ? 0f : (value > 1f ? 1f : value);
        }
    }
}
