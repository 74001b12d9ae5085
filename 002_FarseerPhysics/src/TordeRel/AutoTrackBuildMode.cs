/*
 * Decides whether a newly placed bridge link should automatically become a track segment. IsTrack
 * gathers the existing track links at each end joint, leaving out the link itself. At grounded
 * joints it also adds short virtual tracks according to their TrackBuildType. It then rejects the
 * link if it is too steep with no neighbours, if it bends too sharply against any neighbour, or if
 * it would fold back over a neighbour. Track is a plain start/end pair used for both real and
 * virtual segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TordeRel {

internal static class AutoTrackBuildMode
{
    /// <summary>
    /// getJointAtPosition may return null, and that end then counts as having no tracks and as not
    /// grounded.
    /// </summary>
    internal static bool IsTrack(
        BridgeLinkSaveData linkSaveData,
        float maxAngleToXAxis,
        float maxAngleToExistingTrack,
        Func<Vector2, BridgeJoint> getJointAtPosition,
        Func<Vector3, Vector2> mapToGridPlaneNoRotation)
    {
        Vector2 start = linkSaveData.posFrom;
        Vector2 end = linkSaveData.posTo;
        var linkVector = end - start;

        var startJoint = getJointAtPosition(start);
        var endJoint = getJointAtPosition(end);

        var startTracks = new List<Track>();
        var endTracks = new List<Track>();

        if (startJoint != null)
        {
            startTracks.AddRange(GetTracks(linkSaveData, startJoint));
        }
        if (endJoint != null)
        {
            endTracks.AddRange(GetTracks(linkSaveData, endJoint));
        }

        bool isStartStaticAndGrounded = startJoint != null && startJoint.Grounded;
        bool isEndStaticAndGrounded = endJoint != null && endJoint.Grounded;

        if (isStartStaticAndGrounded)
        {
            AddVirtualTracks(mapToGridPlaneNoRotation, startJoint, startTracks);
        }
        if (isEndStaticAndGrounded)
        {
            AddVirtualTracks(mapToGridPlaneNoRotation, endJoint, endTracks);
        }

        int startTracksCount = startTracks.Count();
        int endTracksCount = endTracks.Count();

        // Angles above 90 degrees are folded first. With a 30 degree limit, a link of (1,1) at 45
        // degrees is rejected, while (-1,0.2) at about 169 degrees folds to about 11 degrees and
        // passes.
        if (startTracksCount == 0 && endTracksCount == 0 &&
            (!IsInsideMaximumAngleToXAxis(linkVector, maxAngleToXAxis)))
        {
            return false;
        }

        // Every neighbour at both ends must lie within maxAngleToExistingTrack, and an empty list
        // passes.
        bool isNewTrackInsideAngleRange =
            IsAngleToTracksInsideLimit(startTracks, linkVector, maxAngleToExistingTrack) &&
            IsAngleToTracksInsideLimit(endTracks, linkVector, maxAngleToExistingTrack);
        if (!isNewTrackInsideAngleRange)
        {
            return false;
        }


        // A link with two or more tracks at one end, or none at either end, skips this test. Such
        // a link can only pass through the grounded checks below. For example, 0 and 0 at
        // ungrounded joints returns false.
        bool canHaveTrackTopology =
            (startTracksCount == 0 && endTracksCount == 1) ||
            (startTracksCount == 1 && endTracksCount == 0) ||
            (startTracksCount == 1 && endTracksCount == 1);
        if (canHaveTrackTopology)
        {
            var linkDir = linkVector.normalized;

            // The two flags use >= and > respectively, so for a vertical link the start is treated
            // as extending right and the end as extending left. The negated direction points back
            // toward the start joint.
            bool isGeneralDirectionToStartUnoccupied = IsGeneralDirectionUnoccupied(start, startTracks, end.x >= start.x, -linkDir);
            bool isGeneralDirectionToEndUnoccupied = IsGeneralDirectionUnoccupied(end, endTracks, start.x > end.x, linkDir);

            return isGeneralDirectionToStartUnoccupied && isGeneralDirectionToEndUnoccupied;
        }

        bool isPartOfNewTrackAtStartStaticJointPossible =
            isStartStaticAndGrounded &&
            startTracksCount == 0;
        if (isPartOfNewTrackAtStartStaticJointPossible)
        {
            return true;
        }

        bool isPartOfNewTrackAtEndStaticJointPossible =
            isEndStaticAndGrounded &&
            endTracksCount == 0;
        if (isPartOfNewTrackAtEndStaticJointPossible)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fails when any track leaves the joint on the same horizontal side as the new link and nearly
    /// parallel to it (dot above 0.8, under about 37 degrees). Take a joint at (0,0), a track to
    /// (-2,0) and a link to (-1,0.1): trackDir flips to (1,0), the reversed link is about
    /// (0.995,-0.1), and the dot of about 0.995 returns false.
    /// </summary>
    private static bool IsGeneralDirectionUnoccupied(
        Vector2 jointPosition,
        List<Track> tracks,
        bool trackExtendsRightFromJoint,
        Vector2 normalizedLinkVector)
    {
        foreach (var track in tracks)
        {
            bool canOverlap;
            var trackDir = track.GetLengthVector().normalized;
            if (BridgeController.AreJointPositionsTheSame(track.start, jointPosition))
            {
                canOverlap = IsOnSameSide(track.start, track.end, trackExtendsRightFromJoint);
                // Flipping makes trackDir point towards the joint, as it does in the other case.
                trackDir *= -1;
            }
            else
            {
                canOverlap = IsOnSameSide(track.end, track.start, trackExtendsRightFromJoint);
            }

            if (canOverlap)
            {
                float dot = Vector2.Dot(trackDir, normalizedLinkVector);
                if (dot > 0.8f)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// The comparison is strict, so a vertical track never counts as lying on either side.
    /// </summary>
    private static bool IsOnSameSide(Vector2 start, Vector2 end, bool trackExtendsRight)
    {
        if (trackExtendsRight)
        {
            return end.x > start.x;
        }
        else
        {
            return end.x < start.x;
        }
    }

    /// <summary>
    /// OnlyRight and OnlyLeft each add one virtual track, NoAutoTrack adds both, and
    /// AutoTrackBothDir adds none. So a grounded AutoTrackBothDir joint keeps its real track count
    /// and can satisfy the grounded checks when that count is zero.
    /// </summary>
    private static void AddVirtualTracks(Func<Vector3, Vector2> mapToGridPlaneNoRotation, BridgeJoint joint, List<Track> tracks)
    {
        switch (joint.TrackBuildType)
        {
            case TrackBuildType.AutoTrackOnlyRight:
                tracks.Add(GetVirtualTrackForGroundedJoint(joint, mapToGridPlaneNoRotation, true));

                break;
            case TrackBuildType.AutoTrackOnlyLeft:
                tracks.Add(GetVirtualTrackForGroundedJoint(joint, mapToGridPlaneNoRotation, false));

                break;
            case TrackBuildType.NoAutoTrack:
                tracks.Add(GetVirtualTrackForGroundedJoint(joint, mapToGridPlaneNoRotation, true));
                tracks.Add(GetVirtualTrackForGroundedJoint(joint, mapToGridPlaneNoRotation, false));

                break;
            case TrackBuildType.AutoTrackBothDir:
                break;
        }
    }

    /// <summary>
    /// The end is one mapped unit of (-1,0,0) from the joint, added when towardsRight is set and
    /// subtracted otherwise, so the two variants point in opposite directions.
    /// </summary>
    private static Track GetVirtualTrackForGroundedJoint(BridgeJoint joint, Func<Vector3, Vector2> mapToGridPlaneNoRotation, bool towardsRight)
    {
        Vector2 jointPos = joint.GetCurrentPos();

        var dirVector = new Vector3(-1, 0, 0);

        if (towardsRight)
        {
            return new Track(jointPos, jointPos + mapToGridPlaneNoRotation(dirVector));
        }
        else
        {
            return new Track(jointPos, jointPos - mapToGridPlaneNoRotation(dirVector));
        }
    }

    /// <summary>
    /// Links that Approximate linkSaveData are excluded, so re-checking an existing link does not
    /// count it as its own neighbour.
    /// </summary>
    private static List<Track> GetTracks(BridgeLinkSaveData linkSaveData, BridgeJoint joint)
    {
        return joint
            .GetLinks()
            .Where(l => l.IsTrack && !l.Approximates(linkSaveData))
            .Select(l => new Track(l.GetJoint(0).GetCurrentPos(), l.GetJoint(1).GetCurrentPos()))
            .ToList();
    }

    private static bool IsInsideMaximumAngleToXAxis(Vector2 linkVector, float maxAngleToXAxis)
    {
        // x-axis
        return IsInsideMaximumAngle(linkVector, Vector2.right, maxAngleToXAxis);
    }

    private static bool IsInsideMaximumAngleToExistingTrack(Vector2 linkVector, Vector2 otherVector, float maxAngleToExistingTrack)
    {
        return IsInsideMaximumAngle(linkVector, otherVector, maxAngleToExistingTrack);
    }

    /// <summary>
    /// A line's direction is ignored: 150 degrees folds to 30. With a 20 degree limit, (2,1) at
    /// about 26.6 degrees fails.
    /// </summary>
    private static bool IsInsideMaximumAngle(Vector2 linkVector, Vector2 otherVector, float maximumAngle)
    {
        float angle = Mathf.Abs(Vector2.Angle(linkVector, otherVector));
        angle = GetAcuteAngle(angle);
        return angle <= maximumAngle;
    }

    private static float GetAcuteAngle(float absoluteAngle)
    {
        if (absoluteAngle > 90)
        {
            absoluteAngle = 180 - absoluteAngle;
        }
        return absoluteAngle;
    }

    /// <summary>
    /// Any returns false on an empty sequence, so an end with no tracks passes.
    /// </summary>
    private static bool IsAngleToTracksInsideLimit(IEnumerable<Track> tracks, Vector2 linkLengthVector, float maxAngleToExistingTrack)
    {
        bool isInvalidAngleFound = tracks.Any(t =>
            !IsInsideMaximumAngleToExistingTrack(t.GetLengthVector(), linkLengthVector, maxAngleToExistingTrack));

        if (isInvalidAngleFound)
        {
            return false;
        }

        return true;
    }
}

/// <summary>
/// An immutable segment, whose length vector is end minus start.
/// </summary>
internal class Track
{
    public readonly Vector2 start;
    public readonly Vector2 end;

    public Track(Vector2 start, Vector2 end)
    {
        this.start = start;
        this.end = end;
    }

    public Vector2 GetLengthVector()
    {
        return this.end - this.start;
    }
}

} // namespace TordeRel
