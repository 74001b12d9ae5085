/*
 * Squashes and stretches an entity's transform in response to collision impulses reported by the
 * master of its Portal2DEntityParent. OnEnableEx subscribes to master changes so that the
 * collision handler moves to each new master. OnDisableEx removes those subscriptions and resets
 * all squash state. Each collision sums the contact normal impulses. A strong enough hit rotates
 * the transform toward that sum and restarts curve playback, and Update applies the curves to
 * localScale until the longer curve ends.
 */
using System.Linq;
using TordeRel;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using UnityEngine;

public class EntitySquash : InitializationBehaviour {
    public float triggerImpactThreshold = 2.5f;
    public float maxImpulseMagnitude = 10F;
    public float impulseScaleFactor = 0.2f;
    public AnimationCurve squashNormal;

    [Tooltip("Factor which is multiplied with normal-squash-value to calculate parrallel-squash-value")]
    public AnimationCurve squashParallelFactor;

    public bool logImpactMagnitude;

    private Portal2DEntityParent entityParent;

    private Portal2DEntity _tmpMaster;
    private TordeRel.Coroutines.CustomCoroutines.CoroutineEx squashCoroutine;

    private float duration;
    private float curTime;
    private float curImpactMagnitude;
    private bool squash;
    private float normalizedImpulse;

    protected override void OnEnableEx() {
        if (entityParent == null) {
            entityParent = GetComponentInParent<Portal2DEntityParent>();
        }

        // The squash lasts until the later of the two curves' last keys. Both curves must have at
        // least one key.
        duration = Mathf.Max(
                               squashNormal.keys[squashNormal.keys.Length - 1].time,
                               squashParallelFactor.keys[squashParallelFactor.keys.Length - 1].time
                        );

        entityParent.OnMasterChanged += EntityParent_OnMasterChanged;

        // Called once directly so that a master set before enabling is also subscribed.
        EntityParent_OnMasterChanged();
    }

    protected override void OnDisableEx() {
        base.OnDisableEx();

        entityParent.OnMasterChanged -= EntityParent_OnMasterChanged;

        if (squashCoroutine != null) {
            squashCoroutine.Stop();
            squashCoroutine = null;
        }
        curTime = 0f;
        curImpactMagnitude = 0f;
        squash = false;
        normalizedImpulse = 0f;

        if (_tmpMaster != null) {
            _tmpMaster.OnAfterCollision -= Master_OnAfterCollision;
            _tmpMaster = null;
        }
    }

    private void EntityParent_OnMasterChanged() {
        // Detaching from the previous master first keeps one handler attached, so a hit is not
        // handled twice.
        if (_tmpMaster != null) {
            _tmpMaster.OnAfterCollision -= Master_OnAfterCollision;
        }

        if (entityParent.master == null) {
            return;
        }

        _tmpMaster = entityParent.master;
        _tmpMaster.OnAfterCollision += Master_OnAfterCollision;
    }

    private void Master_OnAfterCollision(Portal2DEntity entity, FarseerCollider thisCollider, FarseerCollider otherCollider, Contact contact, ContactVelocityConstraint impulse) {
        var velocity = Vector2.zero;

        for (var i = 0; i < impulse.pointCount; i++) {
            var addedImpulse = impulse.normal.ToUnityVector() * impulse.points[i].normalImpulse;

            // The impulse is flipped when this collider is fixture A, so the sum has the same
            // sense whichever fixture the contact lists first.
            if (contact.FixtureA == thisCollider.fixture) {
                addedImpulse *= -1f;
            }

            velocity += addedImpulse;
        }

        // An idle entity reacts only above triggerImpactThreshold, squared to match sqrMagnitude
        // (2.5 becomes 6.25). A running squash restarts only for a harder hit than the one
        // playing.
        if ((!squash && velocity.sqrMagnitude > triggerImpactThreshold * triggerImpactThreshold)
            || (squash && velocity.sqrMagnitude > curImpactMagnitude)) {
            if (logImpactMagnitude) {
                Debug.Log("Impact: " + velocity.magnitude);
            }

            if (squashCoroutine != null) {
                squashCoroutine.Stop();
            }

            // Local up is aligned with the impulse, so the Y scale acts along the hit and the X
            // scale across it.
            transform.rotation = Quaternion.LookRotation(Vector3.forward, velocity);
            transform.localScale = Vector3.one;

            curImpactMagnitude = velocity.sqrMagnitude;
            squash = true;
            curTime = 0;
            // Maps hit strength to 0..1 between the trigger and the maximum. With the defaults 2.5
            // and 10, a magnitude of 6.25 gives 0.5, and anything at or above 10 gives 1.
            normalizedImpulse = Mathf.Clamp01(Mathf.InverseLerp(triggerImpactThreshold, maxImpulseMagnitude, velocity.magnitude));
        }
    }

    private void Update() {
        if (squash) {
            // normSquash scales local Y. paraSquash is its negated product with the parallel
            // factor, so with a factor of 1 a Y change of -0.1 becomes an X change of +0.1.
            var normSquash = squashNormal.Evaluate(curTime) * normalizedImpulse * impulseScaleFactor;
            var paraSquash = normSquash * -squashParallelFactor.Evaluate(curTime);

            transform.localScale = new Vector3(1 + paraSquash, 1 + normSquash, 1f);

            curTime += Time.deltaTime;

            // Once time passes the longer curve, the next frame resets the scale to one.
            if (curTime > duration) {
                squash = false;
            }
        } else {
            transform.localScale = Vector3.one;
        }
    }
}
