// Stand-in for the Unity engine's UnityEngine.Assertions namespace, which the code imports without using any of its types.
namespace UnityEngine.Assertions { internal static class NamespaceMarker { } }
