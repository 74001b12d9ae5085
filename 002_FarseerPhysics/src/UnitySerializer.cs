/*
 * This is a utility tool to serialize/deserialize unity-specific data types
 * */

using System;
using System.Collections.Generic;  // List<T>
using UnityEngine;                 // all Unity types

/// <summary>
/// Binary reader/writer for engine and game types. Each write appends to one byte list and each
/// read advances one shared index, so values must be read back in exactly the order and types they
/// were written.
/// </summary>
public class UnitySerializer
{
    /// <summary>A byte array describing the LevelState.</summary>
    private byte[] byteArray;

    /// <summary>A global byte reader index (being increased with every read byte).</summary>
    private int index;

    /// <summary> The DataStream instance that is used for serialization (writing). </summary>
    private List<byte> byteStream = new List<byte>();

    /// <summary>A dictionary of serialization methods for supported types.</summary>
    private static Dictionary<Type, Action<object>> switchSerialization;

    /// <summary>A dictionary of deserialization methods for supported types.</summary>
    private static Dictionary<Type, Func<Component,object>> switchDeSerialization;

    #region constructors

    /// <summary>A public default constructor.</summary>
    public UnitySerializer()
    {
        // All static Serialize/Deserialize helpers act on _instance, so constructing a second
        // serializer redirects every static call to the newer one.
        _instance = this;
    }

    /// <summary>A public constructor, accepting a LevelState's ByteArray.</summary>
    /// <param name="ByteArray">A byte array describing the LevelState.</param>
    public UnitySerializer( byte[] ByteArray)
    {
        // The byte list is filled from the input as well, so further writes append after the
        // loaded bytes.
        _instance = this;
        byteArray = ByteArray;
        byteStream = new List<byte>(ByteArray);
    }

    #endregion

    /// <summary>The current UnitySerializer instance.</summary>
    static UnitySerializer _instance { get; set; }

    /// <summary>Return a byte array containing all serialized information from the last level-state.</summary>
    public byte[] ByteArray
    {
        get
        {
            // The array is rebuilt whenever the list length differs from the cached copy, so reads
            // see bytes written after the last call. It is read through _instance, not this
            // object.
            if (byteArray == null || _instance.byteStream.Count != byteArray.Length)
            { byteArray = _instance.byteStream.ToArray(); }
            return byteArray;
        }
    }

    /// <summary> Serializes any object.</summary>
    public void Serialize(object obj)
    {
        // A null obj throws here, since GetType is called before any check.
        var t = obj.GetType();
        // handle lists as a count followed by their items
        if (typeof(System.Collections.IList).IsAssignableFrom(t))
        {
            var obj2 = obj as System.Collections.IList;
            Serialize(obj2.Count);
            for (int i = 0; i < obj2.Count; i++)
                Serialize(obj2[i]);
            return;
        }

        // handle normal types
        Action<object> func = null;
        // Enums are looked up as int, so the registered int writer is used for them.
        switchSerialization.TryGetValue(t.IsEnum ? typeof(int) : t, out func);
        if (func != null)
        {
            func(obj);
        }
        else
        {
            // Unsupported types write nothing, so later reads fall out of step with the stream.
            Debug.LogError("No serialization-function found for type: " + t);
        }
    }

    /// <summary> Deserializes any type.</summary>
    public object Deserialize(Type t, Component correspondingComponent = null)
    {
        // handle linear types sequences
        if (typeof(System.Collections.IList).IsAssignableFrom(t))
        {
            // Arrays are checked first because they also implement IList but have no generic
            // arguments for the List<> path below.
            if (typeof(Array).IsAssignableFrom(t))
            {
                int count = (int)Deserialize(typeof(int));
                Type subtype = t.GetElementType();
                Array array = Array.CreateInstance(subtype, count);
                for (int i = 0; i < count; i++)
                {
                    var val = Deserialize(subtype);
                    array.SetValue(val, i);
                }
                return array;
            }
            else
            {
                // create the generic list, declare it as an Ilist (as the base type we all have)
                Type listType = typeof(List<>).MakeGenericType( t.GetGenericArguments() );
                System.Collections.IList ilist = (System.Collections.IList)System.Activator.CreateInstance(listType);

                // get the length informations
                int count = (int)Deserialize(typeof(int));

                // deserialize every item of the list/array and put it into ilist
                var subtype = t.GetGenericArguments()[0];
                for (int i = 0; i < count; i++)
                {
                    object o = Deserialize(subtype);
                    ilist.Add(o);
                }
                return ilist;
            }
        }

