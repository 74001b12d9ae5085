/*
 * Makes this element visible only in debug builds or when running inside the editor.
 */
using TordeRel;
using UnityEngine;

public class DebugBuildVisibility : Visibility
{
    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        SetVisible(Debug.isDebugBuild || Application.isEditor);
    }
}
