/*
 * Defines the protobuf contracts of the saved state. A header gives the format version, the byte
 * count and the checksum of the data that follows it. The profile itself groups the levels,
 * packages, tutorials, statistics, tips, options and preferences. A new profile starts with empty
 * lists and default sub-objects. The ProtoMember numbers are the wire identity of each member, so
 * renumbering or reusing one makes existing profiles load into the wrong member.
 */
using System.Collections.Generic;
using ProtoBuf;

// Written before the compressed profile: its size, its Adler-32 checksum and the format version.
[ProtoContract]
public class SerializedProfileHeader
{
    public enum Version
    {
        V1 = 1,
        V2 = 2,
        V3 = 3,
        V4 = 4
    }

    /// <summary>
    /// IsRequired makes the version always written, so reading a header never depends on an omitted
    /// default.
    /// </summary>
    [ProtoMember(1, IsRequired = true)]
    public Version version = Version.V4;
    [ProtoMember(2)]
    public int dataByteCount;
    [ProtoMember(3)]
    public int dataCheckSum;
}

// The player's whole saved state.
[ProtoContract]
public class SerializedProfile
{
    [ProtoMember(1)]
    public bool appRated;
    /// <summary>
    /// Kept as a ProtectedInt, so a stored value changed without its check reads back as 0 through
    /// Get.
    /// </summary>
    [ProtoMember(2)]
    public ProtectedInt premiumUpgradePurchased = new ProtectedInt();
    [ProtoMember(3)]
    public List<SerializedLevel> serializedLevels = new List<SerializedLevel>();
    [ProtoMember(4)]
    public List<SerializedLevelPackage> serializedLevelPackages = new List<SerializedLevelPackage>();
    [ProtoMember(5)]
    public List<SerializedTutorialState> serializedTutorialStates = new List<SerializedTutorialState>();
    [ProtoMember(6)]
    public SerializedStatistics serializedStatistics = new SerializedStatistics();
    [ProtoMember(7)]
    public SerializedTips serializedTips = new SerializedTips();
    [ProtoMember(8)]
    public SerializedOptions serializedOptions = new SerializedOptions();
    [ProtoMember(9)]
    public SerializedPlayerPrefs serializedPlayerPrefs = new SerializedPlayerPrefs();
}

[ProtoContract]
public class SerializedTutorialState
{
    [ProtoMember(1)]
    public string levelId;
    [ProtoMember(2)]
    public bool isTutorialFinished;
}

[ProtoContract]
public class SerializedTips
{
    [ProtoMember(1)]
    public List<string> unlockedTips = new List<string>();
}

[ProtoContract]
public class SerializedStatistics
{
    [ProtoMember(1)]
    public int portalsPassed;
    [ProtoMember(2)]
    public int vehicleDestructions;
    [ProtoMember(3)]
    public int vehiclesDelivered;
    [ProtoMember(4)]
    public float overallProgress;
    [ProtoMember(5)]
    public int turretDestructions;
    [ProtoMember(6)]
    public int highestSucceededLevel;
    [ProtoMember(7)]
    public int longestPortalLoop;
    [ProtoMember(8)]
    public int longestPortalPingPong;
    [ProtoMember(9)]
    public int longestBounceStreak;
    [ProtoMember(10)]
    public int convoysDelivered;
}

// The options; a new profile starts with full volumes, normal cursor speed, and notifications
// and tutorials on. Empty preset names and language leave the choice to the options managers.
[ProtoContract]
public class SerializedOptions
{
    /// <summary>
    /// IsRequired makes these six fields written even when they are 0 or false. Otherwise
    /// protobuf-net would leave out a volume of 0 as its implicit default. On loading, the
    /// initializer would then turn that muted volume back into 1, or a false flag back into true.
    /// </summary>
    [ProtoMember(1, IsRequired = true)]
    public float effectVolume = 1f;
    [ProtoMember(2, IsRequired = true)]
    public float musicVolume = 1f;
    [ProtoMember(3, IsRequired = true)]
    public float voiceVolume = 1f;
    [ProtoMember(4, IsRequired = true)]
    public float controllerCursorSensitivity = 1f;
    [ProtoMember(5, IsRequired = true)]
    public bool showNotifications = true;
    [ProtoMember(6, IsRequired = true)]
    public bool tutorialsEnabled = true;
    [ProtoMember(7)]
    public string postFXPreset;
    [ProtoMember(8)]
    public string aASetting;
    [ProtoMember(9)]
    public string shadowPreset;
    [ProtoMember(10)]
    public string fpsPreset;
    [ProtoMember(11)]
    public string selectedLanguage;
}
