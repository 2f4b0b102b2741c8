// Stand-in for SimpleJSON: src imports the namespace but calls nothing from it (internal marker keeps the namespace visible to other assemblies).

namespace SimpleJSON
{
	internal static class NamespaceMarker { }
}