        // handle normal types
        Func<Component,object> func = null;
        // Enums are read as a boxed int, so the caller must cast the result to the enum.
        switchDeSerialization.TryGetValue(t.IsEnum ? typeof(int) : t, out func);
        if (func != null)
        {
            return func(correspondingComponent);
        }
        else
        {
            // On an unknown type nothing is consumed and null is returned, so subsequent reads
            // start from the same index.
            Debug.LogError("No deserialization-function found for type: " + t);
        }
        return null;
    }

    #region Serialization / Deserialization of specific types

    /// <summary> Serializes any double type using a DataStream instance.</summary>
    /// <param name="d">The value to be written.</param>
    public static void Serialize(double d)
    { _instance.byteStream.AddRange(BitConverter.GetBytes(d)); }

    /// <summary> Deserializes any double type using a DataStream instance.</summary>
    /// <returns>The first deserialized value of corresponding type.</returns>
    public static double DeserializeDouble()
    {
        // Doubles take 8 bytes in the platform byte order of BitConverter.
        var val = BitConverter.ToDouble(_instance.ByteArray, _instance.index); _instance.index += 8;
        return val;
    }

    /// <summary> Serializes any bool using a DataStream instance.</summary>
    /// <param name="b">The value of type bool.</param>
    public static void Serialize(bool b)
    { _instance.byteStream.AddRange(BitConverter.GetBytes(b)); }

    /// <summary> Deserializes any bool using a DataStream instance.</summary>
    /// <returns>The first deserialized value of corresponding type.</returns>
    public static bool DeserializeBool()
    {
        // BitConverter writes a bool as a single byte, so the index moves by 1.
        var val = BitConverter.ToBoolean(_instance.ByteArray, _instance.index); _instance.index += 1;

        return val;
    }

    /// <summary> Serializes any Vector2 using a DataStream instance.</summary>
    /// <param name="v">The value of type Vector2.</param>
    public static void Serialize(Vector2 v)
    { _instance.byteStream.AddRange(GetBytes(v)); }

    /// <summary> Deserializes any Vector2 using a DataStream instance.</summary>
    /// <returns>The first deserialized value of corresponding type.</returns>
    public static Vector2 DeserializeVector2()
    {
        var val = new Vector2();
        // Each component is a 4-byte float in x, y order, matching GetBytes(Vector2).
        val.x = BitConverter.ToSingle(_instance.ByteArray, _instance.index); _instance.index += 4;
        val.y = BitConverter.ToSingle(_instance.ByteArray, _instance.index); _instance.index += 4;
        return val;
    }

    /// <summary> Serializes any Vector3 using a DataStream instance.</summary>
    /// <param name="v">The Vector3 value to be written.</param>
    public static void Serialize(Vector3 v)
    { _instance.byteStream.AddRange(GetBytes(v)); }

    /// <summary> Deserializes any Vector3 value using a DataStream instance.</summary>
    /// <returns>The first deserialized value of corresponding type.</returns>
    public static Vector3 DeserializeVector3()
    {
        var val = new Vector3();
        val.x = BitConverter.ToSingle(_instance.ByteArray, _instance.index); _instance.index += 4;
        val.y = BitConverter.ToSingle(_instance.ByteArray, _instance.index); _instance.index += 4;
        val.z = BitConverter.ToSingle(_instance.ByteArray, _instance.index); _instance.index += 4;
        return val;
    }

