/*
 * Debug tool that loads bridges stored on a Bridges object in the scene into the BridgeController,
 * only while in Build state. Bridges can be picked from a button list in the cheat GUI or cycled
 * through with the B key. The Bridges object is looked up lazily on first use.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using TordeRel.CheatGui;
using TordeRel;

public class CheatBridgesLoader : InitializationBehaviour
{
    private Bridges bridges;

    private BridgeController bridgeController;

    private int bridgeIndex = 0;

    protected override IEnumerable AwakeEx()
    {
        return WaitAll(
            base.AwakeEx(),
            GetService(out bridgeController));
    }

    [CheatGuiCustomContent]
    TordeRel.CheatGui.Cursor ListBridges(TordeRel.CheatGui.Cursor cursor)
    {
        if (bridges == null)
        {
            bridges = FindObjectOfType<Bridges>();
        }

        Rect rect;

        if (SingletonInitializationBehaviour<LevelStateManager>.instance.state != LS.Build)
        {
            rect = cursor.Allocate(CheatGui.buttonHeight);
            GUI.Label(rect, "Not in Build Mode!");
            return cursor;
        }

        foreach (var bridge in bridges.bridges)
        {
            rect = cursor.Allocate(CheatGui.buttonHeight);

            if (GUI.Button(rect, bridge.name))
            {
                BridgeSaveData data;

                if (BridgeSerializer.DeserializeBridge(bridge.bytes, out data))
                {
                    bridgeController.SetBridgeFromSaveData(data);
                }
            }
        }

        return cursor;
    }

    private void Update()
    {
        if (bridges == null && Input.GetKeyDown(KeyCode.B))
            bridges = FindObjectOfType<Bridges>();

        // Each press loads the next bridge. With 3 bridges, presses load 0, 1, 2, 0, and so on.
        if (Input.GetKeyDown(KeyCode.B) && SingletonInitializationBehaviour<LevelStateManager>.instance.state == LS.Build && bridges != null && bridges.bridges.Count() > 0)
        {

            // Resets the index if the list has shrunk since the last press.
            if (bridgeIndex >= bridges.bridges.Count)
            {
                bridgeIndex = 0;
            }

            var bridge = bridges.bridges[bridgeIndex];

            BridgeSaveData data;
            if (BridgeSerializer.DeserializeBridge(bridge.bytes, out data))
            {
                bridgeController.SetBridgeFromSaveData(data);
            }

            // The modulo wraps the index back to 0 after the last bridge.
            bridgeIndex = (bridgeIndex + 1) % bridges.bridges.Count();

        }
    }
}
