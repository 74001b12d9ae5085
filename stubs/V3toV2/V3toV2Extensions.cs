// Stand-in for the V3toV2 vector extension: a Vector3 as the Vector2 of its x and y.
using UnityEngine;

namespace V3toV2
{
    public static class V3toV2Extensions
    {
        public static Vector2 ToV2(this Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }
}