    /// <summary> Serializes any Vector4 using a DataStream instance.</summary>
    /// <param name="v">The value of type Vector4.</param>
    public static void Serialize(Vector4 v)
    { _instance.byteStream.AddRange(GetBytes(v)); }

    /// <summary> Deserializes any Vector4 using a DataStream instance.</summary>
    /// <returns>The first deserialized value of corresponding type.</returns>
    public static Vector4 DeserializeVector4()
    {
        var val = new Vector4();
        val.x = BitConverter.ToSingle(_instance.ByteArray, _instance.index); _instance.index += 4;
        val.y = BitConverter.ToSingle(_instance.ByteArray, _instance.index); _instance.index += 4;
        val.z = BitConverter.ToSingle(_instance.ByteArray, _instance.index); _instance.index += 4;
        val.w = BitConverter.ToSingle(_instance.ByteArray, _instance.index); _instance.index += 4;
        return val;
    }

    /// <summary> Serializes any Type using a DataStream instance.</summary>
    /// <param name="t">The Type value to be written.</param>
    public static void Serialize(System.Type t)
    {
        // The type is stored by its full name text and resolved later with Type.GetType.
        var str = t.ToString();
        Serialize(str);
    }

    /// <summary> Deserializes any Type value using a DataStream instance.</summary>
    /// <returns>The first deserialized value of corresponding type.</returns>
    public static System.Type DeserializeType()
    {
        var str = DeserializeString();
        // Type.GetType returns null when the name cannot be resolved from the current assembly or
        // mscorlib, so the other loaded assemblies are searched by the same name.
        var type = System.Type.GetType(str);
        if (type == null)
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                if ((type = asm.GetType(str)) != null) break;
        return type;
    }

    /// <summary> Serializes any string using a DataStream instance.</summary>
    /// <param name="s">The string value to be written.</param>
    public static void Serialize(string s)
    {
        // Length is the char count as a 4-byte int, followed by one byte per char; each char is
        // cast to byte, so only its low 8 bits are kept. "ab" takes 4 + 2 = 6 bytes.
        _instance.byteStream.AddRange(BitConverter.GetBytes(s.Length));
        foreach (char c in s)
        { _instance.byteStream.Add((byte)c); }
    }

    /// <summary> Deserializes any string value using a DataStream instance.</summary>
    /// <returns>The first deserialized value of corresponding type.</returns>
    public static string DeserializeString()
    {
        int length = BitConverter.ToInt32(_instance.ByteArray, _instance.index); _instance.index += 4;
        string s = string.Empty;

        for (int i = 0; i < length; i++, _instance.index++)
        { s += (char)_instance.ByteArray[_instance.index]; }

        return s;
    }

    /// <summary> Serializes any byte array using a DataStream instance.</summary>
    /// <param name="b">The byte array value to be written.</param>
    public static void Serialize(byte[] b)
    {
        // A 4-byte length prefix followed by the raw bytes; an empty array writes only 4 bytes.
        _instance.byteStream.AddRange(BitConverter.GetBytes(b.Length));
        _instance.byteStream.AddRange(b);
    }

    /// <summary> Deserializes any byte array value using a DataStream instance.</summary>
    /// <returns>The first deserialized value of corresponding type.</returns>
    public static byte[] DeserializeByteArray()
    {
        int length = BitConverter.ToInt32(_instance.ByteArray, _instance.index); _instance.index += 4;
        // The length read from the stream sets the allocation size directly.
        byte[] b = new byte[length];

        for (int i = 0; i < length; i++, _instance.index++)
        { b[i] = _instance.ByteArray[_instance.index]; }

        return b;
    }

    /// <summary> Serializes any Quaternion using a DataStream instance.</summary>
    /// <param name="q">The value of type Quaternion.</param>
    public static void Serialize(Quaternion q)
    { _instance.byteStream.AddRange(GetBytes(q)); }

