// Stand-in for the FingerGestures input provider with native input (OldFingerGestures): fingers are the touches, or the mouse buttons when nothing touches.
using UnityEngine;

namespace OldFingerGestures
{
    public class TouchScreenGesturesWithNativeInput : FingerGestures
    {
        public bool useNativeInput;

        // A touch's finger id is its finger index; without touches, mouse button n is finger n at the
        // mouse position.
        protected override void ReadFingers(bool[] isDown, Vector2[] fingerPosition)
        {
            int touchCount = Input.touchCount;
            if (touchCount > 0)
            {
                for (int i = 0; i < touchCount; i++)
                {
                    Touch touch = Input.GetTouch(i);
                    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                        continue;
                    if (touch.fingerId < 0 || touch.fingerId >= isDown.Length)
                        continue;
                    isDown[touch.fingerId] = true;
                    fingerPosition[touch.fingerId] = touch.position;
                }
                return;
            }

            for (int button = 0; button < 3; button++)
            {
                if (Input.GetMouseButton(button))
                {
                    isDown[button] = true;
                    fingerPosition[button] = Input.mousePosition;
                }
            }
        }
    }
}
