/*
 * On state entry, gives cameraOffset to the background-scene controller's camera offset and
 * officeOffset to its office offset, camera first.
 */
using UnityEngine;

public class StateMachineOffsetBackgroundSceneOnEnter : StateMachineBehaviour 
{
	public Vector3 cameraOffset;
	public Vector3 officeOffset;


	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        TordeRel.SingletonInitializationBehaviour<BackgroundSceneAnimationController>.instance.OffsetCamera(cameraOffset);
        TordeRel.SingletonInitializationBehaviour<BackgroundSceneAnimationController>.instance.OffsetOffice(officeOffset);
	}
}
