// Stand-in for the Unity engine's UnityEngine.Rendering namespace, which the code imports without using any of its types.
namespace UnityEngine.Rendering { internal static class NamespaceMarker { } }
