// Stand-in for third-party namespaces that src imports and uses nothing from (MessagePack for C#, Master Audio, Pool Manager).
// An empty namespace is not visible from another assembly, so each holds one internal marker type.

namespace MsgPack
{
	internal static class NamespaceMarker { }
}

namespace MsgPack.Serialization
{
	internal static class NamespaceMarker { }
}

namespace DarkTonic.MasterAudio
{
	internal static class NamespaceMarker { }
}

namespace PathologicalGames
{
	internal static class NamespaceMarker { }
}
