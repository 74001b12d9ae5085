/*
 * While the parent Portal2DEntityParent reports teleporting, ignores contacts whose world contact
 * points lie beyond the entity's portal, that is, at local x above EPSILON in the portal's space;
 * otherwise contacts are unaffected. Contact points are rebuilt from the Farseer manifold: for
 * circles from the first local point, for face manifolds from the incident body's points shifted
 * onto the reference face along its normal. The parent components are looked up once, on Awake.
 */
using System;
using System.Collections.Generic;
using TordeRel.Math;
using UnityEngine;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;

public class FarseerPortalEffector : FarseerEffector
{
    Portal2DEntityParent cloneManager;
    Portal2DEntity entity;

    /// <summary>
    /// Guards Initialize so the parent lookups run only once.
    /// </summary>
    bool isInitialized;

    /// <summary>
    /// Reused buffer of world-space contact points, cleared on each check.
    /// </summary>
    List<Vector2> pts = new List<Vector2>(2);

    void Initialize()
    {
        isInitialized = true;
        cloneManager = this.GetComponentInParent<Portal2DEntityParent>();
        entity = this.GetComponentInParent<Portal2DEntity>();
    }

    void Awake()
    {
        if (isInitialized == false)
        {
            Initialize();
        }
    }

    /// <summary>
    /// Tolerance so points lying on the portal plane still count as in front: local x of 0.0005
    /// leaves the contact alone, while 0.01 ignores it.
    /// </summary>
    static readonly float EPSILON = 0.001f;

    protected override Effect _CheckEffected(Fixture fixtureA, Fixture fixtureB, Contact contact)
    {
        // Outside teleporting, portal contacts behave normally.
        if (!cloneManager.IsTeleporting())
        {
            return Effect.Unaffected;
        }

        pts.Clear();
        FarseerPhysics.Collision.Manifold m = contact.Manifold;
        FarseerPhysics.Common.Transform xfA = contact.FixtureA.Body._xf;
        FarseerPhysics.Common.Transform xfB = contact.FixtureB.Body._xf;

        if (contact.Manifold.Type == FarseerPhysics.Collision.ManifoldType.Circles)
        {
            // For a circles manifold, the local point is in body B's frame and becomes circle B's
            // center in world space.
            pts.Add(FarseerPhysics.Common.MathUtils.Mul(ref xfB, m.Points[0].LocalPoint).ToUnityVector());
        }
        else if (contact.Manifold.Type == FarseerPhysics.Collision.ManifoldType.FaceA)
        {
            // Position in world points
            for (int j = 0; j < m.PointCount; j++)
            {
                pts.Add(FarseerPhysics.Common.MathUtils.Mul(ref xfB, m.Points[j].LocalPoint).ToUnityVector());
            }

            Vector2 normal = FarseerPhysics.Common.MathUtils.Mul(xfA.q, m.LocalNormal).ToUnityVector();
            Vector2 point = FarseerPhysics.Common.MathUtils.Mul(ref xfA, m.LocalPoint).ToUnityVector();
            for (int i = 0; i < pts.Count; i++)
            {
                Vector2 diff = point - pts[i];
                pts[i] += Vector2Helper.Project(diff, normal);
            }
        }
        else
        {
            // Mirror of the FaceA case: incident points come from body A and are moved onto B's
            // reference face.
            for (int j = 0; j < m.PointCount; j++)
            {
                pts.Add(FarseerPhysics.Common.MathUtils.Mul(ref xfA, m.Points[j].LocalPoint).ToUnityVector());
            }

            Vector2 normal = FarseerPhysics.Common.MathUtils.Mul(xfB.q, m.LocalNormal).ToUnityVector();
            Vector2 point = FarseerPhysics.Common.MathUtils.Mul(ref xfB, m.LocalPoint).ToUnityVector();
            for (int i = 0; i < pts.Count; i++)
            {
                Vector2 diff = point - pts[i];
                pts[i] += Vector2Helper.Project(diff, normal);
            }
        }

        var portal = this.cloneManager.GetEntityPortal(this.entity);
        for (int i = 0; i < pts.Count; i++)
        {
            // A single point past the plane is enough to ignore the whole contact.
            Vector2 localPos = portal.transform.InverseTransformPoint(pts[i]);
            if (localPos.x > EPSILON)
            {
                return Effect.ignoreCollision;
            }
        }

        return Effect.Unaffected;
    }
}
