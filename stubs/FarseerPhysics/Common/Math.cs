// Stand-in for the Farseer physics engine's math types (FarseerPhysics.Common): FixedArray2, Vertices, Rot, Transform, Sweep, MathUtils.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    public struct FixedArray2<T>
    {
        public T Value0;
        public T Value1;

        public T this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return Value0;
                    case 1: return Value1;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (index)
                {
                    case 0: Value0 = value; break;
                    case 1: Value1 = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }
    }

    public class Vertices : List<Vector2>
    {
        public Vertices()
        {
        }

        public Vertices(int capacity) : base(capacity)
        {
        }
    }

    // A rotation kept as its sine and cosine.
    public struct Rot
    {
        public float s;
        public float c;

        public Rot(float angle)
        {
            s = (float)Math.Sin(angle);
            c = (float)Math.Cos(angle);
        }

        public void Set(float angle)
        {
            s = (float)Math.Sin(angle);
            c = (float)Math.Cos(angle);
        }

        public void SetIdentity()
        {
            s = 0f;
            c = 1f;
        }
    }

    // A position and a rotation: the pose of a body's origin.
    public struct Transform
    {
        public Vector2 p;
        public Rot q;

        public void SetIdentity()
        {
            p = Vector2.Zero;
            q.SetIdentity();
        }

        public void Set(Vector2 position, float angle)
        {
            p = position;
            q.Set(angle);
        }
    }

    // The motion of a body's centre of mass over a step: C0/A0 at the start, C/A at the end.
    public struct Sweep
    {
        public Vector2 LocalCenter;
        public Vector2 C0;
        public Vector2 C;
        public float A0;
        public float A;
    }

    public static class MathUtils
    {
        public static Vector2 Mul(ref Transform t, Vector2 v)
        {
            return new Vector2(t.q.c * v.X - t.q.s * v.Y + t.p.X, t.q.s * v.X + t.q.c * v.Y + t.p.Y);
        }

        public static Vector2 Mul(Rot q, Vector2 v)
        {
            return new Vector2(q.c * v.X - q.s * v.Y, q.s * v.X + q.c * v.Y);
        }

        public static Vector2 MulT(ref Transform t, Vector2 v)
        {
            float px = v.X - t.p.X;
            float py = v.Y - t.p.Y;
            return new Vector2(t.q.c * px + t.q.s * py, -t.q.s * px + t.q.c * py);
        }

        public static Vector2 MulT(Rot q, Vector2 v)
        {
            return new Vector2(q.c * v.X + q.s * v.Y, -q.s * v.X + q.c * v.Y);
        }

        public static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        // Cross product of a scalar (an angular velocity) with a vector.
        public static Vector2 Cross(float s, Vector2 a)
        {
            return new Vector2(-s * a.Y, s * a.X);
        }
    }
}