    /// <summary> Deserializes any Quaternion using a DataStream instance.</summary>
    /// <returns>The first deserialized value of corresponding type.</returns>
    public static Quaternion DeserializeQuaternion()
    {
        var val = new Quaternion();
        val.x = BitConverter.ToSingle(_instance.ByteArray, _instance.index); _instance.index += 4;
        val.y = BitConverter.ToSingle(_instance.ByteArray, _instance.index); _instance.index += 4;
        val.z = BitConverter.ToSingle(_instance.ByteArray, _instance.index); _instance.index += 4;
        val.w = BitConverter.ToSingle(_instance.ByteArray, _instance.index); _instance.index += 4;
        return val;
    }

    /// <summary> Serializes any float using a DataStream instance.</summary>
    /// <param name="f">The value of type float.</param>
    public static void Serialize(float f)
    { _instance.byteStream.AddRange(BitConverter.GetBytes(f)); }

    /// <summary> Deserializes any float using a DataStream instance.</summary>
    /// <returns>The first deserialized value of corresponding type.</returns>
    public static float DeserializeFloat()
    {
        var val = BitConverter.ToSingle(_instance.ByteArray, _instance.index); _instance.index += 4;

        return val;
    }

    /// <summary> Serializes any integer using a DataStream instance.</summary>
    /// <param name="i">The value of type integer.</param>
    public static void Serialize(int i)
    { _instance.byteStream.AddRange(BitConverter.GetBytes(i)); }

    /// <summary> Deserializes any integer using a DataStream instance.</summary>
    /// <returns>The next deserialized value of corresponding type.</returns>
    public static int DeserializeInt()
    {
        var val = BitConverter.ToInt32(_instance.ByteArray, _instance.index); _instance.index += 4;

        return val;
    }

    /// <summary> Converts a AnimationCurve to a byte array and adds it at the end of the DataStream instance saveData.</summary>
    public static void Serialize( AnimationCurve curve)
    {
        // Layout is a key count, then per key time, value, inTangent, outTangent and tangentMode,
        // then the pre and post wrap modes as ints.
        Serialize(curve.keys.Length);
        for (int k = 0; k < curve.keys.Length; k++)
        {
            Serialize(curve.keys[k].time);
            Serialize(curve.keys[k].value);
            Serialize(curve.keys[k].inTangent);
            Serialize(curve.keys[k].outTangent);
            Serialize(curve.keys[k].tangentMode);
        }
        Serialize((int)curve.preWrapMode);
        Serialize((int)curve.postWrapMode);
    }

    /// <summary> Reads a AnimationCurve from the DataStream.</summary>
    /// <returns>The next AnimationCurve from the byte array.</returns>
    public static AnimationCurve DeserializeAnimationCurve()
    {
        AnimationCurve curve = new AnimationCurve();
        int length = DeserializeInt();
        for (int k = 0; k < length; k++)
        {
            // The four floats are read in argument order (time, value, inTangent, outTangent),
            // matching the write order.
            Keyframe key = new Keyframe(DeserializeFloat(),
                                        DeserializeFloat(),
                                        DeserializeFloat(),
                                        DeserializeFloat());
            // tangentMode is set after construction because the four-float Keyframe constructor
            // does not take it.
            key.tangentMode = DeserializeInt();
            curve.AddKey(key);
        }
        curve.preWrapMode   = (WrapMode)DeserializeInt();
        curve.postWrapMode  = (WrapMode)DeserializeInt();
        return curve;
    }

    /// <summary> Converts a MinMaxCurve to a byte array and adds it at the end of the DataStream instance saveData.</summary>
    public static void Serialize(ParticleSystem.MinMaxCurve minMaxCurve)
    {
        // Only the multiplier and the max curve are written, so other MinMaxCurve data is not kept
        // across a round trip.
        Serialize(minMaxCurve.curveMultiplier);
        Serialize(minMaxCurve.curveMax);
    }

