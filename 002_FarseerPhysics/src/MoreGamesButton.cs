/*
 * Opens a fixed store search page in the system's web browser when the button is clicked.
 */
using UnityEngine;

public class MoreGamesButton : CSButton
{   
    protected override void OnClicked()
    {
        Application.OpenURL("http://store.steampowered.com/search/?publisher=Example%20Publisher#sort_by=_ASC&publisher=Example%20Publisher&page=1");
    }
}
