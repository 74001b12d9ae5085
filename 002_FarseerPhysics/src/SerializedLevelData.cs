using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

// The content of a level file: the level objects to instantiate and the theme bundle variant.
[ProtoContract]
public class SerializedLevelData
{
    [ProtoMember(1)]
    public List<SerializedLevelPrefab> levelObjects = new List<SerializedLevelPrefab>();
    [ProtoMember(2)]
    public string levelThemeVariant;
}

// One instantiated prefab, named by its "Folder/Prefab" path, with its local transform, its
// children and the saved values of its [SerializeFieldWithLevel] fields.
[ProtoContract]
public class SerializedLevelPrefab
{
    [ProtoMember(1)]
    public string prefabName;
    [ProtoMember(2)]
    public Vector3 position;
    // Euler angles in degrees.
    [ProtoMember(3)]
    public Vector3 rotation;
    [ProtoMember(4)]
    public Vector3 scale;
    [ProtoMember(5)]
    public List<SerializedLevelPrefab> childPrefabs = new List<SerializedLevelPrefab>();
    [ProtoMember(6)]
    public List<SerializedLevelPrefabComponent> prefabComponentsWithSerializedSettings = new List<SerializedLevelPrefabComponent>();
}

// The saved fields of one component; the path is the component's path below the prefab root,
// its type name and its optional optPostFix, e.g. "/Body/Door2".
[ProtoContract]
public class SerializedLevelPrefabComponent
{
    [ProtoMember(1)]
    public string internalComponentPath;
    [ProtoMember(2)]
    public List<SerializedLevelPrefabComponentSetting> serializedComponentSettings = new List<SerializedLevelPrefabComponentSetting>();
}

// One field value as UnitySerializer bytes, keyed by SerializeFieldWithLevelAttribute.internalID.
[ProtoContract]
public class SerializedLevelPrefabComponentSetting
{
    [ProtoMember(1)]
    public int internalFieldID;
    [ProtoMember(2)]
    public byte[] fieldData;
}
