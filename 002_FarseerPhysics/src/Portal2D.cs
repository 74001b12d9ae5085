using System;
using UnityEngine;
using System.Collections.Generic;

[SerializeWithLevelAttribute]
public class Portal2D : LevelStateListeningInitializationBehaviour
{
    public enum ColorIndex
    {
        A = 0, B
    };

    [SerializeFieldWithLevelAttribute(0, false)]
    public ComponentPairIndex id;
    [SerializeFieldWithLevelAttribute(1, false)]
    public ColorIndex colorIndex;
    public Vector2 clipPlanePositionOffset;
    public static List<Portal2D> portals = new List<Portal2D>();
    private FarseerRigidbody farseerRigidbody;
    /// <summary>
    /// Each entity parent appears at most once, so repeated enter calls do not inflate the count.
    /// </summary>
    private List<Portal2DEntityParent> portingEntities = new List<Portal2DEntityParent>(4);

    protected override System.Collections.IEnumerable AwakeEx()
    {
        yield return base.AwakeEx();
        portals.Add(this);
        farseerRigidbody = GetComponent<FarseerRigidbody>();
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
        portals.Remove(this);
    }

    protected override void OnLevelStateReset(LS lastState, LS state)
    {
        base.OnLevelStateReset(lastState, state);
        // A level reset drops every in-flight entity so the portal no longer reports traffic from
        // before the reset.
        portingEntities.Clear();
        SetChanged();
    }

    public void EnterPortal(Portal2DEntityParent entityParent)
    {
        if (!portingEntities.Contains(entityParent))
        {
            portingEntities.Add(entityParent);
        }
        SetChanged();
    }

    public void ExitPortal(Portal2DEntityParent entityParent)
    {
        portingEntities.Remove(entityParent);
        SetChanged();
    }
    
    public bool IsEntityTeleportingThroughPortal()
    {
        return portingEntities.Count > 0;
    }

    /// <summary>
    /// Returns the first other registered portal with the same id, or null; the transform methods
    /// below dereference the result without a check, so they need a partner to exist.
    /// </summary>
    public Portal2D FindPartnerPortal()
    {
        for (int i = 0; i < portals.Count; ++i)
        {
            Portal2D p = portals[i];
            if (p.id == id && !ReferenceEquals(p, this))
                return p;
        }
        return null;
    }

    public Matrix4x4 getTransformMatrix() {
        return farseerRigidbody.GetTranformationMatrix();
    }
    /// <summary>
    /// Reverse direction: asks the partner to map into this portal's space.
    /// </summary>
    public Vector2 TransformDirectionFromExitPortalSpace(Vector2 direction)
    {
        return FindPartnerPortal().TransformDirectionToExitPortalSpace(direction);
    }

    public Vector2 TransformDirectionToExitPortalSpace(Vector2 direction)
    {
        Portal2D partner = FindPartnerPortal();
        // Mirrors the local x axis so an object entering along the portal's right axis leaves
        // pointing out of the partner; for example a local (1, 0.5) becomes (-1, 0.5).
        var v = transform.InverseTransformDirection(direction);
        v.x *= -1;
        return partner.transform.TransformDirection(v);
    }

    public Vector2 TransformPositionFromExitPortalSpace(Vector2 initialPosition)
    {
        return FindPartnerPortal().TransformPositionToExitPortalSpace(initialPosition);
    }

    public Vector2 TransformPositionToExitPortalSpace(Vector2 initialPosition)
    {
        Portal2D partner = FindPartnerPortal();
        // Same mirror as for directions, but as a point, so scale and translation of both portals
        // apply.
        var v = transform.InverseTransformPoint(initialPosition);
        v.x *= -1;
        return partner.transform.TransformPoint(v);
    }

