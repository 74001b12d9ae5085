/*
 * Forwards animator events to the background controller singleton to play the named animation.
 */
using UnityEngine;
using TordeRel;

public class OfficeBackgroundAnimator : MonoBehaviour
{
    #region Animator Event-Receivers
    public void Play(string id)
    {
        SingletonInitializationBehaviour<BackgroundSceneAnimationController>.instance.PlayBackgroundAnimation(id);
    }
    #endregion
}
