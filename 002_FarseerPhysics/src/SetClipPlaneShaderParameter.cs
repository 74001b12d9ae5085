/*
 * Pushes a clip plane, taken from a reference transform, into the renderer's material as the
 * _ClipPlane vector every frame, in edit mode too. The chosen axis picks which transform direction
 * is the plane normal, invert flips it, and offset moves the plane along the normal.
 */
using TordeRel;
using TordeRel.Math;
using UnityEngine;

[RequireComponent(typeof(Renderer))]
[ExecuteInEditMode]
public class SetClipPlaneShaderParameter : MonoBehaviour
{
    public Transform plane;
    public PlaneAxis planeAxis;
    public float offset;
    public bool invert;

    public enum PlaneAxis
    {
        XY,
        YZ,
        XZ
    }

    Material shaderMaterial;

    void Start()
    {
        Renderer renderer = GetComponent<Renderer>();
        // In play mode renderer.material gives this renderer its own material instance; in edit
        // mode the shared material is changed directly, so no instance is made.
        if (Application.isPlaying)
        {
            shaderMaterial = renderer.material;
        }
        else
        {
            shaderMaterial = renderer.sharedMaterial;
        }

        if (!shaderMaterial)
        {
            Debug.LogWarning("No Material set for SetClipPlaneShaderParameter");
        }
    }

    void Update()
    {
        if (!shaderMaterial || !plane)
        {
            return;
        }

        Vector3 direction;

        switch (planeAxis)
        {
            default:
            case PlaneAxis.XY:
                {
                    direction = plane.forward;
                    break;
                }
            case PlaneAxis.YZ:
                {
                    direction = plane.right;
                    break;
                }
            case PlaneAxis.XZ:
                {
                    direction = plane.up;
                    break;
                }
        }

        if (invert)
        {
            direction = -direction;
        }

        SetClipPlane(shaderMaterial, plane.position, direction, offset);
    }

    public static void SetClipPlane(Material material, Vector3 pos, Vector3 planeNormal, float offset = 0)
    {
        Vector3 normal = planeNormal.normalized;
        // Plane equation n·p + w: normal (0,1,0), position (0,2,0) and offset 0.5 give
        // (0,1,0,−2.5), which is zero at y = 2.5.
        Vector4 plane = new Vector4(normal.x, normal.y, normal.z, -Vector3.Dot(normal, pos) - offset);

        material.SetVector("_ClipPlane", plane);
    }
}
