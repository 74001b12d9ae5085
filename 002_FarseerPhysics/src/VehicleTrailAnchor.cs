/*
 * Switches the trail material of a Portal2D entity between a clipped material instance and the
 * shared material. While a clone exists, SetClipPlane writes four bounding planes around the
 * portal into _ClipMatrix and passes the material to VehicleTrailManager. After a clone is
 * deactivated, or on enable or disable, SetNormalShader waits one second before returning to the
 * shared material. Any pending delay is cancelled whenever a new clip plane is set.
 */
using TordeRel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VehicleTrailAnchor : MonoBehaviour
{
    public string materialMapping = "main";
    public float portalSizeX = 1f;
    public float portalSizeY = 1f;
    public float portalOffsetY = 1f;
    private VehicleTrailManager trailManager;
    private Portal2DEntity entity;
    private Portal2DEntityParent entityParent;
    private Portal2DEntityMaterialPropertyManager materialManager;
    private TordeRel.Coroutines.CustomCoroutines.CoroutineEx normalSetCoroutine;

    /// <summary>
    /// Each reference is resolved once and kept.
    /// </summary>
    void Init()
    {
        if (this.trailManager == null)
        {
            trailManager = TordeRel.Injection.Get<VehicleTrailManager>(this);
        }
        if (materialManager == null)
        {
            materialManager = GetComponentInParent<Portal2DEntityMaterialPropertyManager>();
        }
        if (this.entity == null)
        {
            entity = GetComponentInParent<Portal2DEntity>();
        }
        if (this.entityParent == null)
        {
            entityParent = GetComponentInParent<Portal2DEntityParent>();
        }
    }

    void OnEnable()
    {
        Init();
        ResetCoroutine();
        // The anchor registers with the trail manager before subscribing, then schedules the
        // return to the normal material.
        trailManager.RegisterAnchor(this);

        entityParent.OnCloneCreated += SetClipPlane;
        entityParent.OnCloneDeactivated += SetNormalShader;

        SetNormalShader(null);
    }

    void OnDisable()
    {
        trailManager.UnRegisterAnchor(this);
        // On disable, the shared material is requested at once, in addition to the delayed request
        // below.
        materialManager.RequestSharedMaterialSet(materialMapping, this);

        entityParent.OnCloneCreated -= SetClipPlane;
        entityParent.OnCloneDeactivated -= SetNormalShader;

        SetNormalShader(null);
    }

    private void ResetCoroutine()
    {
        if (normalSetCoroutine == null)
        {
            return;
        }
        normalSetCoroutine.Stop();
        normalSetCoroutine = null;
    }

    /// <summary>
    /// The master clips against the portal it is passing. A clone uses the partner portal, which is
    /// the side it appears from.
    /// </summary>
    public void SetClipPlane(Portal2D portal)
    {
        Vector3 pos;
        Vector3 normal;
        if (entity.isMaster)
        {
            portal.GetClipPlane(out pos, out normal);
        }
        else
        {
            Portal2D parentPortal = portal.FindPartnerPortal();
            parentPortal.GetClipPlane(out pos, out normal);
        }

        this.SetClipPlane(pos, normal);
    }

    public void SetNormalShader(Portal2D portal)
    {
        ResetCoroutine();
        if (trailManager != null)
        {
            // The coroutine runs on the trail manager, and its handle is kept so ResetCoroutine
            // can cancel it.
            normalSetCoroutine = trailManager.StartCoroutine(SetNormalAfterDelay(1f));
        }
    }

    System.Collections.IEnumerable SetNormalAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        materialManager.RequestSharedMaterialSet(materialMapping, this);
        // The clip flag is only switched off if an instance still exists after the shared-material
        // request.
        if (materialManager.HasMaterialInstance(materialMapping))
        {
            Material material = materialManager.GetMaterialInstance(materialMapping);
            material.SetFloat("_UseClipPlane", 0);
        }
    }

    public void SetClipPlane(Vector3 pos, Vector3 planeNormal, float offset = 0f)
    {
        ResetCoroutine();
        materialManager.RequestMaterialInstanceSet(materialMapping, this);
        Material material = materialManager.GetMaterialInstance(materialMapping);
        material.SetFloat("_UseClipPlane", 1);

        // Each axis is rotated a further 90° about z. A normal of (1,0,0) gives top (0,1,0), right
        // (-1,0,0) and bottom (0,-1,0).
        Vector3 normalLeft = planeNormal.normalized;
        Vector3 normalTop = Quaternion.Euler(0, 0, 90) * normalLeft;

        Vector3 normalRight = Quaternion.Euler(0, 0, 90) * normalTop;
        Vector3 normalBottom = Quaternion.Euler(0, 0, 90) * normalRight;

        Matrix4x4 matrix4X4 = new Matrix4x4();

        // Row 0 passes through pos. Row 2 is portalSizeX further along the left normal. Rows 1 and
        // 3 sit half the height on either side, shifted by portalOffsetY.
        matrix4X4.SetRow(0, GetPlaneVector(normalLeft, pos, offset));
        matrix4X4.SetRow(1, GetPlaneVector(normalTop, pos + normalBottom * (portalSizeY / 2f - portalOffsetY), offset));
        matrix4X4.SetRow(2, GetPlaneVector(normalRight, pos + normalLeft * portalSizeX, offset));
        matrix4X4.SetRow(3, GetPlaneVector(normalBottom, pos + normalTop * (portalSizeY / 2f + portalOffsetY), offset));
        material.SetMatrix("_ClipMatrix", matrix4X4);
        trailManager.SetTrailMaterial(this, material);
    }

    /// <summary>
    /// Plane coefficients (n, d) with d = −n·pos − offset. A normal of (1,0,0) through (2,0,0) with
    /// zero offset gives (1,0,0,-2).
    /// </summary>
    private Vector4 GetPlaneVector(Vector3 normal, Vector3 pos, float offset)
    {
        return new Vector4(normal.x, normal.y, normal.z, -Vector3.Dot(normal, pos) - offset);
    }
}
