/*
 * Defines numbered build result codes and, in TordeRel, auto-track directions and allowed track
 * counts from zero to two. For the directions, 3 (both) is right plus left.
 */
using TordeRel;
using UnityEngine;

public enum BuildingResult {
    Ok           = 0,
    LengthError  = 1,
    NotEnoughMoney = 2,
    MaxLimitExceeded = 3,
    NoStartJoint = 4,
    Collision = 5
}


namespace TordeRel {
	public enum TrackBuildType {

		NoAutoTrack          = 0,
		AutoTrackOnlyRight   = 1,
		AutoTrackOnlyLeft    = 2,
        AutoTrackBothDir     = 3,
    }

    public enum AllowedNumberOfTracks
    {
        Zero,
        One,
        Two,
    }
}
