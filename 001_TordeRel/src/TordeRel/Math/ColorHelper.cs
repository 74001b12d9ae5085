/*
 * Extension that treats two colors as equal when every channel, alpha included, passes
 * Mathf.Approximately.
 */
using UnityEngine;

namespace TordeRel.Math
{
    public static class ColorHelper
    {
        public static bool Approximates(this Color a, Color b)
        {
            return Mathf.Approximately(a.r, b.r)
                && Mathf.Approximately(a.g, b.g)
                && Mathf.Approximately(a.b, b.b)
                && Mathf.Approximately(a.a, b.a);
        }
    }
}
