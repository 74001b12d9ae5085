/*
 * Rotates the Farseer rigidbodies below this object about z from a curve, driven by the OnTick
 * time of the required AnimationTimer. Body collection, per-child offsets, unregistering and the
 * rebuild on level state reset follow the same steps as in PathMover; only the pose written each
 * tick differs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(AnimationTimer))]
[ExecuteInEditMode]
[SerializeWithLevel]
public class RotatingLevelObject : ASerializeWithLevelBase, ITimedAnimation {
    [SerializeFieldWithLevel(1)]
    [Tooltip("Offset of start time of the animation.")]
    public float StartTimeOffset;

	[SerializeFieldWithLevel(2)]
	public bool useNormalizedValuesInAnimationCurve = true;

	[SerializeFieldWithLevel(4)]
	[Tooltip("x-Axis Time in sec | y-Axis 0 = 0deg, 1 = 360deg")]
    public AnimationCurve rotationCurve;

	[SerializeFieldWithLevel(5)]
	public float speedFactor = 1f;

	[SerializeFieldWithLevel(6)]
	public bool localRotation;

    private AnimationTimer timer;
    private bool bodiesUnregistered;

    private List<OffsetAnimation> offsetAnimations = new List<OffsetAnimation>();

    protected override System.Collections.IEnumerable AwakeEx() {
        // Waits for the base setup and the AnimationTimer service before collecting bodies and
        // subscribing.
        yield return WaitAll(base.AwakeEx(), GetService(ref timer));

        FindBodies();

        if (offsetAnimations == null || offsetAnimations.Count == 0) {
            Debug.LogError("RotatingLevelObject needs a child with a FarseerRigidbody attached!", this.gameObject);
        }

        timer.OnTick += setEulerRotationZ;
    }

    protected override void OnLevelStateReset(LS lastState, LS state) {
        base.OnLevelStateReset(lastState, state);
        if (bodiesUnregistered) {
            FindBodies();
        }

        // Poses every body at time 0 after any rebuild.
        setEulerRotationZ(0f);
    }

    private void FindBodies() {
        offsetAnimations.Clear();
        for (int i = 0; i < transform.childCount; i++) {
            var rbs = transform.GetChild(i).GetComponentsInChildren<FarseerRigidbody>(true).ToList();
            if (rbs == null || rbs.Count == 0)
                continue;

            var off = transform.GetChild(i).GetComponent<AnimationTimerStartOffset>();
            rbs.ForEach(x => offsetAnimations.Add(new OffsetAnimation(x, (off == null ? 0f : off.offset))));
        }
    }

    public void setEulerRotationZ(float time) {
        if (this.offsetAnimations == null || this.offsetAnimations.Count == 0)
            return;

        for (int i = 0; i < this.offsetAnimations.Count; i++) {

            var offsetAnimation = this.offsetAnimations[i];
            // E.g. time 3, speedFactor 0.5 and StartTimeOffset 0.5 with no child offset read the
            // curve at 2.
            float animationCurveTime = time * this.speedFactor + this.StartTimeOffset + offsetAnimation.offset;
            
            // With normalized values, the curve result is scaled to degrees, e.g. 0.25 becomes 90;
            // otherwise it is taken as degrees directly.
            float targetAngle = this.rotationCurve.Evaluate(animationCurveTime) * (useNormalizedValuesInAnimationCurve ? 360 : 1);
			
			// This object's own z angle is subtracted, or added when localRotation is set, e.g. a
			// curve angle of 90 on an object turned by 30 gives 60, or 120.
			if (!localRotation)
				targetAngle -= transform.localEulerAngles.z;
			else
				targetAngle += transform.localEulerAngles.z;

            // Active bodies are turned through the rigidbody, inactive ones through a z-axis
            // rotation of their transform.
            if (offsetAnimation.rb.gameObject.activeInHierarchy) {
                offsetAnimation.rb.rotation = targetAngle;
            } else {
                offsetAnimation.rb.gameObject.transform.rotation = Quaternion.AngleAxis(targetAngle, Vector3.forward);
            }
        }
    }

    public void UnregisterFromAnimation(FarseerRigidbody rb) {
        if (this.offsetAnimations == null || !this.offsetAnimations.Exists(x => x.rb == rb))
            return;

        // Removes only the first entry for that body; the flag makes the next level reset rebuild
        // the full list.
        this.offsetAnimations.Remove(this.offsetAnimations.First(x => x.rb == rb));
        bodiesUnregistered = true;
    }

    public AnimationCurve getAnimationCurve() {
        return this.rotationCurve;
    }

    public float getAnimationSpeedFactor() {
        return this.speedFactor;
    }

    public float getStartTimeOffset() {
        return this.StartTimeOffset;
    }
}
