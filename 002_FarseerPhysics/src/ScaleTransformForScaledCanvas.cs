/*
 * Scales the transform by (1080 divided by the parent CanvasScaler's reference height) raised to
 * scalePower.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScaleTransformForScaledCanvas : MonoBehaviour 
{
	CanvasScaler scaler;
	
	const float referenceHeight = 1080f;
	public float scalePower = -1;

	Vector3 initialScale;

	void Awake () 
	{
		scaler = GetComponentInParent<CanvasScaler>();
		// UpdateScale always multiplies this awake-time scale, so repeated calls do not compound.
		initialScale = transform.localScale;
	}
	void Start () 
	{
		UpdateScale();
	}

	public void UpdateScale()
	{
		var factor = Mathf.Pow(referenceHeight / scaler.referenceResolution.y, scalePower);
		transform.localScale = initialScale * factor;
	}
}
