/*
 * Keeps this object's Image showing the controller sprite and material for the
 * DeleteSavegameButton's currently selected button event.
 */
using UnityEngine;
using UnityEngine.UI;
using TordeRel;
using System.Collections;

public class SetControllerButtonSpriteDeletePattern: InitializationBehaviour
{
    private DeleteSavegameButton deleteSavegameButton;

    private Image img;

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            this.GetService(out deleteSavegameButton)
        );

        img = GetComponent<Image>();
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        // Re-read on every service change, so the icon follows whichever button event the delete
        // button has selected at that moment.
        ControllerButtonSpriteManager.ControllerSpriteAndMaterial sprite = ControllerButtonSpriteManager.GetSprite(deleteSavegameButton.selectedButtonEvent);
        img.sprite = sprite.sprite;
        img.material = sprite.spriteMaterial;
    }
}
