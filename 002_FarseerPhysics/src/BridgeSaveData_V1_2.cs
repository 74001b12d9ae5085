/*
 * Uses the same field numbers and types as BridgeSaveData and BridgeLinkSaveData, so the bytes of
 * an old save decode into it the same way.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

// A bridge save of the 1.2 versions, read only by BridgeSavegameUpdaterV1_2_V1_3.
[ProtoContract]
public class BridgeSaveData_V1_2
{
    [ProtoMember(1)]
    public List<BridgeLinkSaveData_V1_2> links = new List<BridgeLinkSaveData_V1_2>();
}

[ProtoContract]
public class BridgeLinkSaveData_V1_2
{
    [ProtoMember(1)]
    public BridgeLinkType linkType;
    [ProtoMember(2)]
    public Vector2 posFrom;
    [ProtoMember(3)]
    public Vector2 posTo;
    [ProtoMember(4)]
    public BuildTrackMode isTrack;
}
