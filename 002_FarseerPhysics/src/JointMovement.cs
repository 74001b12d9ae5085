/*
 * Holds the state of one joint drag: the selected joint, its start and last positions, the joints
 * in range, the attached links, and value snapshots of those links. Reading isValid is true only
 * when no link is invalid, which includes an empty list. Setting it writes the same value to every
 * link.
 */
using UnityEngine;
using System.Collections.Generic;

public class JointMovement
{
    public bool isValid
    {
        get
        {
            return !links.Exists(x => !x.isValid);
        }
        set
        {
            for (int i = 0; i < links.Count; i++)
            {
                links[i].isValid = value;
            }
        }
    }

    public Vector2 originalPosition;

    public List<Link> originalLinks;

    public Vector2 lastPosition;

    public BridgeJoint selectedJoint;

    public List<BridgeLink> links;

    public List<BridgeJoint> inRangeJoints = new List<BridgeJoint>();

    public bool isMoving;

    /// <summary>
    /// Immutable snapshot of a link's type, track flag and endpoints, kept independent of the live
    /// BridgeLink.
    /// </summary>
    public struct Link
    {
        public Link(bool isTrack, BridgeLinkType bridgeLinkType, Vector2 from, Vector2 to)
        {
            this.isTrack = isTrack;
            this.bridgeLinkType = bridgeLinkType;
            this.from = from;
            this.to = to;
        }

        public readonly bool isTrack;

        public readonly BridgeLinkType bridgeLinkType;

        public readonly Vector2 from;

        public readonly Vector2 to;
    }
}
