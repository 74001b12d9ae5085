/*
 * On state entry, finds the target path under the animator. Only if that child has a
 * HighlighterConstant does it set both that component and the child's Highlighter to
 * outlineVisible.
 */
using UnityEngine;

public class StateMachineSetOutlineOnEnter : StateMachineBehaviour
{
	public string target;
	public bool outlineVisible;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Transform child = animator.transform.Find(target);
		if (child != null)
		{
			HighlighterConstant sc = child.GetComponent<HighlighterConstant>();
			if (sc != null)
			{
				sc.enabled = outlineVisible;
				child.GetComponent<HighlightingSystem.Highlighter>().enabled = outlineVisible;
			}
		}
	}
}
