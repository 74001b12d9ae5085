/*
 * Answers static questions about input: whether the gesture system uses native input, whether the
 * platform has touch or mouse, and whether mouse or pen input is active.
 */
using CalraFen;
using OldFingerGestures;
using UnityEngine;

public static class DeviceInput {
    /// <summary>
    /// Cached tri-state where 0 means not yet checked, 1 native and -1 not native; it is set to -1
    /// before checking, so a missing FingerGestures instance is never looked up again.
    /// </summary>
    private static int _isUsingNativeInput = 0;

    public static bool isUsingNativeInput {
        get {
            if (_isUsingNativeInput == 0) {
                _isUsingNativeInput = -1;
                if (FingerGestures.Instance) {
                    TouchScreenGesturesWithNativeInput gesture = FingerGestures.Instance as TouchScreenGesturesWithNativeInput;
                    if (gesture != null) {
                        _isUsingNativeInput = (gesture.useNativeInput == true) ? 1 : -1;
                    }
                }
            }
            return _isUsingNativeInput == 1;
        }
    }

    public static bool IsPlatformWithTouchInput() {
        return Input.touchSupported || Input.mousePresent;
    }

    public static bool IsMouse() {
        if (Input.touchCount > 0) {
            //-> Touch input
            return false;
        }

        if (MouseInputDelegator.MouseChanged()) //is using mouse - resulting in touchcount 0!!!
        {
            return true;
        }

        return false;
    }

    public static bool IsUsingPen() {
        if (!IsPlatformWithTouchInput()) {
            return false; //PC or Mac with Keyboard&Mouse are default
        }
        // Off touch or mouse platforms this is always false; otherwise holding Delete or mouse use
        // counts as pen.
        return Input.GetKey(KeyCode.Delete) || IsMouse();
    }
}
