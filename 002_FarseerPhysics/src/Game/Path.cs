/*
 * Stores a chain of 2D nodes, each holding a local position and its length along the path, and
 * maps a length along the path to a world position. PathToWorldPosition wraps the length on a
 * closed path or clamps it on an open one. GetSegment then binary-searches the nodes'
 * distanceFromStart values for the surrounding pair, and the position is interpolated linearly
 * between them and passed through this object's transform. The binary search relies on node
 * distances rising from node to node. GetNormalOfPathPosition and GetPathSegment build on the same
 * lookup.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;
using TordeRel;
using TordeRel.Math;
using System.Linq;

namespace Game
{
    [ExecuteInEditMode]
    [SerializeWithLevel]
    public class Path : InitializationBehaviour
    {
        private const float EPSILON = 0.0001f;

        [SerializeField]
        private bool _pathClosed;
        /// <summary>
        /// Total length along the path; lengths are wrapped into, or clamped to, the range 0 to
        /// this value.
        /// </summary>
        [SerializeField]
        [SerializeFieldWithLevel(1)]
        public float lengthOfPath;

        [SerializeFieldWithLevel(3, true)]
        public float handleScaleFactor = 1f;

        #region events

        public event System.Action PathChanged; //Anytime the Path-Object changes

        #endregion

        #region properties

        [SerializeFieldWithLevel(0)]
        public bool pathClosed
        {
            get { return _pathClosed; }
            set
            {
                _pathClosed = value;
            }
        }

        [SerializeField]
        [FormerlySerializedAs("_path")] // OLD
        private List<PathPoint2D> _nodes = new List<PathPoint2D>();

        [SerializeFieldWithLevel(2)]
        public List<PathPoint2D> nodes
        {
            get { return _nodes; }
            set
            {
                _nodes = value;
            }
        }

        #endregion

        /// <summary>
        /// Transforms the path length to a position in 2D space
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public Vector2 PathToWorldPosition(float length)
        {
            // An empty path maps every length to the origin, and a single node maps every length
            // to that node.
            if (nodes.Count == 0)
            {
                return Vector2.zero;
            }
            if (nodes.Count == 1)
            {
                return GetPathPointWorldPosition(nodes[0].localPosition);
            }
            if (pathClosed)
            {
                length = negativeModF(length, lengthOfPath);
            }
            else
            {
                length = Mathf.Clamp(length, 0f, lengthOfPath);
            }
            return PathToWorldBinary(length, 0, nodes.Count - 1);
        }

        private Vector2 PathToWorldBinary(float length, int minI, int maxI)
        {
            int startIndex, endIndex;
            GetSegment(length, out startIndex, out endIndex);
            if (startIndex == endIndex)
            {
                return GetPathPointWorldPosition(nodes[startIndex].localPosition);
            }
            PathPoint2D p1 = nodes[startIndex];
            PathPoint2D p2 = nodes[endIndex];
            // Node 0 counts as distance 0 when it starts a segment; on a closed path its own
            // distanceFromStart is read only as the end of the closing segment. Example, nodes at
            // 0, 2, 5, 9 and length 6: the segment is nodes 2 to 3, so the point lies (6 - 5) / (9
            // - 5) = 0.25 of the way from node 2 to node 3.
            float start = startIndex == 0 ? 0 : p1.distanceFromStart;
            float end = p2.distanceFromStart;
            float distance = end - start;
            float length2 = length - start;
            float percentMoved = length2 / distance;
            return GetPathPointWorldPosition(Vector3.Lerp(p1.localPosition, p2.localPosition, percentMoved));
        }

        /// <summary>
        /// Returns the indizes of the two segment points in the path
        /// </summary>
        /// <param name="length">The position on the path</param>
        /// <param name="leftIndex">Left index</param>
        /// <param name="rightIndex">Right index</param>
        private void GetSegment(float length, out int leftIndex, out int rightIndex)
        {
            // Lengths at or below 0 snap to node 0.
            if (length <= 0)
            {
                leftIndex = 0;
                rightIndex = 0;
                return;
            }

            int nodesCount = nodes.Count;

            // On a closed path nodes[0].distanceFromStart marks the end of the segment back to
            // node 0, so lengths at or beyond it snap to node 0.
            if (pathClosed && length >= nodes[0].distanceFromStart)
            {
                leftIndex = 0;
                rightIndex = 0;
                return;
            }

            if (!pathClosed && length >= nodes[nodesCount - 1].distanceFromStart)
            {
                leftIndex = nodesCount - 1;
                rightIndex = nodesCount - 1;
                return;
            }

            leftIndex = 0;

            // A closed path searches one extra index, nodesCount, which stands for node 0 at the
            // end of the loop; the modulo below maps it back.
            rightIndex = pathClosed ? nodesCount : nodesCount - 1;

            int middle = 0;
            // Narrows down to adjacent indices, with left at or before length and right after it.
            // Example, distances 0, 2, 5, 9 and length 6: the search starts at 0 and 3, middle 1
            // (2 <= 6) moves left to 1, middle 2 (5 <= 6) moves left to 2, and the loop stops at 2
            // and 3.
            while (rightIndex - 1 > leftIndex)
            {
                middle = (rightIndex + leftIndex) / 2;

                if (nodes[middle % nodes.Count].distanceFromStart > length)
                {
                    rightIndex = middle;
                }
                else {
                    leftIndex = middle;
                }
            }
            rightIndex = rightIndex % nodes.Count;
        }

        /// <summary>
        /// Returns the normalized vector perpendicular to the path, facing to the right side of the path
        /// </summary>
        /// <param name="length">Position on the path</param>
        /// <param name="accuracy">the distance from 'center', in which the points are calculated</param>
        /// <returns></returns>
        public Vector2 GetNormalOfPathPosition(float length, float accuracy = 0.01f)
        {
            // Samples points accuracy ahead of and behind length. On an open path the ahead sample
            // stops at lengthOfPath and the behind sample falls back to length itself near 0, so
            // the difference still points towards increasing length.
            Vector2 first = PathToWorldPosition(pathClosed ? negativeModF(length + accuracy, lengthOfPath) :
                                                            length + accuracy > lengthOfPath ? lengthOfPath : negativeModF(length + accuracy, lengthOfPath));
            Vector2 second = PathToWorldPosition(pathClosed ? negativeModF(length - accuracy, lengthOfPath) :
                                                            length - accuracy < 0 ? length : negativeModF(length - accuracy, lengthOfPath));

            // Rotating that forward difference by 90 degrees and normalising it gives a unit
            // vector perpendicular to the path.
            return Vector2Helper.Rotate(first - second, 90f).normalized;
        }

        public Vector2 GetPathPointWorldPosition(Vector2 localPosition)
        {
            return transform.TransformPoint(localPosition);
        }

        public Vector2 GetPathPointLocalPosition(Vector2 worldPosition)
        {
            return transform.InverseTransformPoint(worldPosition);
        }

        public Vector3 GetPathPointLocalPosition(Vector3 worldPosition)
        {
            //The inverse of the TransformPoint function, as seen above. Converts world position to the coordinate system
            //that this path is based on.
            return transform.InverseTransformPoint(worldPosition);
        }

        /// <summary>
        /// Wraps z into [0, mod) when z is at least -mod; the values are scaled by 1000 before the
        /// float remainder and scaled back afterwards, so units are unchanged. Example: z = -2, mod
        /// = 10 gives (-2000 + 10000) % 10000 / 1000 = 8.
        /// </summary>
        public static float negativeModF(float z, float mod)
        {
            z *= 1000f;
            mod *= 1000f;
            return (((z + mod) % mod) / 1000f);
        }
        
        public List<Vector2> GetPathSegment(float start, float end)
        {
            List<Vector2> list = new List<Vector2>();
            // end below start means going backwards on an open path; on a closed path it means
            // passing the loop's end and continuing from 0.
            bool backwards = end < start;
            if (pathClosed)
            {
                list.Add(PathToWorldPosition(start));
                if (backwards)
                {
                    if (pathClosed)
                    {
                        // Takes the nodes after start or before end, and sorts those before end as
                        // if they lay lengthOfPath further on, so they follow the wrap. Example,
                        // loop length 10, start 8, end 2: nodes at 9 and 1 sort as 9 and 11.
                        list.AddRange(nodes.FindAll(x => x.distanceFromStart > start || x.distanceFromStart < end).
                                            OrderBy(x => x.distanceFromStart + (x.distanceFromStart < end ? lengthOfPath : 0f)).
                                            Select(x => GetPathPointWorldPosition(x.localPosition)));
                    }
                }
                else
                {
                    // EPSILON drops nodes within 0.0001 of either end, so they don't duplicate the
                    // interpolated end points.
                    list.AddRange(nodes.FindAll(x => x.distanceFromStart - EPSILON > start && x.distanceFromStart + EPSILON < end).
                                        Select(x => GetPathPointWorldPosition(x.localPosition)));
                }
                list.Add(PathToWorldPosition(end));
            }
            else
            {
                // Open backwards segments are listed from end to start, in order of increasing
                // distance.
                if (backwards)
                {
                    list.Add(PathToWorldPosition(end));
                    list.AddRange(nodes.FindAll(x => x.distanceFromStart - EPSILON > end && x.distanceFromStart + EPSILON < start).
                                        Select(x => GetPathPointWorldPosition(x.localPosition)));
                    list.Add(PathToWorldPosition(start));
                }
                else
                {
                    list.Add(PathToWorldPosition(start));
                    list.AddRange(nodes.FindAll(x => x.distanceFromStart - EPSILON > start && x.distanceFromStart + EPSILON < end).
                                        Select(x => GetPathPointWorldPosition(x.localPosition)));
                    list.Add(PathToWorldPosition(end));
                }
            }
            return list;
        }
    }
}
