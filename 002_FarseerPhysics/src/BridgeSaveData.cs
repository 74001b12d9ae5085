/*
 * Lays out a bridge save in protobuf: a header with the format version, then the list of links.
 * Each link has a material, both end points and a track mode. The field numbers are the stored
 * keys, so they must not change if old saves are still to be read.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

// Written before every bridge save; a version missing from BridgeSerializer.allowedProfileVersions
// sends the save through the updater.
[ProtoContract]
public class BridgeSaveDataHeader
{
    public enum Version
    {
        Version_1 = 1,
        Version_2 = 2,
        Version_3 = 3
    }

    [ProtoMember(1, IsRequired = true)]
    public Version version = Version.Version_3;
}

[ProtoContract]
public class BridgeSaveData
{
    [ProtoMember(1)]
    public List<BridgeLinkSaveData> links = new List<BridgeLinkSaveData>();
}

[ProtoContract]
public class BridgeLinkSaveData
{
    [ProtoMember(1)]
    public BridgeLinkType linkType;
    [ProtoMember(2)]
    public Vector2 posFrom;
    [ProtoMember(3)]
    public Vector2 posTo;
    [ProtoMember(4)]
    public BuildTrackMode isTrack;

    public BridgeLinkSaveData()
    {
    }

    public BridgeLinkSaveData(BridgeLinkType type, Vector2 from, Vector2 to, BuildTrackMode trackMode)
    {
        linkType = type;
        posFrom = from;
        posTo = to;
        isTrack = trackMode;
    }
}
