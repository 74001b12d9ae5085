using UnityEngine;

/// <summary>
/// Scrolls a line texture over time and scales it to the line length.
/// </summary>
public class GhostlineUV : MonoBehaviour {
    public float speed = 1f;
    public float textureScaleFactor = 1f; // bigger = less scaling

    private LineRenderer _line;
    private Transform _end;
    private Material _lineMaterial;

    void Awake() {
        _line = GetComponent<LineRenderer>();
        _end = transform.Find("End");
        // Reading Renderer.material gives this object its own material instance, which OnDestroy
        // then frees.
        _lineMaterial = _line.material;
        UpdateTextureOffset();
    }

    void OnDestroy() {
        Destroy(_lineMaterial);
    }

    void SetTextureScale() {
        Vector2 textureScale = _lineMaterial.mainTextureScale;
        // Repeats follow the distance. For a distance of 4 and a factor of 1 the scale is 2; for a
        // factor of 2 it is 1.
        textureScale.x = Vector3.Distance(transform.position, _end.position) / 2 / textureScaleFactor;
        _lineMaterial.mainTextureScale = textureScale;
    }

    void Update() {
        UpdateTextureOffset();
    }

    void UpdateTextureOffset() {
        // The % 1 keeps the offset in [0, 1).
        _lineMaterial.mainTextureOffset = new Vector2(Time.realtimeSinceStartup * speed % 1f, 0f);
    }

    public void Set(Vector3 start, Vector3 end) {
        {
            // Both ends move by the same z amount, so the length and the texture scale stay the
            // same.
            float offset = 0.125f;
            start.z += offset;
            end.z += offset;
        }
        _line.SetPosition(0, start);
        _line.SetPosition(1, end);
        transform.position = start;
        _end.transform.position = end;
        SetTextureScale();
    }
}
