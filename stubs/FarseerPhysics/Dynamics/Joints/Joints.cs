// Stand-in for the Farseer physics engine's joint types (FarseerPhysics.Dynamics.Joints): revolute, weld, distance, prismatic, wheel and rope joints.
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Joints
{
    // Anchors are given in the bodies' local frames, or in world space when useWorldCoordinates is set.
    public class RevoluteJoint : Joint
    {
        public RevoluteJoint(Body bodyA, Body bodyB, Vector2 anchorA, Vector2 anchorB, bool useWorldCoordinates) : base(bodyA, bodyB)
        {
            LocalAnchorA = ToLocal(bodyA, anchorA, useWorldCoordinates);
            LocalAnchorB = ToLocal(bodyB, anchorB, useWorldCoordinates);
            ReferenceAngle = bodyB.Rotation - bodyA.Rotation;
        }

        public Vector2 LocalAnchorA { get; set; }
        public Vector2 LocalAnchorB { get; set; }
        public float ReferenceAngle { get; set; }
        public bool LimitEnabled { get; set; }
        public float LowerLimit { get; private set; }
        public float UpperLimit { get; private set; }
        public bool MotorEnabled { get; set; }
        public float MaxMotorTorque { get; set; }
        public float MotorImpulse { get; set; }
        public float MotorSpeed { get; set; }

        /// <summary>
        /// Only stores the two values; in Farseer a change of limits also wakes both bodies and
        /// clears the accumulated limit impulse.
        /// </summary>
        public void SetLimits(float lower, float upper)
        {
            LowerLimit = lower;
            UpperLimit = upper;
        }
    }

    public class WeldJoint : Joint
    {
        public WeldJoint(Body bodyA, Body bodyB, Vector2 anchorA, Vector2 anchorB, bool useWorldCoordinates) : base(bodyA, bodyB)
        {
            LocalAnchorA = ToLocal(bodyA, anchorA, useWorldCoordinates);
            LocalAnchorB = ToLocal(bodyB, anchorB, useWorldCoordinates);
            ReferenceAngle = bodyB.Rotation - bodyA.Rotation;
        }

        public Vector2 LocalAnchorA { get; set; }
        public Vector2 LocalAnchorB { get; set; }
        public float ReferenceAngle { get; set; }
        public float FrequencyHz { get; set; }
        public float DampingRatio { get; set; }
    }

    // The length starts as the distance between the anchors.
    public class DistanceJoint : Joint
    {
        public DistanceJoint(Body bodyA, Body bodyB, Vector2 anchorA, Vector2 anchorB, bool useWorldCoordinates) : base(bodyA, bodyB)
        {
            LocalAnchorA = ToLocal(bodyA, anchorA, useWorldCoordinates);
            LocalAnchorB = ToLocal(bodyB, anchorB, useWorldCoordinates);
            Length = AnchorDistance(bodyA, LocalAnchorA, bodyB, LocalAnchorB);
        }

        public Vector2 LocalAnchorA { get; set; }
        public Vector2 LocalAnchorB { get; set; }
        public float Length { get; set; }
        public float Frequency { get; set; }
        public float DampingRatio { get; set; }
    }

    public class PrismaticJoint : Joint
    {
        public PrismaticJoint(Body bodyA, Body bodyB, Vector2 anchorA, Vector2 anchorB, Vector2 axis, bool useWorldCoordinates) : base(bodyA, bodyB)
        {
            LocalAnchorA = ToLocal(bodyA, anchorA, useWorldCoordinates);
            LocalAnchorB = ToLocal(bodyB, anchorB, useWorldCoordinates);
            // The axis is kept exactly as passed, unnormalized and not converted to a body frame,
            // whereas Farseer normalizes it and stores it in BodyA's local frame.
            Axis = axis;
            ReferenceAngle = bodyB.Rotation - bodyA.Rotation;
        }

        public Vector2 LocalAnchorA { get; set; }
        public Vector2 LocalAnchorB { get; set; }
        public Vector2 Axis { get; set; }
        public float ReferenceAngle { get; set; }
        public bool LimitEnabled { get; set; }
        public float LowerLimit { get; private set; }
        public float UpperLimit { get; private set; }
        public bool MotorEnabled { get; set; }
        public float MaxMotorForce { get; set; }
        public float MotorImpulse { get; set; }
        public float MotorSpeed { get; set; }

        /// <summary>
        /// This only stores the values, with none of the body waking or limit impulse reset that
        /// Farseer performs when the limits change.
        /// </summary>
        public void SetLimits(float lower, float upper)
        {
            LowerLimit = lower;
            UpperLimit = upper;
        }
    }

    // Built empty; BodyA must be set before Axis, which is kept in BodyA's frame.
    public class WheelJoint : Joint
    {
        private Vector2 _localAxis;

        public Vector2 LocalAnchorA { get; set; }
        public Vector2 LocalAnchorB { get; set; }
        public bool MotorEnabled { get; set; }
        public float MotorSpeed { get; set; }
        public float MaxMotorTorque { get; set; }
        public float Frequency { get; set; }
        public float DampingRatio { get; set; }

        // World-space direction of the suspension.
        public Vector2 Axis
        {
            get { return BodyA.GetWorldVector(_localAxis); }
            set
            {
                _localAxis = BodyA.GetLocalVector(value);
                _localAxis.Normalize();
            }
        }
    }

    // The maximum length starts as the distance between the anchors.
    public class RopeJoint : Joint
    {
        public RopeJoint(Body bodyA, Body bodyB, Vector2 anchorA, Vector2 anchorB, bool useWorldCoordinates) : base(bodyA, bodyB)
        {
            LocalAnchorA = ToLocal(bodyA, anchorA, useWorldCoordinates);
            LocalAnchorB = ToLocal(bodyB, anchorB, useWorldCoordinates);
            MaxLength = AnchorDistance(bodyA, LocalAnchorA, bodyB, LocalAnchorB);
        }

        public Vector2 LocalAnchorA { get; set; }
        public Vector2 LocalAnchorB { get; set; }
        public float MaxLength { get; set; }
    }
}
