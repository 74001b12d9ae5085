/*
 * Plays the Ui_mouse_over sound through AudioController whenever an animator enters a state that
 * carries this behaviour.
 */
using UnityEngine;

public class AnimatorPlaySound : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        AudioController.Play("Ui_mouse_over");        
    }
}
