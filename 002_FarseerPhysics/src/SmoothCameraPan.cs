/*
 * Eases the camera's focus point and zoom toward targets over a smoothing time. MoveToPoint and
 * ZoomToOrthoSize store the target, stop the previous run of their coroutine and start a new one.
 * Each coroutine steps with SmoothDamp every frame until it is close enough, or until something
 * sets the camera mode away from Auto between frames. Both refresh the cursor snapper on every
 * step. Services come from AwakeEx and CameraMovement from the same object, so calls must come
 * after initialization.
 */
using TordeRel;
using Coroutines = TordeRel.Coroutines;
using System.Collections;
using UnityEngine;

public class SmoothCameraPan : InitializationBehaviour {
    private CameraMovement cameraMovement;
    private CameraProjection camProjection;
    private ViewCamera viewCamera;
    private FrameRate frameRate;

    private Vector2 desiredPosition;
    private float desiredOrthoSize;

    private Coroutines.CustomCoroutines.CoroutineEx moveCoroutine;
    private Coroutines.CustomCoroutines.CoroutineEx zoomCoroutine;

    protected override IEnumerable AwakeEx() {
        yield return WaitAll(
            base.AwakeEx(),
            GetService(out camProjection),
            GetService(out viewCamera),
            GetService(out frameRate)
        );

        cameraMovement = GetComponent<CameraMovement>();
    }

    public void MoveToPoint(Vector2 position, float time) {
        desiredPosition = position;

        if (moveCoroutine != null) {
            moveCoroutine.Stop();
        }
        // A time of zero jumps straight to the target without starting a coroutine, though any
        // running move has already been stopped.
        if (time == 0) {
            viewCamera.SetFocusPoint(desiredPosition);
        } else {
            moveCoroutine = StartCoroutine(MoveCoroutine(time));
        }
    }

    public void ZoomToOrthoSize(float orthoSize, float time) {
        // The target is clamped to the projection's allowed range. For example, asking for 100
        // with a maximum of 30 zooms to 30.
        desiredOrthoSize = Mathf.Clamp(orthoSize, camProjection.minOrthographicSize, camProjection.maxOrthographicSize);

        if (zoomCoroutine != null) {
            zoomCoroutine.Stop();
        }
        zoomCoroutine = StartCoroutine(ZoomCoroutine(time));
    }

    private IEnumerable MoveCoroutine(float time) {
        // Wait one frame, as the next frame will be regular again.
        yield return null;

        Vector2 velocity = Vector2.zero;

        do {
            var focusPoint = viewCamera.GetFocusPoint();
            // Stops once within 0.1 world units, since the squared distance is compared with 0.01.
            if ((desiredPosition - focusPoint).sqrMagnitude < 0.01f) {
                break;
            }


            // Speed is capped at 1000 units per second.
            Vector2 currentPosition = Vector2.SmoothDamp(focusPoint, desiredPosition, ref velocity, time, 1000f, Time.deltaTime);
            viewCamera.SetFocusPoint(currentPosition);
            // Setting Auto on every step keeps the loop going. Another component that switches the
            // mode between frames ends it.
            cameraMovement.cameraMode = CameraMovement.CameraMode.Auto;
            frameRate.AdjustTargetFPS(FrameRate.FPSConfig.Default);
            CursorPositionSnapper.instance.UpdateElementNow();
            yield return null;
        } while (cameraMovement.cameraMode == CameraMovement.CameraMode.Auto);
    }

    private IEnumerable ZoomCoroutine(float time) {
        // The target is expressed as a zoom factor fixed at start, so an ortho size of 10 with a
        // base of 5 aims for factor 2.
        float desiredZoomFactor = desiredOrthoSize / camProjection.baseOrthoSize;

        float velocity = 0;

        do {
            if (Mathf.Abs(desiredZoomFactor - camProjection.orthographicZoom) < 0.01f) {
                break;
            }

            // Mathf.SmoothDamp treats a zero time as a tiny minimum, so a zoom time of 0 reaches
            // the target almost in one frame.
            float currentZoomfactor = Mathf.SmoothDamp(camProjection.orthographicZoom, desiredZoomFactor, ref velocity, time);

            // The remaining per-frame change in zoom factor is divided by constantZoomFactor
            // before ZoomCamera receives it.
            cameraMovement.ZoomCamera((currentZoomfactor - camProjection.orthographicZoom) / cameraMovement.constantZoomFactor, CameraMovement.CameraMode.Auto);
            CursorPositionSnapper.instance.UpdateElementNow();
            yield return null;
        } while (cameraMovement.cameraMode == CameraMovement.CameraMode.Auto);
    }
}
