// Stand-in for the Unity engine's UnityEngine.SocialPlatforms namespace, which the code imports without using any of its types.
namespace UnityEngine.SocialPlatforms { internal static class NamespaceMarker { } }
