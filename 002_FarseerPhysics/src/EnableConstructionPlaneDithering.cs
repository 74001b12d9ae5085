/*
 * Feeds the public visibility value into this object's material each frame and switches it between
 * the DITHER_ON and DITHER_OFF keywords when visibility drops below 0.95.
 */
using UnityEngine;

public class EnableConstructionPlaneDithering : MonoBehaviour
{
	Material planeMaterial;
	Renderer planeRenderer;
	bool ditheringEnabled;

	const string ditheringKeywordOn = "DITHER_ON";
	const string ditheringKeywordOff = "DITHER_OFF";
	const string visibilityProperty = "_Visibility";

	int visibilityPropertyID;

	public float visibility;

	void Start () {
		planeRenderer = GetComponent<Renderer>();
		visibilityPropertyID = Shader.PropertyToID(visibilityProperty);
        // Shared material, so property and keyword changes reach every renderer that uses it.
        planeMaterial = planeRenderer.sharedMaterial;
		// Initial state read from the material, so SetDithering touches keywords only when the
		// wanted state differs.
		ditheringEnabled = planeMaterial.IsKeywordEnabled(ditheringKeywordOn);
	}

	void Update () {
		planeMaterial.SetFloat(visibilityPropertyID, visibility);
		SetDithering(visibility < 0.95);
	}

    void SetDithering(bool v) {
		if (ditheringEnabled != v)
        {
			if (v)
			{
                planeMaterial.EnableKeyword(ditheringKeywordOn);
                planeMaterial.DisableKeyword(ditheringKeywordOff);
            } else {
                planeMaterial.DisableKeyword(ditheringKeywordOn);
                planeMaterial.EnableKeyword(ditheringKeywordOff);
            }
            ditheringEnabled = v;
		}
    }
}
