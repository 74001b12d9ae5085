using System;
using System.Reflection;
using BridgeConstructorModel;
using ProtoBuf;
using ProtoBuf.Meta;
using UnityEngine;

// The type model of the game's save, profile and level files. It hands every type to one shared
// runtime model that reads the [ProtoContract] classes and writes the engine's vectors through
// their surrogates.
public class BridgeConstructorSerializer : TypeModel
{
    private const BindingFlags Protected = BindingFlags.Instance | BindingFlags.NonPublic;

    private static readonly RuntimeTypeModel model = CreateModel();

    private static readonly Func<Type, int> getKey = (Func<Type, int>)Delegate.CreateDelegate(
        typeof(Func<Type, int>), model,
        typeof(RuntimeTypeModel).GetMethod("GetKeyImpl", Protected, null, new[] { typeof(Type) }, null));

    private static readonly Action<int, object, ProtoWriter> serialize = (Action<int, object, ProtoWriter>)Delegate.CreateDelegate(
        typeof(Action<int, object, ProtoWriter>), model,
        typeof(RuntimeTypeModel).GetMethod("Serialize", Protected, null, new[] { typeof(int), typeof(object), typeof(ProtoWriter) }, null));

    private static readonly Func<int, object, ProtoReader, object> deserialize = (Func<int, object, ProtoReader, object>)Delegate.CreateDelegate(
        typeof(Func<int, object, ProtoReader, object>), model,
        typeof(RuntimeTypeModel).GetMethod("Deserialize", Protected, null, new[] { typeof(int), typeof(object), typeof(ProtoReader) }, null));

    private static RuntimeTypeModel CreateModel()
    {
        RuntimeTypeModel runtimeModel = TypeModel.Create();
        runtimeModel.Add(typeof(Vector2), false).SetSurrogate(typeof(Vector2Surrogate));
        runtimeModel.Add(typeof(Vector3), false).SetSurrogate(typeof(Vector3Surrogate));
        return runtimeModel;
    }

    // Keys are the runtime model's, so nested messages written through this model find their
    // serializers there.
    protected override int GetKeyImpl(Type type)
    {
        return getKey(type);
    }

    protected override void Serialize(int key, object value, ProtoWriter dest)
    {
        serialize(key, value, dest);
    }

    protected override object Deserialize(int key, object value, ProtoReader source)
    {
        return deserialize(key, value, source);
    }
}
