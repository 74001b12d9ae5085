/*
 * Forces its element visible every frame, overriding any earlier hide.
 */
using TordeRel;

public class MoreGamesButtonVisibility : Visibility
{
    private void Update()
    {
        SetVisible(true);
    }
}
