/*
 * Turns the engine's Vector2 and Vector3 into small protobuf messages and back. The implicit
 * operators let the model set up with SetSurrogate swap a vector for its surrogate when writing
 * and convert it back when reading.
 */
using ProtoBuf;
using UnityEngine;

namespace BridgeConstructorModel
{
    // How BridgeConstructorSerializer writes the engine's vectors: one float field per component.
    [ProtoContract]
    public class Vector2Surrogate
    {
        /// <summary>
        /// IsRequired makes each component be written even when it is 0.
        /// </summary>
        [ProtoMember(1, IsRequired = true)]
        public float x;
        [ProtoMember(2, IsRequired = true)]
        public float y;

        public static implicit operator Vector2Surrogate(Vector2 v)
        {
            return new Vector2Surrogate { x = v.x, y = v.y };
        }

        public static implicit operator Vector2(Vector2Surrogate s)
        {
            // A missing surrogate reads back as the zero vector and does not throw.
            return s == null ? Vector2.zero : new Vector2(s.x, s.y);
        }
    }

    [ProtoContract]
    public class Vector3Surrogate
    {
        [ProtoMember(1, IsRequired = true)]
        public float x;
        [ProtoMember(2, IsRequired = true)]
        public float y;
        [ProtoMember(3, IsRequired = true)]
        public float z;

        public static implicit operator Vector3Surrogate(Vector3 v)
        {
            return new Vector3Surrogate { x = v.x, y = v.y, z = v.z };
        }

        public static implicit operator Vector3(Vector3Surrogate s)
        {
            return s == null ? Vector3.zero : new Vector3(s.x, s.y, s.z);
        }
    }
}
