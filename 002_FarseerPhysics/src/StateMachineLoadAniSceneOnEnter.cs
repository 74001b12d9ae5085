/*
 * On state entry, asks the background-scene controller to load ani scene aniScene, assembling it
 * when assemble is set.
 */
using UnityEngine;

public class StateMachineLoadAniSceneOnEnter : StateMachineBehaviour
{
	public int aniScene;
	public bool assemble;
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        TordeRel.SingletonInitializationBehaviour<BackgroundSceneAnimationController>.instance.LoadAniScene(aniScene, assemble, false);
	}
}
