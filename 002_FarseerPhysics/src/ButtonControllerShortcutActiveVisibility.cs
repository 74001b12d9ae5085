/*
 * Shows or hides this element to match the listenOnButtonEvent flag of a CSButton service that
 * AwakeEx waits on before use.
 */
using UnityEngine;
using System.Collections;
using TordeRel;

public class ButtonControllerShortcutActiveVisibility : Visibility {

    private CSButton button;

    protected override IEnumerable AwakeEx() {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx()
            ,GetService<CSButton>(ref this.button)
        );
    }

    protected override void OnServiceChanged () {
        base.OnServiceChanged ();

        // The flag is read again on every OnServiceChanged, so visibility follows it.
        SetVisible (button.listenOnButtonEvent);
    }

}
