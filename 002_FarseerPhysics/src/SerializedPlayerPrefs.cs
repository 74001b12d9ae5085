/*
 * Keeps four separate key-to-value maps, one per value type, which travel inside the profile as
 * its protobuf fields. Each setter overwrites any earlier value under its key. Because the maps
 * are separate, one key can hold a bool, an int, a float and a string at the same time, and each
 * Exists call checks only its own map.
 */
using System.Collections.Generic;
using ProtoBuf;

// Player preferences kept inside the profile, for platforms without PlayerPrefs.
[ProtoContract]
public class SerializedPlayerPrefs
{
    [ProtoMember(1)]
    private Dictionary<string, bool> bools = new Dictionary<string, bool>();
    [ProtoMember(2)]
    private Dictionary<string, int> ints = new Dictionary<string, int>();
    [ProtoMember(3)]
    private Dictionary<string, float> floats = new Dictionary<string, float>();
    [ProtoMember(4)]
    private Dictionary<string, string> strings = new Dictionary<string, string>();

    public void SetBool(string key, bool value) { bools[key] = value; }
    public void SetInt(string key, int value) { ints[key] = value; }
    public void SetFloat(string key, float value) { floats[key] = value; }
    public void SetString(string key, string value) { strings[key] = value; }

    public bool BoolExists(string key) { return bools.ContainsKey(key); }
    /// <summary>
    /// GetInt returns 0 both for a stored 0 and for a missing key, so only IntExists tells the two
    /// apart.
    /// </summary>
    public bool IntExists(string key) { return ints.ContainsKey(key); }
    public bool FloatExists(string key) { return floats.ContainsKey(key); }
    public bool StringExists(string key) { return strings.ContainsKey(key); }

    // Missing keys give the type's default value.
    public bool GetBool(string key) { bool value; bools.TryGetValue(key, out value); return value; }
    public int GetInt(string key) { int value; ints.TryGetValue(key, out value); return value; }
    public float GetFloat(string key) { float value; floats.TryGetValue(key, out value); return value; }
    /// <summary>
    /// A missing key gives null here, not an empty string.
    /// </summary>
    public string GetString(string key) { string value; strings.TryGetValue(key, out value); return value; }
}
