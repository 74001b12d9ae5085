// Stand-in for two namespaces of the Farseer physics engine that the code imports but takes no type from.
namespace FarseerPhysics.Factories
{
    internal static class FactoriesNamespace
    {
    }
}

namespace Farseer.Xna.Framework
{
    internal static class XnaFrameworkNamespace
    {
    }
}
