using TordeRel;
using UnityEngine;


/// <summary>
/// Increases the scale of the attached gameObject when camera is zoomed out.
/// </summary>
public class JointHandleScaler : MonoBehaviour
{
    [Tooltip("Scale to use if zoomed in, camera is close.")]
    [SerializeField] private float zoomedInScale = 1;

    [Tooltip("Scale to use if zoomed out, camera is far away.")]
    [SerializeField] private float zoomedOutScale = 2.5f;

    /// <summary>
    /// Reference zoom size; a max orthographic size of 120 keeps the zoom factor equal to the lerp
    /// value.
    /// </summary>
    private float refValue = 120;

    private CameraProjection camProjection;

    private Vector3 baseScale = Vector3.one; // the tranform.localScale of the attached gameobject in Awake

    void Awake()
    {
        // Caches the prefab's scale so the zoom factor multiplies it instead of compounding on
        // itself.
        baseScale = transform.localScale;
    }

    void OnEnable()
    {
        camProjection = Injection.Get<CameraProjection>(this);      // We cant accuire it in Awake, since it does not esist at moment
        camProjection.Changed += CamProjection_Changed;
        // Applies the current zoom at once instead of waiting for the first change.
        CamProjection_Changed(camProjection);
    }

    void OnDisable()
    {
        camProjection.Changed -= CamProjection_Changed;
    }

    void CamProjection_Changed(IDependencyObject obj)
    {
        if (camProjection == null)
            return;

        // Mathf.Lerp clamps, so the scale stays between zoomedInScale and zoomedOutScale: with
        // lerp 0.5 and max size 120 it is 1.75 times the base scale.
        transform.localScale = Mathf.Lerp(zoomedInScale, zoomedOutScale, camProjection.orthographicSizeLerpValue * (camProjection.maxOrthographicSize / refValue)) * baseScale;
    }
}
