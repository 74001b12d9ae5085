/*
 * Rescales a CanvasScaler using a screen-based UI scale from DetectScreenBasedUIScale, capped at
 * maximumAllowedScale. The original reference values are captured once, after the service is
 * ready. UpdateScale recomputes from them on each service change and, when updateEachFrame is set,
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TordeRel;
using System.Collections;

public class SetCanvasScaler: InitializationBehaviour
{
    private DetectScreenBasedUIScale screenDPI;

    public DetectScreenBasedUIScale.Mode mode;

    public bool updateEachFrame = false;

    private CanvasScaler scaler;

    private Vector2 originalReferenceResolution;

    private float originalReferencePixelsPerUnit;

    public float maximumAllowedScale = 999;

    /// <summary>
    /// The scale is re-read from the service on each access, so one UpdateScale call queries it
    /// more than once.
    /// </summary>
    public float actualScaleFactor
    {
        get
        {
            float scale = screenDPI.GetScale(mode);
            if (scale > maximumAllowedScale)
            {
                scale = maximumAllowedScale;
            }
            return scale;
        }
    }

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            this.GetService(out screenDPI)
        );

        scaler = GetComponent<CanvasScaler>();

        // Keeping the untouched originals makes repeated UpdateScale calls start from the same
        // base, instead of dividing an already divided value.
        originalReferenceResolution = this.scaler.referenceResolution;
        originalReferencePixelsPerUnit = scaler.referencePixelsPerUnit;
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        UpdateScale();
    }

    private void Update()
    {
        if (updateEachFrame)
        {
            UpdateScale();
        }
    }

    public void UpdateScale()
    {
        // Example: an original of 1920x1080 with a factor of 2 becomes 960x540.
        scaler.referenceResolution = originalReferenceResolution / actualScaleFactor;

        // At a factor of 1 or below, pixels-per-unit keeps whatever value it last had. Example: an
        // original of 100, a VisualElements scale of 1.5 and a factor of 2 give 75.
        if (actualScaleFactor > 1)
        {
            scaler.referencePixelsPerUnit = originalReferencePixelsPerUnit * screenDPI.GetScale(DetectScreenBasedUIScale.Mode.VisualElements) / actualScaleFactor;
        }
    }
}
