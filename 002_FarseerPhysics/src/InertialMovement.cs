/*
 * Tracks a 2D position that follows drag deltas and keeps gliding after release with decaying
 * velocity. Callers pair BeginDrag, Drag and EndDrag with one UpdatePosition per frame.
 * UpdatePosition estimates velocity while dragging and applies it after release, and it reports
 * whether the position moved since the previous update.
 */
using System;
using UnityEngine;

public class InertialMovement {
    private Vector2 _position;
    private Vector2 previousPosition;

    [NonSerialized]
    public Vector2 velocity;

    private bool isDragging;

    public Vector2 position {
        get {
            return _position;
        }
        // Assigning the position also resets previousPosition, so a jump is neither reported as a
        // change nor counted as drag velocity.
        set {
            _position = value;
            previousPosition = value;
        }
    }

    [NonSerialized]
    public float decelerationRate = 0.95f;

    public void BeginDrag() {
        velocity = Vector2.zero;
        isDragging = true;
    }

    public void Drag(Vector2 delta) {
        _position += delta;
    }

    public void EndDrag() {
        isDragging = false;
    }

    public bool UpdatePosition() {
        float unscaledDeltaTime = Time.unscaledDeltaTime;

        if (!isDragging && velocity != Vector2.zero) {
            UpdateVelocityAndPosition(unscaledDeltaTime);
        }

        if (isDragging) {
            UpdateVelocity(unscaledDeltaTime);
        }

        if (previousPosition != _position) {
            previousPosition = _position;
            return true;
        }
        return false;
    }

    private void UpdateVelocityAndPosition(float unscaledDeltaTime) {
        for (int i = 0; i < 2; i++) {
            // The per-second decay factor is 1 - decelerationRate. At 0.95 that is 0.05 per
            // second, or about 0.953 per frame at 60 FPS.
            velocity[i] = velocity[i] * Mathf.Pow(1 - decelerationRate, unscaledDeltaTime);
            // Any axis slower than 1 unit per second snaps to zero, which ends the glide.
            if (Mathf.Abs(velocity[i]) < 1) {
                velocity[i] = 0;
            }
            _position[i] += velocity[i] * unscaledDeltaTime;
        }
    }

    private void UpdateVelocity(float unscaledDeltaTime) {
        var frameVelocity = (_position - previousPosition) / unscaledDeltaTime;
        // Blends toward this frame's drag speed with weight dt * 10, about 0.16 at 60 FPS. Lerp
        // clamps the weight at 1.
        velocity = Vector3.Lerp(velocity, frameVelocity, unscaledDeltaTime * 10);
    }
}
