// Stand-in for the namespaces AssetBundles, PT and AssemblyCSharp.HTTP that files import; nothing in
// them is used. A namespace exists for another assembly only through a type in it, hence the markers.
namespace AssetBundles
{
	internal static class NamespaceMarker
	{
	}
}

namespace PT
{
	internal static class NamespaceMarker
	{
	}
}

namespace AssemblyCSharp.HTTP
{
	internal static class NamespaceMarker
	{
	}
}
