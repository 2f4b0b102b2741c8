// Stand-in for MiniJSON (and the copy the Facebook SDK ships as Facebook.MiniJSON): src imports both namespaces but calls nothing from them.
// A namespace needs one type to be visible from another assembly, hence the internal marker.

namespace MiniJSON
{
	internal static class NamespaceMarker { }
}

namespace Facebook.MiniJSON
{
	internal static class NamespaceMarker { }
}