    /// <summary> Reads a MinMaxCurve (multiplier and curve) from the DataStream.</summary>
    /// <returns>The next MinMaxCurve from the byte array.</returns>
    public static ParticleSystem.MinMaxCurve DeserializeMinMaxCurve()
    {
        float curveMultiplier = DeserializeFloat();
        AnimationCurve curve = DeserializeAnimationCurve();
        return new ParticleSystem.MinMaxCurve(curveMultiplier, curve);
    }

    /// <summary> Converts a Color (R,G,B,Alpha) to a byte array and adds it at the end of the DataStream instance saveData.</summary>
    public static void Serialize(Color color)
    {
        Serialize(color.r);
        Serialize(color.g);
        Serialize(color.b);
        Serialize(color.a);
    }

    /// <summary> Reads a Color (R,G,B,Alpha) from the DataStream.</summary>
    /// <returns>The next Color (R,G,B,Alpha) from the byte array.</returns>
    public static Color DeserializeColor()
    {
        // C# evaluates arguments left to right, so the floats come back as r, g, b, a in write
        // order.
        return new Color(DeserializeFloat(),DeserializeFloat(),
                         DeserializeFloat(),DeserializeFloat());
    }

    /// <summary> Converts a PathPoint2D to a byte array and adds it at the end of the DataStream instance byteStream.</summary>
    public static void Serialize(PathPoint2D pathPoint)
    {
        // Written as a Vector2 then a float, 12 bytes in total.
        Serialize(pathPoint.localPosition);
        Serialize(pathPoint.distanceFromStart);
    }

    /// <summary> Deserializes a PathPoint2D.</summary>
    /// <returns>The next PathPoint2D value.</returns>
    public static PathPoint2D DeserializePathPoint2D()
    {
        // Argument order must stay position first, then distance, to match the write.
        return new PathPoint2D(DeserializeVector2(), DeserializeFloat());
    }

    /// <summary> Converts a Rect to a byte array and adds it at the end of the DataStream instance byteStream.</summary>
    public static void Serialize(Rect rect)
    {
        Serialize(rect.x);
        Serialize(rect.y);
        Serialize(rect.width);
        Serialize(rect.height);
    }

    /// <summary> Deserializes Rect settings.</summary>
    /// <returns>The next Rect value.</returns>
    public static Rect DeserializeRect()
    {
        // Read back in x, y, width, height order for the Rect constructor.
        return new Rect(DeserializeFloat(), DeserializeFloat(),
                        DeserializeFloat(), DeserializeFloat());
    }

    /// <summary> Converts a Mesh to a byte array and adds it at the end of the DataStream instance byteStream.</summary>
    public static void Serialize(Mesh mesh)
    {
        // A leading bool marks presence, so a null mesh costs one byte and reads back as null.
        if (mesh == null){ Serialize(false); return; }

        Serialize(true);

        // Each attribute array is written as its length followed by its elements, in a fixed order
        // that DeserializeMesh repeats.
        Serialize(mesh.vertexCount);
        for (int i = 0; i < mesh.vertexCount; i++)
            Serialize(mesh.vertices[i]);

        Serialize(mesh.colors.Length);
        for (int i=0; i<mesh.colors.Length; i++)
            Serialize(mesh.colors[i]);

        Serialize(mesh.normals.Length);
        for (int i = 0; i < mesh.normals.Length; i++)
            Serialize(mesh.normals[i]);

        Serialize(mesh.tangents.Length);
        for (int i = 0; i < mesh.tangents.Length; i++)
            Serialize(mesh.tangents[i]);

        Serialize(mesh.uv.Length);
        for (int i = 0; i < mesh.uv.Length; i++)
            Serialize(mesh.uv[i]);

        Serialize(mesh.uv2.Length);
        for (int i = 0; i < mesh.uv2.Length; i++)
            Serialize(mesh.uv2[i]);

        Serialize(mesh.uv3.Length);
        for (int i = 0; i < mesh.uv3.Length; i++)
            Serialize(mesh.uv3[i]);

        Serialize(mesh.uv4.Length);
        for (int i = 0; i < mesh.uv4.Length; i++)
            Serialize(mesh.uv4[i]);

        // Each submesh stores its index count, its indices, then its topology as an int.
        Serialize(mesh.subMeshCount);
        for (int i = 0; i < mesh.subMeshCount; i++)
        {
            Serialize(mesh.GetIndices(i).Length);
            for (int j = 0; j < mesh.GetIndices(i).Length; j++)
            { Serialize(mesh.GetIndices(i)[j]); }
            Serialize((int)mesh.GetTopology(i));
        }
    }

