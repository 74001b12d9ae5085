/*
 * Lets the player move and rotate portals with the mouse during the Build state. A left or right
 * button press picks the portal under the cursor by raycast. Holding the left button drags it over
 * the construction plane, clamped to the portal's move area. Holding the right button turns it in
 * rotationStep increments driven by vertical mouse travel, and releasing either button drops the
 * selection.
 */
using TordeRel;
using System.Collections;
using UnityEngine;

public class PortalMover : InitializationBehaviour {

    public float rotationStep = 15f;

    private float mouseSensitivity = 50f;
    /// <summary>
    /// Vertical pixels per rotation step, Screen.height / 50; on a 1080-pixel screen that is 21.6.
    /// </summary>
    private float pixelsPerRotationStep;
    private Vector3 lastMousePosition;
    private float mouseDeltaAccumulator;

    private IngameInputHandlerTouch stuntsInput;
    private Portal selectedPortal;
    /// <summary>
    /// Offset from the plane hit to the portal centre, kept so the portal does not jump to the
    /// cursor when dragging starts.
    /// </summary>
    private Vector3 cursorOffset;

    private CameraPerspectiveEditor cameraPerspectiveEditor;

    protected override IEnumerable AwakeEx() {
        yield return InitializationBehaviour.WaitAll(base.AwakeEx(), GetService(ref cameraPerspectiveEditor));
        pixelsPerRotationStep = Screen.height / mouseSensitivity;
    }

    void Update() {
        // Input is ignored outside the Build state, so portals stay fixed while driving or
        // simulating.
        if (LevelStateManager.instance.state != LS.Build) {
            return;
        }
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) {
            PickPortal();
            lastMousePosition = Input.mousePosition;
            mouseDeltaAccumulator = 0;
        } else if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)) {
            ReleasePortal();
        }

        if (selectedPortal != null && Input.GetMouseButton(0)) {
            DragPortal();
        } else if (selectedPortal != null && Input.GetMouseButton(1)) {
            RotatePortal();
        }
    }

    private void PickPortal() {
        Ray ray = cameraPerspectiveEditor.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Portal2D"))) {
            selectedPortal = hit.transform.GetComponent<Portal>();
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Construction Plane"))) {
                cursorOffset = selectedPortal.transform.position - hit.point;
                // Zeroed so the offset never shifts the portal's depth.
                cursorOffset.z = 0;
            }
        }
    }

    private void ReleasePortal() {
        selectedPortal = null;
    }

    private void RotatePortal() {
        float mouseDelta = (Input.mousePosition.y - lastMousePosition.y);
        mouseDeltaAccumulator += mouseDelta;
        // At most one step happens per frame; the accumulator then resets, so travel beyond the
        // threshold is dropped.
        if (Mathf.Abs(mouseDeltaAccumulator) >= pixelsPerRotationStep) {
            if (mouseDeltaAccumulator > 0) {
                selectedPortal.transform.Rotate(new Vector3(0, 0, rotationStep));
            } else {
                selectedPortal.transform.Rotate(new Vector3(0, 0, -rotationStep));
            }
            mouseDeltaAccumulator = 0;
        }
        lastMousePosition = Input.mousePosition;
    }

    private void ReleaseAndRotatePortal() {
        if (selectedPortal != null) {
            selectedPortal.transform.Rotate(new Vector3(0, 0, rotationStep));
        }
        selectedPortal = null;
    }

    private void DragPortal() {
        if (selectedPortal.portalMoveArea == null) {
            return;
        }

        Ray ray = cameraPerspectiveEditor.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Construction Plane"))) {
            Vector3 position = hit.point + cursorOffset;
            position.z = selectedPortal.transform.position.z;

            Collider c = selectedPortal.portalMoveArea.GetComponentInChildren<Collider>();
            // Casts from 10 units in front straight back against the area collider alone, to test
            // whether the new spot lies over the move area.
            ray.origin = position + Vector3.forward * 10f;
            ray.direction = Vector3.back;

            RaycastHit h;
            if (c.Raycast(ray, out h, Mathf.Infinity)) {
                selectedPortal.transform.position = position;
            } else {

                // Outside the area: casts 360 rays at one-degree intervals in the z = 0 plane and
                // keeps the nearest hit, placing the portal at the closest edge point found.
                position.z = 0;
                ray.origin = position;

                float distance = Mathf.Infinity;
                for (int d = 0; d < 360; d++) {
                    ray.direction = Quaternion.AngleAxis(d, Vector3.forward) * Vector3.right;
                    if (c.Raycast(ray, out h, Mathf.Infinity)) {
                        float currentDistance = Vector3.Distance(h.point, ray.origin);
                        if (currentDistance < distance) {
                            position = h.point;
                            distance = currentDistance;
                        }
                    }
                }
                position.z = selectedPortal.transform.position.z;
                selectedPortal.transform.position = position;
            }
        }
    }
}
