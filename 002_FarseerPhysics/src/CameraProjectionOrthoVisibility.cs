/*
 * Sets this Visibility to shown only while cameraProjection.perspectiveAmount is exactly zero,
 * re-checked each time OnServiceChanged runs.
 */
using UnityEngine;
using System.Collections;
using TordeRel;

public class CameraProjectionOrthoVisibility : Visibility
{
    CameraProjection cameraProjection;

	protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(),
                             GetService(ref cameraProjection));
}

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        // Exact equality, so any nonzero perspectiveAmount, however small, hides it.
        SetVisible(cameraProjection.perspectiveAmount == 0);
    }
}