    /// <summary> Deserializes Mesh settings.</summary>
    /// <returns>The next Mesh value (if it exists, else returns null).</returns>
    public static Mesh DeserializeMesh()
    {
        // A false marker means the writer had a null mesh, and nothing else follows it.
        if (!DeserializeBool()) return null;

        Mesh mesh = new Mesh();

        int length = DeserializeInt();
        Vector3[] vertices = new Vector3[length];
        for (int i = 0; i < length; i++)
            vertices[i] = DeserializeVector3();
        // Vertices are assigned before the other attributes because the engine checks their
        // lengths against the vertex count.
        mesh.vertices = vertices;

        length = DeserializeInt();
        Color[] colors = new Color[length];
        for (int i = 0; i < length; i++)
            colors[i] = DeserializeColor();
        mesh.colors = colors;

        length = DeserializeInt();
        Vector3[] normals = new Vector3[length];
        for (int i = 0; i < length; i++)
            normals[i] = DeserializeVector3();
        mesh.normals = normals;

        length = DeserializeInt();
        Vector4[] tangents = new Vector4[length];
        for (int i = 0; i < length; i++)
            tangents[i] = DeserializeVector4();
        mesh.tangents = tangents;

        length = DeserializeInt();
        Vector2[] uv = new Vector2[length];
        for (int i = 0; i < length; i++)
            uv[i] = DeserializeVector2();
        mesh.uv = uv;

        length = DeserializeInt();
        Vector2[] uv2 = new Vector2[length];
        for (int i = 0; i < length; i++)
            uv2[i] = DeserializeVector2();
        mesh.uv2 = uv2;

        length = DeserializeInt();
        Vector2[] uv3 = new Vector2[length];
        for (int i = 0; i < length; i++)
            uv3[i] = DeserializeVector2();
        mesh.uv3 = uv3;

        length = DeserializeInt();
        Vector2[] uv4 = new Vector2[length];
        for (int i = 0; i < length; i++)
            uv4[i] = DeserializeVector2();
        mesh.uv4 = uv4;

        int subMeshes = DeserializeInt();
        // subMeshCount must be set before SetIndices can target submesh i.
        mesh.subMeshCount = subMeshes;
        for (int i = 0; i < subMeshes; i++)
        {
            length = DeserializeInt();
            int[] indices = new int[length];
            for (int j = 0; j < length; j++)
            { indices[j] = DeserializeInt(); }
            MeshTopology topology = (MeshTopology)DeserializeInt();
            mesh.SetIndices(indices, topology, i);
        }


        return mesh;
    }

    /// <summary> Serializes a Bridge instance. </summary>
    public static void Serialize(Bridges.Bridge bridge)
    {
        // Name first, then the bytes, matching the constructor argument order in
        // DeserializeBridge.
        Serialize(bridge.name);
        Serialize(bridge.bytes);
    }

    /// <summary> Deserializes a Bridge instance. </summary>
    /// <returns>The next Bridge value.</returns>
    public static Bridges.Bridge DeserializeBridge()
    {
        return new Bridges.Bridge( DeserializeString(), DeserializeByteArray() );
    }

    /// <summary> Serializes a PathSegment instance. </summary>
    public static void Serialize(PathSegment segment)
    {
        // start and end are read back as floats, followed by the surface type as an int.
        Serialize(segment.start);
        Serialize(segment.end);
        Serialize((int)segment.type);
    }

