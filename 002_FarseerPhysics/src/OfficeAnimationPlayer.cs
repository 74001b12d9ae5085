/*
 * Drives the Animator found on the object named "Office". Start caches it and fills aniStates with
 * the names of its clips. Play stops the "Animations" audio category, restarts a state, clears
 * effects and sets IsAssembled. Assemble loads ani scene 4.
 */
using UnityEngine;

public class OfficeAnimationPlayer : MonoBehaviour
{
	private Animator officeAnimator;
	public string[] aniStates;

	// Use this for initialization
	private void Start ()
	{
		if (Application.isEditor)
		{
			// In the editor, keeps the game running while the window is out of focus.
			Application.runInBackground = true;
		}
		
		officeAnimator = GameObject.Find("Office").GetComponent<Animator>();
	
		aniStates = new string[officeAnimator.runtimeAnimatorController.animationClips.Length];

		for (int i = 0; i < aniStates.Length; i++)
		{
			aniStates[i] = officeAnimator.runtimeAnimatorController.animationClips[i].name;
		}
	}

	public void Play(string id)
	{
		AudioController.StopCategory("Animations");
		// Layer -1 and normalized time 0 restart the state from its beginning, even if it is
		// already playing.
		officeAnimator.Play(id, -1, 0.0f);
		officeAnimator.GetComponent<OfficeAnimator>().DestroyAllFx();
		officeAnimator.SetBool("IsAssembled", true);
	}

	public void Assemble()
	{
        TordeRel.SingletonInitializationBehaviour<BackgroundSceneAnimationController>.instance.LoadAniScene(4, true, false);
	}
}
