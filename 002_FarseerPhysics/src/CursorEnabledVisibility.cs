/*
 * Hides this element after touch input and shows it for every other pointer type.
 */
using System.Collections;
using TordeRel;

public class CursorEnabledVisibility : Visibility {

    private PointerTypeManager pointerType;

    protected override IEnumerable AwakeEx () {
        yield return InitializationBehaviour.WaitAll (
            base.AwakeEx (),
            GetService(ref pointerType)
        );

    }

    protected override void OnServiceChanged () {
        base.OnServiceChanged ();

        // Re-evaluated on each OnServiceChanged, using the last pointer type reported by the
        // service.
        SetVisible (!(pointerType.lastPointerType == PointerTypeManager.PointerType.TOUCH));
    }

}
