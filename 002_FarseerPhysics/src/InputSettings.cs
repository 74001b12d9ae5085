/*
 * Holds inspector-tuned input thresholds that the drag and long-press gesture setup reads. The
 * move tolerance is converted from centimeters to pixels with a pixel floor, and separate
 * long-press durations are kept for touch and mouse.
 */
using System;
using TordeRel;
using UnityEngine;

public  class InputSettings : InitializationBehaviour
{
    [Header("Shared Settings for Building and Joint Movement")]
    [Tooltip("The move tolerance for\n * dragging to build and \n * long presses for joint movement.")]
    [SerializeField] MoveTolerance _moveTolerance;


    [Header("Joint Movement")]
    [SerializeField] LongPressDuration _longPressDuration;





    public float moveTolerance
    {
        get
        {
            // Example: 0.14 cm at 100 dots per cm gives 14 px, above the 10 px floor; at 50 dots
            // per cm it gives 7 px, so 10 is returned.
            return Mathf.Max( _moveTolerance.inCentimeters * ScreenDimension.GetDotsPerCentimeter(), _moveTolerance.minimumInPixels);
        }
    }

    public float longPressDuration
    {
        get
        {
            // On devices without touch support a positive mouse duration is used; otherwise the
            // touch duration applies.
            if (!Input.touchSupported && _longPressDuration.mouse > 0)
                return _longPressDuration.mouse;
            else
                return _longPressDuration.touch;
        }
    }



    /// <summary>
    /// Serializable so its fields are edited and stored in the inspector as part of InputSettings.
    /// </summary>
    [Serializable]
    public class MoveTolerance
    {
        [Tooltip ("The requested move tolerance in centimeters. This is being converted into move tolerance in pixels internally based on the device's DPI. If the resulting tolerance in pixels is too small it will be clamped to minimumInPixels.")]
        public float inCentimeters = 0.14f;
        [Tooltip ("The move tolerance in pixels is being calculated from the inCentimeters value and the DPI of the device. If the resulting tolerance in pixels is too small it will be clamped to this value.")]
        public float minimumInPixels = 10f;
    }

    [Serializable]
    public class LongPressDuration
    {
        public float touch = 0.4f;
        public float mouse = 0.25f;
    }
}
