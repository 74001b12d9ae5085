/*
 * Keyboard test harness that switches the background-scene controller between menu layer
 * configurations. AwakeEx waits for base initialization and for the controller service before
 * Update can use it. Alpha1 toggles between layers 0 and 1 and Alpha2 between layers 2 and 3, so
 * menuLayers needs at least four entries.
 */
using UnityEngine;
using System.Collections;

public class AniSceneTestLoader : TordeRel.InitializationBehaviour
{
	private BackgroundSceneAnimationController aniController;
	public BackgroundSceneAnimationConfiguration[] menuLayers;
	private int menuIndex;
	
	protected override IEnumerable AwakeEx()
	{
		yield return TordeRel.InitializationBehaviour.WaitAll(base.AwakeEx(), GetService<BackgroundSceneAnimationController>(ref aniController));
		
		// -1 matches no layer, so the first Alpha1 press loads layer 0 and the first Alpha2 press
		// loads layer 2.
		menuIndex = -1;
	}
	
	
	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.Alpha1))
		{
			// Pressing the same key again flips to the other layer of its pair, e.g. 0 then 1 then
			// 0.
			if(this.menuIndex != 0)
			{
				this.menuIndex = 0;
				this.aniController.LoadMenuState(this.menuLayers[this.menuIndex]);
			}
			else
			{
				this.menuIndex = 1;
				this.aniController.LoadMenuState(this.menuLayers[this.menuIndex]);
			}
		}

		if(Input.GetKeyDown(KeyCode.Alpha2))
		{
			if(this.menuIndex != 2)
            {
                this.menuIndex = 2;
                this.aniController.LoadMenuState(this.menuLayers[this.menuIndex]);
            }
			else
            {
                this.menuIndex = 3;
                this.aniController.LoadMenuState(this.menuLayers[this.menuIndex]);
            }
		}

	}
}
