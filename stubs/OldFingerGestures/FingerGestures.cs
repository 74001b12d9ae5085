// Stand-in for FingerGestures' input core (OldFingerGestures): tracks the fingers each frame and raises finger down/up and pinch events.
using UnityEngine;

namespace OldFingerGestures
{
    public abstract class FingerGestures : MonoBehaviour
    {
        public delegate void FingerDownEventHandler(int fingerIndex, Vector2 fingerPos);
        public delegate void FingerUpEventHandler(int fingerIndex, Vector2 fingerPos, float timeHeldDown);
        public delegate void PinchMoveEventHandler(Vector2 fingerPos1, Vector2 fingerPos2, float delta);

        public static event FingerDownEventHandler OnFingerDown;
        public static event FingerUpEventHandler OnFingerUp;
        public static event PinchMoveEventHandler OnPinchMove;

        public static FingerGestures Instance { get; private set; }

        protected const int MaxFingers = 10;

        private readonly bool[] down = new bool[MaxFingers];
        private readonly Vector2[] position = new Vector2[MaxFingers];
        private readonly float[] downTime = new float[MaxFingers];
        private readonly bool[] readDown = new bool[MaxFingers];
        private readonly Vector2[] readPosition = new Vector2[MaxFingers];
        private int updatedFrame = -1;
        private float pinchGap = -1f;

        internal int FingerCount { get; private set; }
        internal Vector2 AverageFingerPosition { get; private set; }

        // Fills in which fingers are down this frame and where, by finger index.
        protected abstract void ReadFingers(bool[] isDown, Vector2[] fingerPosition);

        protected virtual void Awake()
        {
            if (Instance == null)
                Instance = this;
        }

        protected virtual void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        protected virtual void Update()
        {
            UpdateFingers();
        }

        // Runs once per frame, whichever of this component or a recognizer asks first.
        internal void UpdateFingers()
        {
            if (updatedFrame == Time.frameCount)
                return;
            updatedFrame = Time.frameCount;

            System.Array.Clear(readDown, 0, MaxFingers);
            ReadFingers(readDown, readPosition);

            int count = 0;
            int first = -1;
            int second = -1;
            Vector2 sum = Vector2.zero;
            for (int i = 0; i < MaxFingers; i++)
            {
                if (readDown[i])
                {
                    position[i] = readPosition[i];
                    if (!down[i])
                    {
                        down[i] = true;
                        downTime[i] = Time.time;
                        if (OnFingerDown != null)
                            OnFingerDown(i, position[i]);
                    }
                    count++;
                    sum += position[i];
                    if (first < 0)
                        first = i;
                    else if (second < 0)
                        second = i;
                }
                else if (down[i])
                {
                    down[i] = false;
                    if (OnFingerUp != null)
                        OnFingerUp(i, position[i], Time.time - downTime[i]);
                }
            }

            FingerCount = count;
            AverageFingerPosition = count > 0 ? sum / count : Vector2.zero;

            // With exactly two fingers down, a change of the gap between them is a pinch: positive
            // when they spread apart.
            if (count == 2)
            {
                float gap = Vector2.Distance(position[first], position[second]);
                if (pinchGap >= 0f && gap != pinchGap && OnPinchMove != null)
                    OnPinchMove(position[first], position[second], gap - pinchGap);
                pinchGap = gap;
            }
            else
            {
                pinchGap = -1f;
            }
        }
    }
}
