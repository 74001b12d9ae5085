// Stand-in for the Farseer physics engine's Settings (FarseerPhysics): the engine constants the code reads.
namespace FarseerPhysics
{
    public static class Settings
    {
        public const int MaxPolygonVertices = 8;

        internal const float Epsilon = 1.192092896e-07f;

        // Largest distance and angle a body may move in one step.
        internal const float MaxTranslation = 2f;
        internal const float MaxRotation = 0.5f * (float)System.Math.PI;
    }
}
