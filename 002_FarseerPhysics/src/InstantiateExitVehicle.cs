/*
 * When the parent checkpoint reports a finished vehicle, this spawns an exit vehicle prefab at
 * this object's position and attaches its spline follower to the spline found by tag. It then sets
 * the follower's rotation offset so the spawned copy keeps the heading of the vehicle that
 * arrived. Awake must find a Checkpoint in a parent before OnEnable subscribes to its event.
 */
using Dreamteck.Splines;
using UnityEngine;
using TordeRel;

public class InstantiateExitVehicle : MonoBehaviour
{
    [SerializeField]
    private GameObject exitVehiclePrefab;

    Checkpoint checkpoint;

    [SerializeField]
    private string exitSplineTag;

    private void Awake()
    {
        checkpoint = GetComponentInParent<Checkpoint>();
    }

    private void OnEnable()
    {
        checkpoint.OnFinishReached += OnFinishReached;
    }

    private void OnDisable()
    {
        checkpoint.OnFinishReached -= OnFinishReached;
    }

    private void OnFinishReached(Vehicle vehicle)
    {
        GameObject go = GameObjectHelper.Instantiate(exitVehiclePrefab, null, transform.position, Quaternion.identity);
        SplineFollower follower = go.GetComponent<SplineFollower>();
        GameObject nextSpline = GameObject.FindGameObjectWithTag(exitSplineTag);
        follower.computer = nextSpline.GetComponent<SplineComputer>();

        Transform splineFollower = vehicle.GetComponent<Portal2DEntityParent>().farseerRigidbody.transform;

        // Chooses the roll applied at the end: 90 when the arriving body's forward has positive z,
        // otherwise -90.
        bool isInvert = splineFollower.forward.z > 0;

        // This is an exact float comparison, so only a local y angle of exactly 180 counts as
        // flipped.
        bool hasFlip = checkpoint.transform.localEulerAngles.y == 180;
        float addAngle = 0;

        Vector3 checkpointRight = checkpoint.transform.right;
        // A negative x scale mirrors the checkpoint, so its right axis is reversed to match what
        // is seen.
        if (checkpoint.transform.localScale.x < 0)
        {
            checkpointRight = -checkpointRight;
        }

        // Vector3.Angle is unsigned (0 to 180), so the dot product below picks the side. For
        // example, with angle 30 and a negative dot, an unflipped checkpoint gives 30 and a
        // flipped one gives 330.
        float angle = Vector3.Angle(checkpointRight, -splineFollower.right);
        if (Vector3.Dot(checkpoint.transform.up, -splineFollower.right) < 0)
        {
            if (hasFlip == false)
            {
                addAngle = angle;
            }
            else
            {
                addAngle = 360 - angle;
            }
        }
        else
        {
            if (hasFlip == false)
            {
                addAngle = 360 - angle;
            }
            else
            {                
                addAngle = angle;
            }
        }

        // Adds a 10 degree bias and wraps to 0..360. Unflipped: 355 becomes 5. Flipped: the bias
        // is subtracted, so 5 becomes -5, then 355.
        if (hasFlip == false)
        {
            addAngle = (addAngle + 10) % 360;
        }
        else
        {
            addAngle = addAngle - 10;
            if (addAngle < 0)
            {
                addAngle = 360 + addAngle;
            }
        }

        int invert = -90;
        if (isInvert)
        {
            invert = 90;
        }

        follower.motion.rotationOffset = new Vector3(0, addAngle, invert);
    }
}
