// Stand-in for Boomlagoon JSON: src imports Boomlagoon.JSON but calls nothing from it (internal marker keeps the namespace visible to other assemblies).

namespace Boomlagoon.JSON
{
	internal static class NamespaceMarker { }
}
