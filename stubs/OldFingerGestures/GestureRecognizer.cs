// Stand-in for FingerGestures' gesture recognizers (OldFingerGestures): drag and long press, recognized from the fingers each frame.
using UnityEngine;

namespace OldFingerGestures
{
    public abstract class GestureRecognizer : MonoBehaviour
    {
        public int RequiredFingerCount = 1;
        public float MoveTolerance = 5f;

        private bool tracking;
        private bool waitForRelease;

        public Vector2 StartPosition { get; private set; }
        protected float StartTime { get; private set; }

        // A gesture starts when exactly RequiredFingerCount fingers are down and ends when that
        // number changes; after an end with fingers still down, the next one waits until all are up.
        protected virtual void Update()
        {
            FingerGestures fingerGestures = FingerGestures.Instance;
            if (fingerGestures == null)
                return;
            fingerGestures.UpdateFingers();

            int count = fingerGestures.FingerCount;
            Vector2 position = fingerGestures.AverageFingerPosition;

            if (tracking && count != RequiredFingerCount)
            {
                tracking = false;
                waitForRelease = count > 0;
                OnGestureEnd();
            }
            if (count == 0)
                waitForRelease = false;

            if (!tracking && !waitForRelease && count == RequiredFingerCount)
            {
                tracking = true;
                StartPosition = position;
                StartTime = Time.time;
                OnGestureBegin();
            }

            if (tracking)
                OnGestureTrack(position);
        }

        protected virtual void OnGestureBegin()
        {
        }

        protected abstract void OnGestureTrack(Vector2 position);

        protected virtual void OnGestureEnd()
        {
        }
    }

    public class DragGestureRecognizer : GestureRecognizer
    {
        public delegate void EventDelegate(DragGestureRecognizer source);

        public event EventDelegate OnDragMove;

        private bool dragging;
        private Vector2 lastPosition;

        public Vector2 Position { get; private set; }
        public Vector2 MoveDelta { get; private set; }

        protected override void OnGestureBegin()
        {
            dragging = false;
        }

        // The drag starts once the fingers leave MoveTolerance around the start; from then on every
        // change of position is a move, its delta taken from the previous one.
        protected override void OnGestureTrack(Vector2 position)
        {
            if (!dragging)
            {
                if ((position - StartPosition).magnitude <= MoveTolerance)
                    return;
                dragging = true;
                lastPosition = StartPosition;
            }
            if (position == lastPosition)
                return;

            Position = position;
            MoveDelta = position - lastPosition;
            lastPosition = position;
            if (OnDragMove != null)
                OnDragMove(this);
        }

        protected override void OnGestureEnd()
        {
            dragging = false;
            MoveDelta = Vector2.zero;
        }
    }

    public class LongPressGestureRecognizer : GestureRecognizer
    {
        public delegate void EventDelegate(LongPressGestureRecognizer source);

        public event EventDelegate OnLongPress;

        public float Duration = 1f;

        private bool done;

        protected override void OnGestureBegin()
        {
            done = false;
        }

        // Fires once when the fingers stayed within MoveTolerance of the start for Duration seconds;
        // moving further first cancels this press.
        protected override void OnGestureTrack(Vector2 position)
        {
            if (done)
                return;
            if ((position - StartPosition).magnitude > MoveTolerance)
            {
                done = true;
                return;
            }
            if (Time.time - StartTime >= Duration)
            {
                done = true;
                if (OnLongPress != null)
                    OnLongPress(this);
            }
        }
    }
}
