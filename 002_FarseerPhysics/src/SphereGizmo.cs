using UnityEngine;

public class SphereGizmo : MonoBehaviour
{
    /// <summary>
    /// Draws a green sphere of radius 0.3 at this object in the editor, only while not playing.
    /// </summary>
    void OnDrawGizmos()
    {
		if (Application.isPlaying)
			return;

        Gizmos.color = Color.green;
        Gizmos.DrawSphere(transform.position, .3f);
    }
}
