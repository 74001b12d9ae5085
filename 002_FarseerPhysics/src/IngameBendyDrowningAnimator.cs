/*
 * Animates a drowning figure that sinks and spins while its material dissolves. Each frame it
 * moves down one unit per second in world space, turns around Z by the set angular velocity, and
 * raises the dissolve amount. SetDrowning turns on a horizontal clip plane at a given point.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class IngameBendyDrowningAnimator : MonoBehaviour
{
	public Transform bendyRoot;

	public float dissolveSpeed = 0.3f;

	private Vector3 deltaPosition;

	private Vector3 deltaRotation;

	public Renderer dissolveRenderer;

	private Material material;

	private float dissolve;

	private float angularVelocity;

	private void Awake()
	{
		// Renderer.material gives this renderer its own material instance, so the changes below
		// affect no other object.
		material = dissolveRenderer.material;
	}

	private void OnEnable()
	{
		// Enabling resets the clip and dissolve state, so a reused object starts fresh until
		// SetDrowning is called again.
		material.SetFloat("_UseClipPlane", 0f);
		material.SetFloat("_Dissolve", 0f);
		dissolve = 0f;
	}

	private void Update()
	{
		Vector3 vector = new Vector3(0f, -1f, 0f);
		deltaPosition = vector * Time.deltaTime;
		deltaRotation = new Vector3(0f, 0f, angularVelocity * Time.deltaTime);
		base.transform.Translate(deltaPosition, Space.World);
		base.transform.Rotate(deltaRotation, Space.World);
		// At the default 0.3 per second, dissolve reaches 0.6 after 2 seconds.
		dissolve += Time.deltaTime * dissolveSpeed;
		material.SetFloat("_Dissolve", dissolve);
	}

	public void SetAngularVelocity(float angularVelocity)
	{
		this.angularVelocity = angularVelocity;
	}

	public void SetDrowning(Vector3 clipPlanePosition)
	{
		material.SetFloat("_UseClipPlane", 1f);
		float num = 0f;
		Vector3 up = Vector3.up;
		// The plane has an up normal and w = -dot(up, p); for p.y = 3 this gives (0, 1, 0, -3), a
		// horizontal plane at height 3.
		Vector4 value = new Vector4(up.x, up.y, up.z, 0f - Vector3.Dot(up, clipPlanePosition) - num);
		material.SetVector("_ClipPlane", value);
	}
}
