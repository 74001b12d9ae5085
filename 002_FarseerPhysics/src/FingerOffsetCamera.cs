/*
 * Pans the camera vertically when the joint mover selects a joint, and pans it back by the same
 * amount on deselect. The handlers are subscribed only after AwakeEx has resolved its services.
 * Each move runs as a coroutine that applies equal steps once per fixed update. It only runs when
 * the input actions allow a finger offset. The offset size depends on the current orthographic
 * zoom.
 */
using TordeRel;
using System.Collections;
using UnityEngine;
using TordeRel.Coroutines.CustomCoroutines;

public class FingerOffsetCamera : InitializationBehaviour {
    private CoroutineEx _moveCameraCoroutine;

    private Vector2 planeFocusPosition;

    private BridgeController bridgeController;
    private CameraProjection camProjection;
    private CameraMovement cameraMover;
    private JointMover jointMover;
    private ConstructionPlane constructionPlane;
    private IngameInputActions inputActions;

    protected override IEnumerable AwakeEx() {
        yield return WaitAll(
            base.AwakeEx(),
            GetService(out bridgeController),
            GetService(out camProjection),
            GetService(out cameraMover),
            GetService(out jointMover),
            GetService(out inputActions)
        );

        jointMover.JointSelected += OnJointSelected;
        jointMover.JointDeselected += OnJointDeselected;
    }

    private void OnJointSelected(JointMovement jointMovement) {
        MoveCamera(GetOffset(), 0.1f);
    }

    private void OnJointDeselected(JointMovement jointMovement) {
        MoveCamera(-GetOffset(), 0.1f);
    }

    private float GetOffset() {
        // InverseLerp clamps to 0 to 1. A zoom of 10 or less gives 0.5, 35 or more gives 2, and
        // 22.5 gives 1.25.
        var baseLoe = Mathf.InverseLerp(10.0f, 35.0f, camProjection.orthographicZoom);

        float offset = Mathf.Lerp(0.5f, 2f, baseLoe);
        return offset;
    }


    private void MoveCamera(float yOffset, float time) {
        if (inputActions.UseFingerOffset()) {
            // A move that is stopped early keeps only the steps it has already applied.
            if (_moveCameraCoroutine != null) {
                _moveCameraCoroutine.Stop();
            }
            _moveCameraCoroutine = StartCoroutine(MoveCameraCoroutine(new Vector2(0, yOffset), time));
        }
    }

    private IEnumerable MoveCameraCoroutine(Vector2 offset, float time) {
        // A time of 0.1 with a fixedDeltaTime of 0.02 gives 5 steps, each one fifth of the offset.
        // If steps rounds to 0, the division is never applied because the loop condition fails
        // first.
        int steps = Mathf.RoundToInt(time / Time.fixedDeltaTime);
        Vector2 offsetStep = offset / steps;
        // Once the bridge simulation is running, the remaining steps are dropped.
        while (steps > 0 && !bridgeController.isSimulationRunning) {
            steps -= 1;

            cameraMover.PanCamera(Vector2.zero, -offsetStep, CameraMovement.CameraMode.Manually);

            yield return new WaitForFixedUpdate();
        }
    }
}
