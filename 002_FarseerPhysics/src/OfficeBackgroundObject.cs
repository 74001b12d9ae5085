/*
 * Registers this object's Animator with the BackgroundSceneAnimationController singleton, followed
 * by one registration for each listed playable state. Awake first obtains the Animator, then
 * yields a frame at a time until the singleton exists, because registration needs its instance. An
 * empty state list registers the Animator only.
 */
using System.Collections;
using UnityEngine;
using TordeRel;

public class OfficeBackgroundObject : InitializationBehaviour
{
    public string[] playableAniStates;
    private Animator animator;
    private BackgroundSceneAnimationController aniController;

    #region initialization

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(ref animator));
        while (!SingletonInitializationBehaviour<BackgroundSceneAnimationController>.DoesSingletonInstanceExist())
        {
            yield return null;
        }
        SingletonInitializationBehaviour<BackgroundSceneAnimationController>.instance.RegisterBackgroundObject(animator);
        for (int i = 0; i < playableAniStates.Length; ++i)
        {
            SingletonInitializationBehaviour<BackgroundSceneAnimationController>.instance.RegisterBackgroundAnimation(animator, playableAniStates[i]);
        }
    }
    #endregion
}
