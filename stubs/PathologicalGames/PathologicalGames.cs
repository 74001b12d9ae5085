// Stand-in for the PoolManager library's namespace (PathologicalGames), which the code imports and uses nothing from.
namespace PathologicalGames
{
    internal static class NamespaceMarker
    {
    }
}