    /// <summary> Deserializes a PathSegment instance. </summary>
    /// <returns>The next PathSegment value.</returns>
    public static PathSegment DeserializePathSegment()
    {
        return new PathSegment( DeserializeFloat(), DeserializeFloat(), (PathSegment.SurfaceType)DeserializeInt() );
    }

    #endregion

    /* DIRTY FUNCTIONS */

    /// <summary>[Dirty] Deserializes any Vector3 from the given bytes at the reader index of this class.</summary>
    /// <returns>The next deserialized value of corresponding type.</returns>
    private static Vector3 DeserializeVector3( byte[] bytes, ref int index )
    {
        // These read at the shared _instance.index, not at the index parameter, which stays
        // unchanged.
        var val = new Vector3();
        val.x = BitConverter.ToSingle(bytes, _instance.index); _instance.index += 4;
        val.y = BitConverter.ToSingle(bytes, _instance.index); _instance.index += 4;
        val.z = BitConverter.ToSingle(bytes, _instance.index); _instance.index += 4;
        return val;
    }

    /// <summary>[Dirty] Deserializes any Quaternion from the given bytes at the reader index of this class.</summary>
    /// <returns>The next deserialized value of corresponding type.</returns>
    private static Quaternion DeserializeQuaternion( byte[] bytes, ref int index )
    {
        var val = new Quaternion();
        val.x = BitConverter.ToSingle(bytes, _instance.index); _instance.index += 4;
        val.y = BitConverter.ToSingle(bytes, _instance.index); _instance.index += 4;
        val.z = BitConverter.ToSingle(bytes, _instance.index); _instance.index += 4;
        val.w = BitConverter.ToSingle(bytes, _instance.index); _instance.index += 4;
        return val;
    }

    #region static conversion methods (into byte[])

    /// <summary>Converts a Vector2 struct</summary>
    /// <param name="v">The Vector2 to be converted.</param>
    /// <returns>A byte array describing the Vector2 value.</returns>
    private static byte[] GetBytes(Vector2 v)
    {
        // Two floats, 8 bytes, x then y.
        List<byte> bytes = new List<byte>(8);
        bytes.AddRange(BitConverter.GetBytes(v.x));
        bytes.AddRange(BitConverter.GetBytes(v.y));
        return bytes.ToArray();
    }

    /// <summary>Converts a Vector3 structure to a byte array.</summary>
    /// <param name="v">The Vector3 value to be converted.</param>
    /// <returns>A byte array describing the Vector3 value.</returns>
    private static byte[] GetBytes(Vector3 v)
    {
        // Three floats, 12 bytes, in x, y, z order.
        List<byte> bytes = new List<byte>(12);
        bytes.AddRange(BitConverter.GetBytes(v.x));
        bytes.AddRange(BitConverter.GetBytes(v.y));
        bytes.AddRange(BitConverter.GetBytes(v.z));
        return bytes.ToArray();
    }

    /// <summary>Converts a Vector4 structure to a byte array.</summary>
    /// <param name="v">The Vector4 value to be converted.</param>
    /// <returns>A byte array describing the Vector4 value.</returns>
    private static byte[] GetBytes(Vector4 v)
    {
        // Four floats, 16 bytes, in x, y, z, w order.
        List<byte> bytes = new List<byte>(16);
        bytes.AddRange(BitConverter.GetBytes(v.x));
        bytes.AddRange(BitConverter.GetBytes(v.y));
        bytes.AddRange(BitConverter.GetBytes(v.z));
        bytes.AddRange(BitConverter.GetBytes(v.w));
        return bytes.ToArray();
    }

    /// <summary>Converts a Quaternion struct to a byte array.</summary>
    /// <param name="q">The Quaternion value to be converted.</param>
    /// <returns>A byte array describing the Quaternion value.</returns>
    private static byte[] GetBytes(Quaternion q)
    {
        // Four floats, 16 bytes, in x, y, z, w order, the same layout the quaternion reader
        // expects.
        List<byte> bytes = new List<byte>(16);
        bytes.AddRange(BitConverter.GetBytes(q.x));
        bytes.AddRange(BitConverter.GetBytes(q.y));
        bytes.AddRange(BitConverter.GetBytes(q.z));
        bytes.AddRange(BitConverter.GetBytes(q.w));
        return bytes.ToArray();
    }

