/*
 * Keeps a Farseer circle whose radius follows the transform's scale and whose position is the
 * transformed center point, in world space or, with a rigidbody, in that body's local frame.
 * UpdateCenter writes the position onto the circle it remembers, and UpdateShape creates and
 * remembers that circle on the first call and afterwards refreshes radius and density.
 */
using FarseerPhysics.Collision.Shapes;
using UnityEngine;

public class FarseerCircleCollider : FarseerCollider
{
    public Vector2 center = Vector2.zero;
    public float radius = 0.5f;

    Vector2 _center;
    CircleShape _shapeInstance;

    /// <summary>
    /// Uses the larger of x and y lossy scale, so a non-uniform scale never shrinks the circle:
    /// scale (2,3) with radius 0.5 gives 1.5.
    /// </summary>
    float GetScale()
    {
        Vector3 ls = transform.lossyScale;
        return Mathf.Max(ls.x, ls.y);
    }

    void UpdateCenter(FarseerRigidbody farseerRigidbody)
    {
        if (farseerRigidbody == null)
        {
            _center = transform.TransformPoint(center).XY();
        }
        else
        {
            Vector3 v1 = transform.TransformPoint(center);

            Matrix4x4 RBWorldM = farseerRigidbody.GetTranformationMatrix().inverse;
            _center = RBWorldM.MultiplyPoint(v1).XY();
        }

        // Position is pushed to the live shape in both world space and body space.
        if (_shapeInstance != null)
        {
            _shapeInstance.Position = _center.ToXnaVector();
        }
    }

    public override Shape UpdateShape(FarseerRigidbody farseerRigidbody, Shape shape)
    {
        this.UpdateCenter(farseerRigidbody);
        if (shape == null)
        {
            shape = new CircleShape(radius * GetScale(), density);
            // Remembered so later UpdateCenter calls can move this circle; a shape passed in later
            // is not stored here.
            _shapeInstance = shape as CircleShape;
            _shapeInstance.Position = _center.ToXnaVector();
        }
        else
        {
            shape.UpdateShape();
            // Recomputed on every update so a rescale of the transform changes the collision
            // radius.
            shape.Radius = radius * GetScale();
            shape.Density = density;
        }

        return shape;
    }
}
