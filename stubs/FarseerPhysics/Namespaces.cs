// Stand-in for a namespace of the Farseer physics engine that the code imports but takes no type from.
namespace FarseerPhysics.Factories
{
    internal static class FactoriesNamespace
    {
    }
}