    #endregion

    /// <summary>Static constructor initializing the serialization and deserialization function dictionaries.</summary>
    static UnitySerializer()
    {
        // The Dictionary, switchSerialization maps any known Type to a serialization method 
        switchSerialization = new Dictionary<Type, Action<object>>()
        {
            // base types
            {  typeof(int),         (obj) => Serialize((int)obj)         },
            {  typeof(float),       (obj) => Serialize((float)obj)       },
            {  typeof(string),      (obj) => Serialize((string)obj)      },
            {  typeof(double),      (obj) => Serialize((double)obj)      },
            {  typeof(bool),        (obj) => Serialize((bool)obj)        },
            // Unity specific types
            {  typeof(Vector3),     (obj) => Serialize((Vector3)obj)     },
            {  typeof(Vector4),     (obj) => Serialize((Vector4)obj)	 },
            {  typeof(Vector2),     (obj) => Serialize((Vector2)obj)	 },
            {  typeof(Type),        (obj) => Serialize((Type)obj)        },
            {  typeof(Quaternion),  (obj) => Serialize((Quaternion)obj)  },
            {  typeof(AnimationCurve), (obj) => Serialize((AnimationCurve)obj)  },
            {  typeof(ParticleSystem.MinMaxCurve), (obj) => Serialize((ParticleSystem.MinMaxCurve)obj)  },
            {  typeof(Color),   (obj) => Serialize((Color)obj)  },
            {  typeof(Rect),    (obj) => Serialize((Rect)obj)   },
            {  typeof(Mesh),    (obj) => Serialize((Mesh)obj)   },
            // custom types
            {  typeof(PathPoint2D), (obj) => Serialize((PathPoint2D)obj) },
            {  typeof(PathSegment), (obj) => Serialize((PathSegment)obj) },
            {  typeof(Bridges.Bridge), (obj) => Serialize((Bridges.Bridge)obj) }
        };

        // The Dictionary, switchDeSerialization maps any known Type to a deserialization method 
        switchDeSerialization = new Dictionary<Type, Func<Component, object>>()
        {
            // base types
            {  typeof(int),         (Component cmp) => DeserializeInt()         },
            {  typeof(float),       (Component cmp) => DeserializeFloat()       },
            {  typeof(string),      (Component cmp) => DeserializeString()      },
            {  typeof(double),      (Component cmp) => DeserializeDouble()      },
            {  typeof(bool),        (Component cmp) => DeserializeBool()        },
            // Unity specific types
            {  typeof(Vector3),     (Component cmp) => DeserializeVector3()     },
            {  typeof(Vector4),     (Component cmp) => DeserializeVector4()	    },
            {  typeof(Vector2),     (Component cmp) => DeserializeVector2()	    },
            {  typeof(Type),        (Component cmp) => DeserializeType()        },
            {  typeof(Quaternion),  (Component cmp) => DeserializeQuaternion()  },
            {  typeof(AnimationCurve), (Component cmp) => DeserializeAnimationCurve()  },
            {  typeof(ParticleSystem.MinMaxCurve), (Component cmp) => DeserializeMinMaxCurve()},
            {  typeof(Color),(Component cmp) => DeserializeColor()},
            {  typeof(Rect), (Component cmp) => DeserializeRect()},
            {  typeof(Mesh), (Component cmp) => DeserializeMesh()},
            // custom types
            {  typeof(PathPoint2D),    (Component cmp) => DeserializePathPoint2D()     },
            {  typeof(PathSegment),    (Component cmp) => DeserializePathSegment()     },
            {  typeof(Bridges.Bridge), (Component cmp) => DeserializeBridge()          }
        };
    }

}//   class UnitySerializer
