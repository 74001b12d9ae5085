/*
 * Launches a portal entity's rigid bodies when one enters this object's trigger. The trigger
 * callback only records a pending launch. The next PhysicsSynchronizer fixed-update callback runs
 * it once, so impulses are applied there rather than inside contact handling. `triggered` blocks
 * further launches until a trigger exit or a level reset. Each body has its velocity zeroed and
 * gets an impulse of launchSpeed times its mass, so every body leaves with the same velocity.
 */
using System;
using System.Collections.Generic;
using TordeRel;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using UnityEngine;

[SerializeWithLevel]
[ExecuteInEditMode]
public class AerialFaithPlate : LevelStateListeningInitializationBehaviour
{
    [Tooltip("[Range( -60.0f, 60.0f )]")]
    [SerializeFieldWithLevel(0)]
    public float launchAngle;
    [SerializeFieldWithLevel(1)]
    public float launchSpeed;

    private bool triggered;

    private FarseerRigidbody farseerRigidbody;
    private Action launch;

    private bool snapToPosition;
    private List<Vector2> referencePositions = new List<Vector2>();
    public Animator triggerAnimatorOnLaunch;
    public string triggerName;
    public float offset = 1.5f;

    protected override void Awake()
    {
        base.Awake();
        // The component also executes in edit mode, so physics hooks are attached only while
        // playing.
        if (Application.isPlaying)
        {
            farseerRigidbody = GetComponent<FarseerRigidbody>();
            farseerRigidbody.TriggerEntered += FarseerRigidbody_TriggerEntered;
            farseerRigidbody.TriggerExited += FarseerRigidbody_TriggerExited;

            PhysicsSynchronizer.instance.HandleFixedUpdate += PhysicsSynchronizer_HandleFixedUpdate;
        }
    }

    protected override void OnLevelStateReset(LS lastState, LS state)
    {
        base.OnLevelStateReset(lastState, state);

        triggered = false;
        launch = null;
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();

        // Null in edit mode, because Awake skips the lookup there.
        if (farseerRigidbody != null)
        {
            farseerRigidbody.TriggerEntered -= FarseerRigidbody_TriggerEntered;
            farseerRigidbody.TriggerExited -= FarseerRigidbody_TriggerExited;
        }

        // The singleton may already be gone during teardown, so it is unsubscribed from only while
        // it exists.
        if (PhysicsSynchronizer.DoesSingletonInstanceExist())
        {
            PhysicsSynchronizer.instance.HandleFixedUpdate -= PhysicsSynchronizer_HandleFixedUpdate;
        }
    }

    private void PhysicsSynchronizer_HandleFixedUpdate()
    {
        // Runs the pending launch at most once per recorded trigger, then clears it.
        if (launch != null)
        {
            launch.Invoke();
            launch = null;
        }
    }

    private void FarseerRigidbody_TriggerEntered(Fixture connected, Fixture other, Contact contact)
    {
        // The other fixture's UserData is cast to FarseerCollider, and the entity is searched from
        // that collider's object upward.
        GameObject go = ((FarseerCollider)other.UserData).gameObject;

        Portal2DEntity entity = go.GetComponentInParent<Portal2DEntity>();
        if (entity == null)
            return;

        // Only the first entering entity is captured; later entries are ignored until
        // TriggerExited clears the flag.
        if (!triggered)
        {
            triggered = true;
            launch = new Action(() => LaunchVehicle(entity));
        }
    }

    private void FarseerRigidbody_TriggerExited(Fixture connected, Fixture other)
    {
        // Any fixture leaving re-arms the plate, even if others are still inside.
        triggered = false;
    }

    private void LaunchVehicle(Portal2DEntity portal2DEntity)
    {
        referencePositions.Clear();
        List<FarseerRigidbody> bodies = portal2DEntity.rigidBodies;

        if (snapToPosition)
        {
            Vector2 referencePos = bodies[0].position; //First Item is always chassis.
            referencePositions.Add(Vector2.zero);
            for (int i = 1; i < bodies.Count; i++)
            {
                referencePositions.Add(bodies[i].position - referencePos);
            }
        }

        for (int i = 0; i < bodies.Count; i++)
        {
            // Velocity is zeroed first, so an impulse of direction × launchSpeed × mass leaves
            // each body moving at launchSpeed, whatever its prior motion.
            bodies[i].velocity = Vector2.zero;
            if (snapToPosition)
            {
                bodies[i].position = farseerRigidbody.position + transform.up.XY() * offset + referencePositions[i];
            }
            bodies[i].ApplyLinearImpulse(CalculateLaunchVector(launchAngle) * launchSpeed * bodies[i].mass);
        }

        if (triggerAnimatorOnLaunch != null && !String.IsNullOrEmpty(triggerName))
        {
            triggerAnimatorOnLaunch.SetTrigger(triggerName);
        }

        AudioController.Play("CatapultLaunch", transform);
    }

    private Vector2 CalculateLaunchVector(float angle)
    {
        // Rotates up by launchAngle about Z, counterclockwise for positive angles: 30 degrees
        // gives about (-0.5, 0.87).
        return (Vector2)(Quaternion.AngleAxis(launchAngle, Vector3.forward) * Vector2.up);
    }
}
