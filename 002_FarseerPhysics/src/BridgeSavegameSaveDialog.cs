/*
 * Supplies the bridge-specific save step for the generic save dialog. It fetches the current level
 * target and the bridge controller, and on save stores the controller's current bridge on the
 * level under the entered name. It also provides the header text and the localization key for the
 * default file name.
 */
using System.Collections;
using TordeRel;
using UnityEngine;

public class BridgeSavegameSaveDialog : SavegameSaveDialog {

    //--------------------------------------------------------------------------------------
    private BridgeController bridgeController;
    [Injected]
    private IBinding<LevelTargetInfo> level;


    //--------------------------------------------------------------------------------------
    protected override IEnumerable AwakeEx () {
        yield return WaitAll(
            base.AwakeEx(),
            GetService(ref level, forceFetch: true),
            GetService(ref bridgeController, forceFetch: true)
            );
    }

    //--------------------------------------------------------------------------------------
    protected override void CreateNewSavegame (string name) {

        // A null or empty name stores nothing, yet the base Save still switches the layer state
        // afterwards.
        if (string.IsNullOrEmpty(name))
            return;

        level.Data.SaveBridge(bridgeController.GetStoredBridgeForSerialization(), name);
    }

    //--------------------------------------------------------------------------------------
    public override string GetHeader () {

        return localizer.Text("LC_SaveConstruction_Header");
    }

    //--------------------------------------------------------------------------------------
    public override string GetNameLocalizationKey () {

        return "LC_SaveConstruction_FilePrefix";
    }
}
