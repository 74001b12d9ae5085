/*
 * A button that, when clicked, makes itself the current element of the HierarchyUIElementBinding
 * service it obtains in AwakeEx.
 */
using TordeRel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HierarchyUIElement : CSButton {
    private HierarchyUIElementBinding binding;

    protected override IEnumerable AwakeEx() {
        yield return InitializationBehaviour.WaitAll(base.AwakeEx(), GetService(ref binding));
    }

    protected override void OnClicked() {
        binding.SetHierarchyElement(this);
    }
}