    //	Rotation Transformation
    /// <summary>
    /// Transforms Rigidbody2D and Collider2D rotations from this portal into the space of the "partner" (linked) portal.
    /// This only accounts for orientation, and will not account for position. Use the TransformPosition() methods to translate positions into the space of the partner portal.
    /// </summary>
    /// <returns>initialRotation in partner portal space.</returns>
    /// <param name="initialRotation">Rotation value in portal space.</param>
    public float TransformRB2DRotationToExitPortalSpace(float initialRotation)
    {
        Portal2D partner = FindPartnerPortal();
        float sourceFlipValue = transform.ZFlipValue();
        float destinationFlipValue = partner.transform.ZFlipValue();
        // Rotation relative to the portal, in degrees; a z-flipped source counts its own angle
        // negatively and then mirrors the result around 180.
        float localRotation = initialRotation - transform.eulerAngles.z * sourceFlipValue;
        if (sourceFlipValue < 0) localRotation = 180 - localRotation;
        float localFlippedRotation = localRotation;
        if (ShouldFlipY()) localFlippedRotation *= -1;
        // When exactly one of the two portals is flipped this overrides the ShouldFlipY negation
        // and mirrors the unflipped local rotation instead.
        if (sourceFlipValue * destinationFlipValue < 0) localFlippedRotation = 180 - localRotation;
        float targetRotation = partner.transform.rotation.eulerAngles.z + localFlippedRotation;
        // A flipped destination mirrors the final world angle back into its own handedness.
        if (destinationFlipValue < 0) targetRotation = 180 - targetRotation;
        return targetRotation;
    }

    /// <summary>
    /// Check to see whether sign is positive when both portals are flipped on their Z axes
    /// </summary>
    /// <returns>Returns TRUE if this portal's Z axis is oriented the same way as its partner's Z axis</returns>
    public bool ShouldFlipY()
    {
        Portal2D partner = FindPartnerPortal();
        float sourceFlipValue = transform.ZFlipValue();
        float destinationFlipValue = partner.transform.ZFlipValue();
        return Mathf.Sign(sourceFlipValue * destinationFlipValue) > 0;
    }


    // AngularVelocity / torque
    /// <summary>
    /// Transforms Angular Velocity values (such as Torque) into the space of the "partner" (linked) portal
    /// 
    /// In portal space terms: Takes the angular velocity value in this object's space, and returns the same value in the space of the Exit Portal
    /// </summary>
    public float TransformAngularVelocityToExitPortalSpace(float angularVelocity)
    {
        Portal2D partner = FindPartnerPortal();
        float sourceFlipValue = transform.ZFlipValue();
        float destinationFlipValue = partner.transform.ZFlipValue();
        // Spin reverses through a portal pair with equal flip signs, for example 3 becomes -3;
        // opposite flip signs keep it at 3.
        return angularVelocity * -(sourceFlipValue / destinationFlipValue);
    }


    public void GetClipPlane(out Vector3 pos, out Vector3 normal)
    {
        // The clip plane passes through the offset position and faces along the portal's right
        // axis, the same axis that is mirrored when transforming.
        pos = (Vector3)(transform.position.XY() + clipPlanePositionOffset);
        normal = transform.right;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position, transform.position - transform.right);

        Gizmos.color = Color.red;
        if (Application.isPlaying)
        {
            // Draws links only for ids 1 to 8, and only for the first two portals found with each
            // id.
            for (int i = 0; i < 8; i++)
            {
                Portal2D partner1 = null;
                Portal2D partner2 = null;
                for (int j = 0; j < portals.Count; j++)
                {
                    if ((int)portals[j].id == i + 1)
                    {
                        if (partner1 == null)
                        {
                            partner1 = portals[j];
                        }
                        else
                        {
                            partner2 = portals[j];
                            break;
                        }
                    }
                }
                if (partner1 == null || partner2 == null)
                    continue;
                else
                {
                    Gizmos.DrawLine(partner1.transform.position, partner2.transform.position);
                }
            }
        }
    }
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(transform.position + new Vector3(clipPlanePositionOffset.x, clipPlanePositionOffset.y, 0), 0.5f);
    }

}
