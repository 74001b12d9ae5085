/*
 * Extends the canvas scaler to inset every direct child named SafeAreaParent by the device safe
 * area. This happens once at Start in play mode, when Configuration flags an iPhone X and this
 * scaler's option is enabled. Each inset comes from Configuration unless its override differs from
 * the sentinel. It is then divided by the sibling SetCanvasScaler's actual scale factor.
 */
using TordeRel;
using UnityEngine;
using UnityEngine.UI;

public class TordeRelCanvasScaler : CanvasScaler {
    public bool iPhoneXSafeArea;

    /// <summary>
    /// -9999999 means no override. Any other value, including 0, replaces the configured inset.
    /// </summary>
    public float safeAreaLeftOverride = -9999999f;
    public float safeAreaRightOverride = -9999999f;
    public float safeAreaBottomOverride = -9999999f;
    public float safeAreaTopOverride = -9999999f;

    SetCanvasScaler setCanvasScaler;
    Configuration configuration;

    protected override void Start() {
        base.Start();
        // In edit mode it returns before Configuration is looked up, so no insets are applied in
        // the editor.
        if (!Application.isPlaying) {
            return;
        }

        configuration = Injection.Get<Configuration>(this);
        setCanvasScaler = GetComponent<SetCanvasScaler>();

        // Set the safe area if needed.
        SetSaveArea();
    }

    // Set the safe are points for each Child.
    private void SetSaveArea() {
        if (configuration.isIPhoneX && iPhoneXSafeArea) {
            // Children with another name, or without a RectTransform, are left unchanged.
            for (int i = 0; i < transform.childCount; i++) {
                Transform child = transform.GetChild(i);
                if (child.name != "SafeAreaParent") {
                    continue;
                }

                RectTransform childRec = child.GetComponent<RectTransform>();
                if (childRec == null) {
                    continue;
                }

                // A configured left inset of 88 with a scale factor of 2 gives an offsetMin.x of
                // 44.
                childRec.offsetMin = new Vector2(
                    (safeAreaLeftOverride != -9999999f ? safeAreaLeftOverride : configuration.safeAreaLeft) / setCanvasScaler.actualScaleFactor,
                    (safeAreaBottomOverride != -9999999f ? safeAreaBottomOverride : configuration.safeAreaBottom) / setCanvasScaler.actualScaleFactor);
                childRec.offsetMax = new Vector2(
                    (safeAreaRightOverride != -9999999f ? safeAreaRightOverride : configuration.safeAreaRight) / setCanvasScaler.actualScaleFactor,
                    (safeAreaTopOverride != -9999999f ? safeAreaTopOverride : configuration.safeAreaTop) / setCanvasScaler.actualScaleFactor);
            }
        }
    }
}
