/*
 * Once at start, rescales Text and TextMeshPro font sizes by (1080 divided by the parent
 * CanvasScaler's reference height) raised to scalePower. Example: reference height 720 and power
 * -1 give 1.5^-1 ≈ 0.667, turning size 30 into 20.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ScaleTextForScaledCanvas : MonoBehaviour 
{
	TextMeshProUGUI tmProText;
	Text text;
	
	const float referenceHeight = 1080f;
	CanvasScaler scaler;
	public float scalePower = -1;

	void Start () 
	{
		text = GetComponent<Text>();
		tmProText = GetComponent<TextMeshProUGUI>();
		scaler = GetComponentInParent<CanvasScaler>();
		if(text != null)
		{
			var newSize = Mathf.RoundToInt(text.fontSize * Mathf.Pow(referenceHeight / scaler.referenceResolution.y, scalePower));
			text.fontSize = newSize;
		}
		if(tmProText != null)
		{
			var newSize = Mathf.RoundToInt(tmProText.fontSize * Mathf.Pow(referenceHeight / scaler.referenceResolution.y, scalePower));
			tmProText.fontSize = newSize;
		}
	}
}
