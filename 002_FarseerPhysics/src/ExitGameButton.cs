/*
 * A button that quits the application when clicked.
 */
using TordeRel;

public class ExitGameButton : CSButton
{
    protected override void OnClicked()
    {
        UnityEngine.Application.Quit();
    }
}
