/*
 * On state entry, sets a float animator parameter to a random value between min and max, both
 * inclusive for the float Random.Range.
 */
using UnityEngine;

public class StateMachineRandomFloatSetter : StateMachineBehaviour
{
    public string parameterName;
    public float min;
    public float max;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetFloat(parameterName, Random.Range(min, max));
    }
}
