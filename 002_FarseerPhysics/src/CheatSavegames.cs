/*
 * Offers one cheat GUI button per assigned savegame asset. Clicking one stores that asset's bytes
 * as the profile to load and restarts by destroying every GameObject and reloading the first
 * scene.
 */
using TordeRel;
using TordeRel.CheatGui;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Cursor = TordeRel.CheatGui.Cursor;
public class CheatSavegames : InitializationBehaviour
{
    #region Fields

    [SerializeField]
    private List<TextAsset> savegames = new List<TextAsset>();

    #endregion

    #region Cheat Methods

    [CheatGuiCustomContent]
    Cursor DrawSavegameButtons(Cursor cursor, bool isRenderingPass)
    {
        // Null entries are skipped and take up no space in the layout.
        for (int i = 0; i < savegames.Count; i++)
        {
            TextAsset savegame = savegames[i];
            if (savegame != null)
            {
                Rect rect = cursor.Allocate(CheatGui.lineHeight);
                if (isRenderingPass && GUI.Button(rect, savegame.name, CheatGui.buttonStyle))
                {
                    Profile.profileToLoadOnRestart = savegame.bytes;
                    Restart();
                }

                // Space is allocated on every pass, but the button is drawn and checked only on
                // the rendering pass, so the layout matches in both.
                cursor.Allocate(5); // spacing
            }
        }
        return cursor;
    }
    #endregion

    #region Private Methods
    void Restart()
    {
        // destroy all gamelogic
        foreach (var gameObject in FindObjectsOfType<GameObject>())
        {
            Destroy(gameObject);
        }

        // and load the level
        SceneManager.LoadScene(0);
    }
    #endregion
}
