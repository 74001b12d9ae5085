/*
 * On state exit, ends the story on the story manager first and then on the background-scene
 * controller.
 */
using UnityEngine;

public class StateMachineEndStoryOnExit : StateMachineBehaviour
{
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        TordeRel.SingletonInitializationBehaviour<StoryManager>.instance.EndStory();
        TordeRel.SingletonInitializationBehaviour<BackgroundSceneAnimationController>.instance.EndStory();
	}
}
