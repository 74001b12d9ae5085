/*
 * Moves the Farseer rigidbodies below this object along a Path, driven by the OnTick time of the
 * required AnimationTimer. Each tick evaluates the curve at a shifted time, scales the result by
 * the path length and places every body at that distance along the path. It can optionally turn
 * each body to the path normal. Bodies can be removed with UnregisterFromAnimation and are
 * collected again on the next level state reset.
 */
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(AnimationTimer))]
[SerializeWithLevel]
public class PathMover : ASerializeWithLevelBase, ITimedAnimation {
    public Path path;

	[SerializeFieldWithLevel(0)] // normalized between 0..1
    public AnimationCurve curve;

	[SerializeFieldWithLevel(2)]
	[Tooltip("Offset of start time of the animation.")]
    public float StartTimeOffset;

    [SerializeFieldWithLevel(3)]
    public bool AutoRotateBySplineNormal;

    private AnimationTimer timer;
    private bool bodiesUnregistered;

	[SerializeFieldWithLevel(4)]
	public float speedFactor = 1f;

    private List<OffsetAnimation> offsetAnimations = new List<OffsetAnimation>();

    protected override System.Collections.IEnumerable AwakeEx() {

        // Waits for the base setup and the AnimationTimer service before collecting bodies and
        // subscribing.
        yield return WaitAll(base.AwakeEx(), GetService(ref timer));

        FindBodies();


        if (offsetAnimations == null || offsetAnimations.Count == 0) {
            Debug.LogError("PathMover needs a child with a FarseerRigidbody attached!", this.gameObject);
        }

        timer.OnTick += setTransform;
    }

    protected override void OnLevelStateReset(LS lastState, LS state) {
        base.OnLevelStateReset(lastState, state);

        if (bodiesUnregistered) {
            FindBodies();
        }

        // Poses every body at time 0 after any rebuild.
        setTransform(0f);
    }

    /// <summary>
    /// Only direct children are scanned; every rigidbody in a child's subtree, inactive ones
    /// included, gets that child's AnimationTimerStartOffset, or 0 without one.
    /// </summary>
    private void FindBodies() {
        offsetAnimations.Clear();
        for (int i = 0; i < transform.childCount; i++) {
            var rbs = transform.GetChild(i).GetComponentsInChildren<FarseerRigidbody>(true).ToList();
            if(rbs == null || rbs.Count == 0)
                continue;

            var off = transform.GetChild(i).GetComponent<AnimationTimerStartOffset>();
            rbs.ForEach(x => offsetAnimations.Add(new OffsetAnimation(x, (off == null ? 0f : off.offset))));
        }
    }

    public void setTransform(float time) {
        if (this.path == null || this.offsetAnimations == null || this.offsetAnimations.Count == 0)
            return;

        for (int i = 0; i < this.offsetAnimations.Count; i++) {
            var offsetAnimation = this.offsetAnimations[i];
            // E.g. time 2, speedFactor 0.5, StartTimeOffset 0.25 and a child offset of 0 evaluate
            // the curve at 1.25; a value of 0.5 on a path of length 10 gives position 5.
            float position = this.curve.Evaluate(time * this.speedFactor + this.StartTimeOffset + offsetAnimation.offset) * this.path.lengthOfPath;

            // Inactive bodies are placed through their transform instead of the rigidbody.
            if (offsetAnimation.rb.gameObject.activeInHierarchy) {
                offsetAnimation.rb.position = this.path.PathToWorldPosition(position);
            } else {
                offsetAnimation.rb.gameObject.transform.position = this.path.PathToWorldPosition(position);
            }

            if (this.AutoRotateBySplineNormal) {
                // The angle is -atan2(x, y) in degrees, e.g. a normal of (0, 1) gives 0 and a
                // normal of (1, 0) gives -90.
                Vector3 normal = this.path.GetNormalOfPathPosition(position);
                offsetAnimation.rb.rotation = Mathf.Rad2Deg * -Mathf.Atan2(normal.x, normal.y);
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
        return this.curve;
    }

    public float getAnimationSpeedFactor() {
        return this.speedFactor;
    }

    public float getStartTimeOffset() {
        return this.StartTimeOffset;
    }
}
