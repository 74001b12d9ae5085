/*
 * Adds a check that a UI Selectable is interactable and active in the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

public static class SelectableExtension {

    public static bool IsSelectable(this Selectable selectable)
    {
        return selectable.interactable && selectable.gameObject.activeInHierarchy;
    }

}
