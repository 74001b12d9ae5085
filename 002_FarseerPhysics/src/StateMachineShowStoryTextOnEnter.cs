/*
 * On state entry, forwards lokaId, answers, formatType and delayStart to the background-scene
 * controller's ShowText.
 */
using UnityEngine;

public class StateMachineShowStoryTextOnEnter : StateMachineBehaviour 
{
	public StoryDialog.StoryDialofFormatType formatType;
	public string lokaId;
	public string[] answers;
	public float delayStart;


	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        TordeRel.SingletonInitializationBehaviour<BackgroundSceneAnimationController>.instance.ShowText(this.lokaId, this.answers, this.formatType, this.delayStart);
	}
}
