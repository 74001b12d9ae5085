using UnityEngine;

/// <summary>
/// Helper for converting Xna Vector2 to Unity Vector2 and Vice-Versa
/// </summary>
public static class FarseerVectorHelper
{
    /// <summary>
    /// Converts a Xna Vector2 to a Unity Vector2
    /// </summary>
    /// <param name="vector">The Xna Vector</param>
    /// <returns>The Unity Vector</returns>
    public static Vector2 ToUnityVector(this Microsoft.Xna.Framework.Vector2 vector)
    {
        return new Vector2(vector.X, vector.Y);
    }

    /// <summary>
    /// Converts a Unity Vector2 to a Xna Vector2
    /// </summary>
    /// <param name="vector">The Unity Vector</param>
    /// <returns>The Xna Vector</returns>
    public static Microsoft.Xna.Framework.Vector2 ToXnaVector(this Vector2 vector)
    {
        return new Microsoft.Xna.Framework.Vector2(vector.x, vector.y);
    }
}
