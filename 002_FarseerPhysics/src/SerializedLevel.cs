using System.Collections.Generic;
using ProtoBuf;

// The saved progress of one target (level or story stage), found by name.
[ProtoContract]
public class SerializedLevel
{
    // How far a target is done; the order matters, as a higher mode counts as done for the lower
    // ones.
    public enum Mode
    {
        NONE = 0,
        NORMAL = 1,
        HARD = 2
    }

    [ProtoMember(1)]
    public string name;
    [ProtoMember(2)]
    public Mode done;
    [ProtoMember(3)]
    public int score;
    [ProtoMember(4)]
    public int numberOfLevelStarts;
    [ProtoMember(5)]
    public List<SerializedBridgeSavegame> serializedBridgeSavegames = new List<SerializedBridgeSavegame>();

    private SerializedLevel()
    {
    }

    public SerializedLevel(string targetName)
    {
        name = targetName;
    }
}

// A bridge the player saved in a named slot of a level.
[ProtoContract]
public class SerializedBridgeSavegame
{
    [ProtoMember(1)]
    public string name;
    [ProtoMember(2)]
    public BridgeSaveData data;
    // DateTime.ToBinary of the moment of saving.
    [ProtoMember(3)]
    public long timestamp;

    private SerializedBridgeSavegame()
    {
    }

    public SerializedBridgeSavegame(string name)
    {
        this.name = name;
    }
}

[ProtoContract]
public class SerializedLevelPackage
{
    [ProtoMember(1)]
    public string name;
    [ProtoMember(2)]
    public bool done;

    private SerializedLevelPackage()
    {
    }

    public SerializedLevelPackage(string packageName)
    {
        name = packageName;
    }
}
