// Stand-in for Dreamteck Splines (Dreamteck.Splines): spline users keep their spline, mode, distance and rotation offset; nothing moves.
using UnityEngine;

namespace Dreamteck.Splines
{
    public class SplineComputer : MonoBehaviour
    {
    }

    public class TransformModule
    {
        public Vector3 rotationOffset;
    }

    public class SplineUser : MonoBehaviour
    {
        [SerializeField]
        private SplineComputer _computer;
        private readonly TransformModule _motion = new TransformModule();

        public SplineComputer computer
        {
            get { return _computer; }
            set { _computer = value; }
        }

        public TransformModule motion
        {
            get { return _motion; }
        }
    }

    public class SplineTracer : SplineUser
    {
    }

    public class SplineFollower : SplineTracer
    {
    }

    public class SplinePositioner : SplineTracer
    {
        public enum Mode
        {
            Percent,
            Distance
        }

        private float _distance;

        public Mode mode { get; set; }

        public void SetDistance(float distance, bool checkTriggers = false)
        {
            _distance = distance;
        }
    }
}
