// Stand-in for protobuf-net's Unity data-type add-on (ProtoBuf.UnityDataTypes), which the code imports and uses nothing from.
namespace ProtoBuf.UnityDataTypes
{
    internal static class NamespaceMarker
    {
    }
}
