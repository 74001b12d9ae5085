/*
 * Destroys its GameObject at end of frame, either after seconds counted by a Farseer coroutine
 * started in Awake or when the level state resets. DestroyGo skips the call if this component is
 * already destroyed.
 */
using UnityEngine;

namespace TordeRel
{
	public class FarseerDestroyInSeconds : LevelStateListeningInitializationBehaviour
	{
		public float seconds;

		protected override void Awake()
		{
			base.Awake();
			this.StartFarseerCoroutine(this.DestroyInSecondsCoroutine(this.seconds));
		}

		private System.Collections.IEnumerator DestroyInSecondsCoroutine(float seconds)
		{
			yield return new FarseerWaitForSeconds(seconds);
			this.DestroyGo();
			yield break;
		}

		protected override void OnLevelStateReset(LS lastState, LS state)
		{
			base.OnLevelStateReset(lastState, state);
			this.DestroyGo();
		}

		private void DestroyGo()
		{
			if (this != null)
			{
				GlobalEntityInstantiator.DestroyOnEndOfFrame(base.gameObject);
			}
		}
	}
}
