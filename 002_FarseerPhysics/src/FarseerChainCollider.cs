/*
 * Turns a serialized list of local points into a Farseer chain, open or looped. Both SetVertices
 * and UpdateVertices treat a list whose first and last points are equal as closed: they set loop
 * and drop the repeated last point, leaving the loop flag to close the chain. Points are placed in
 * world space, or in the rigidbody's local frame when one is given, and UpdateShape creates the
 * ChainShape once and later only refreshes it.
 */
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using UnityEngine;

public class FarseerChainCollider : FarseerCollider
{
    /// <summary>
    /// Once true, it stays true; the checks below only ever OR into it.
    /// </summary>
    public bool loop;

    [SerializeField]
    List<Vector2> _vertices = new List<Vector2>();

    FarseerPhysics.Common.Vertices vertices = new FarseerPhysics.Common.Vertices(0);

    public void SetVertices(List<Vector2> verts)
    {
        // E.g. [A,B,C,A] sets loop and becomes [A,B,C]. The list needs at least one point, since
        // an empty one fails on indexing; the caller's list itself is trimmed and kept, not
        // copied.
        loop = loop || verts[0] == verts[verts.Count - 1];
        if (loop && verts[0] == verts[verts.Count - 1])
        {
            verts.RemoveAt(verts.Count - 1);
        }

        _vertices = verts;
        // Fills the world-space vertices right away, with no rigidbody involved.
        UpdateVertices(null, vertices);
    }

    void UpdateVertices(FarseerRigidbody farseerRigidbody, Vertices verts)
    {
        verts.Clear();

        if (farseerRigidbody == null)
        {
            for (int i = 0; i < _vertices.Count; i++)
            {
                verts.Add(transform.TransformPoint(_vertices[i]).XY().ToXnaVector());
            }
        }
        else
        {
            Matrix4x4 RBWorldM = farseerRigidbody.GetTranformationMatrix().inverse;
            for (int i = 0; i < _vertices.Count; i++)
            {
                Vector3 v = transform.TransformPoint(_vertices[i]);
                verts.Add(RBWorldM.MultiplyPoint(v).XY().ToXnaVector());
            }
        }

        // Repeated on the transformed points, so a closing duplicate is caught even when the list
        // came from serialization rather than SetVertices.
        loop = loop || verts[0] == verts[verts.Count - 1];
        if (loop && verts[0] == verts[verts.Count - 1])
        {
            verts.RemoveAt(verts.Count - 1);
        }
    }

    public override Shape UpdateShape(FarseerRigidbody farseerRigidbody, Shape shape)
    {
        this.UpdateVertices(farseerRigidbody, vertices);
        if (shape == null)
        {
            // The loop flag is passed only here at creation; later updates do not hand it to the
            // existing shape.
            shape = new ChainShape(vertices, loop);
        }
        else
        {
            shape.UpdateShape();
        }

        return shape;
    }
}
