/*
 * Keeps a list of every camera found at Awake and after each active scene change. It adds a cheat
 * GUI section with one button per camera that toggles that camera's enabled flag.
 */
using TordeRel.CheatGui;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Cursor = TordeRel.CheatGui.Cursor;

public class disablecamera : MonoBehaviour {

    List<Camera> cams = new List<Camera>();

    void Awake() {
        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
        SceneChanged();
    }

    private void SceneManager_activeSceneChanged(Scene arg0, Scene arg1) {
        SceneChanged();
    }

    private void SceneChanged() {
        cams = FindObjectsOfType<Camera>().ToList();
    }

    [CheatGuiCustomContent]
    private Cursor DrawCameraButtons(Cursor cursor, bool isRenderingPass) {
        // Each camera takes its own line from the cursor, and the advanced cursor is returned.
        foreach (var cam in cams) {
            Rect line = cursor.Allocate(CheatGui.lineHeight);
            if (GUI.Button(line, cam.name, CheatGui.buttonStyle)) {
                cam.enabled = !cam.enabled;
            }
        }
        return cursor;
    }
}
