/*
 * Shows its object only while the bound hierarchy element's name equals visbleOnElement; a null
 * binding hides it. The check reruns on each service change.
 */
using TordeRel;
using System.Collections;
using System.Collections.Generic;

public class HierarchyUIElementSelectedVisibility : Visibility {
    private IBinding<HierarchyUIElement> elementBinding;

    public string visbleOnElement = string.Empty;

    protected override IEnumerable AwakeEx() {
        yield return InitializationBehaviour.WaitAll(base.AwakeEx(), GetService(ref elementBinding));
    }

    protected override void OnServiceChanged() {
        base.OnServiceChanged();

        SetVisible(elementBinding.Data != null && elementBinding.Data.name == visbleOnElement);
    }
}
