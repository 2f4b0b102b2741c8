// Stand-in for the Unity engine (UnityEngine.dll): namespaces the game imports without using anything from them.
// A namespace is seen from another assembly only when it holds a type, hence the markers.
namespace UnityEngine.UI { internal static class NamespaceMarker { } }
namespace UnityEngine.EventSystems { internal static class NamespaceMarker { } }
namespace UnityEngine.SocialPlatforms { internal static class NamespaceMarker { } }
