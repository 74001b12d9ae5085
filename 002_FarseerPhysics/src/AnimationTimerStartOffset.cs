/*
 * Holds a per-child time offset that the animators add to the curve time of that child's bodies.
 */
using UnityEngine;

[SerializeWithLevel]
public class AnimationTimerStartOffset : TordeRel.InitializationBehaviour {
    [SerializeFieldWithLevel(0)]
    public float offset;
}
