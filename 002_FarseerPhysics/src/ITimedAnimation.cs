/*
 * Supplies a curve, start offset and speed factor, and unregisters a FarseerRigidbody.
 */
using UnityEngine;

public interface ITimedAnimation {

	AnimationCurve getAnimationCurve();

	float getStartTimeOffset();

	float getAnimationSpeedFactor();

	void UnregisterFromAnimation(FarseerRigidbody rb);
}
