/*
 * Pairs a rigidbody with the extra curve time applied to it when it is animated.
 */
using System;
using UnityEngine;

[Serializable]
public class OffsetAnimation {
    public FarseerRigidbody rb;
    public float offset;

    public OffsetAnimation(FarseerRigidbody rb, float offset) {
        this.rb = rb;
        this.offset = offset;
    }
}
