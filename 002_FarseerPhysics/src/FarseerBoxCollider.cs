/*
 * Builds a four-corner Farseer polygon from a box given by center and size in this object's local
 * space. Corners go through the transform into world space and, when a rigidbody is supplied, on
 * into that body's local frame via the inverse of its transformation matrix. UpdateShape refills
 * the shared vertex list, creates a PolygonShape on the first call and otherwise asks the existing
 * shape to refresh, then sets density either way.
 */
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using UnityEngine;

public class FarseerBoxCollider : FarseerCollider
{
    public Vector2 center = Vector2.zero;
    public Vector2 size = Vector2.one;

    /// <summary>
    /// Reused on every update; UpdateVertices clears it first, so it always holds exactly the four
    /// corners.
    /// </summary>
    FarseerPhysics.Common.Vertices vertices = new FarseerPhysics.Common.Vertices(4);

    void UpdateVertices(FarseerRigidbody farseerRigidbody, FarseerPhysics.Common.Vertices verts)
    {
        verts.Clear();
        // Half extents: size (2,1) gives hSize (1,0.5), so corners sit at center ±1 in x and ±0.5
        // in y, added in counter-clockwise order.
        Vector2 hSize = size / 2f;

        if (farseerRigidbody == null)
        {
            verts.Add(transform.TransformPoint(center + new Vector2(-hSize.x, -hSize.y)).XY().ToXnaVector());
            verts.Add(transform.TransformPoint(center + new Vector2(hSize.x, -hSize.y)).XY().ToXnaVector());
            verts.Add(transform.TransformPoint(center + new Vector2(hSize.x, hSize.y)).XY().ToXnaVector());
            verts.Add(transform.TransformPoint(center + new Vector2(-hSize.x, hSize.y)).XY().ToXnaVector());
        }
        else
        {
            Vector3 v1 = transform.TransformPoint(center + new Vector2(-hSize.x, -hSize.y));
            Vector3 v2 = transform.TransformPoint(center + new Vector2(hSize.x, -hSize.y));
            Vector3 v3 = transform.TransformPoint(center + new Vector2(hSize.x, hSize.y));
            Vector3 v4 = transform.TransformPoint(center + new Vector2(-hSize.x, hSize.y));

            // Inverting the body's matrix turns the world-space corners into body-local points,
            // which is where a fixture's vertices must be expressed.
            Matrix4x4 rBWorldM = farseerRigidbody.GetTranformationMatrix().inverse;
            verts.Add(rBWorldM.MultiplyPoint(v1).XY().ToXnaVector());
            verts.Add(rBWorldM.MultiplyPoint(v2).XY().ToXnaVector());
            verts.Add(rBWorldM.MultiplyPoint(v3).XY().ToXnaVector());
            verts.Add(rBWorldM.MultiplyPoint(v4).XY().ToXnaVector());
        }
    }

    public override Shape UpdateShape(FarseerRigidbody farseerRigidbody, Shape shape)
    {
        this.UpdateVertices(farseerRigidbody, vertices);
        if (shape == null)
        {
            shape = new PolygonShape(vertices, this.density);
        }
        else
        {
            // Density is still reassigned below in both branches, so an edited density reaches an
            // existing shape.
            shape.UpdateShape();
        }

        shape.Density = this.density;
        return shape;
    }
}
