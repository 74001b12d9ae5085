/*
 * Sets this object's Image once, at startup, to the controller sprite and material that
 * ControllerButtonSpriteManager maps to the CSButton service's buttonEvent. Later changes to the
 * button are not picked up.
 */
using UnityEngine;
using TordeRel;
using System.Collections;

public class SetControllerButtonSprite: InitializationBehaviour
{
    protected override IEnumerable AwakeEx()
    {
        CSButton button;
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            this.GetService<CSButton>(out button)
        );

        ControllerButtonSpriteManager.ControllerSpriteAndMaterial sprite = ControllerButtonSpriteManager.GetSprite(button.buttonEvent);

        UnityEngine.UI.Image img = GetComponent<UnityEngine.UI.Image>();
        img.sprite = sprite.sprite;
        img.material = sprite.spriteMaterial;
    }
}
