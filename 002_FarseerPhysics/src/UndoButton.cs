/*
 * On click, asks the BridgeController resolved during initialization to undo its last construction
 * step, so each press undoes one more step.
 */
using System.Collections;
using System.Collections.Generic;
using TordeRel;

public class UndoButton : CSButton
{
    private BridgeController bridgeController;

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            this.GetService(out this.bridgeController));
    }

    protected override void OnClicked()
    {
        this.bridgeController.UndoLastConstructionStep();
    }
}
