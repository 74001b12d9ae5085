// Stand-in for the VirtualResolution library's namespace, which the code imports and uses nothing from.
namespace VirtualResolution
{
    internal static class NamespaceMarker
    {
    }
}
