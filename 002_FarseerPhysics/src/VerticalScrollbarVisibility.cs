/*
 * Shows a scrollbar only while the content is taller than its container; equal heights hide it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class VerticalScrollbarVisibility : UIBehaviour
{
    [SerializeField]
    private GameObject scrollbar = default(GameObject);
    [SerializeField]
    private RectTransform container = default(RectTransform);
    [SerializeField]
    private RectTransform content = default(RectTransform);

    private bool needsUpdate;

    protected override void OnRectTransformDimensionsChange()
    {
        base.OnRectTransformDimensionsChange();
        // Only flags the change; the height check runs once in LateUpdate, however many resizes
        // happen in a frame.
        needsUpdate = true;
    }

    private void LateUpdate()
    {
        if (needsUpdate)
        {
            scrollbar.SetActive(container.rect.size.y < content.rect.size.y);
            needsUpdate = false;
        }
    }
}
