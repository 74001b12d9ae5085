/*
 * Extension methods that copy a GarbageFreeStringBuilder's contents into a UGUI Text or a
 * TextMeshProUGUI label.
 */
using TordeRel;
using TMPro;
using UnityEngine.UI;

public static class UiTextHelper
{
    public static void SetText(this Text text, GarbageFreeStringBuilder garbageFreeStringBuilder)
    {
        text.text = garbageFreeStringBuilder.ToString();
        // After the text is assigned, the cached generator is invalidated and vertices and layout
        // are marked dirty, so the next canvas update rebuilds the mesh and layout.
        text.cachedTextGenerator.Invalidate();
        text.SetVerticesDirty();
        text.SetLayoutDirty();
    }

    public static void SetText(this TextMeshProUGUI text, GarbageFreeStringBuilder garbageFreeStringBuilder)
    {
        text.text = string.Empty;
        text.text = garbageFreeStringBuilder.ToString();
    }
}
