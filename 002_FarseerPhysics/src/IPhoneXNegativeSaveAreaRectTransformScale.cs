/*
 * Once in Start, sets this RectTransform's offsets to the negated safe-area margins from
 * Configuration, divided by the canvas scale factor. For example, safeAreaLeft 88 with a scale
 * factor of 2 gives offsetMin.x -44, which moves the left edge 44 units out. The same negative
 * sign on offsetMax moves the right and top edges inward.
 */
using UnityEngine;

public class IPhoneXNegativeSaveAreaRectTransformScale : MonoBehaviour
{
    Configuration configuration;
    SetCanvasScaler setCanvasScaler;

    void Start()
    {
        this.configuration = Object.FindObjectOfType<Configuration>();
        RectTransform thisRT = this.GetComponent<RectTransform>();
        this.setCanvasScaler = this.GetComponentInParent<SetCanvasScaler>();

        thisRT.offsetMin = new Vector2(-this.configuration.safeAreaLeft / this.setCanvasScaler.actualScaleFactor, -this.configuration.safeAreaBottom / this.setCanvasScaler.actualScaleFactor);
        thisRT.offsetMax = new Vector2(-this.configuration.safeAreaRight / this.setCanvasScaler.actualScaleFactor, -this.configuration.safeAreaTop / this.setCanvasScaler.actualScaleFactor);
    }
}
