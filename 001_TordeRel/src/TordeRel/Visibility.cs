/*
 * Subclasses make the decision and call SetVisible. Showing activates the children at once through
 * Initializer.ActivateOnUnlock. Hiding either deactivates them at once or starts Vanish, which
 * waits on each listed behaviour in list order. A later call stops a pending vanish, so a quick
 * hide and then show leaves the children active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeRel.Coroutines.CustomCoroutines;
using UnityEngine;

namespace TordeRel
{
	// Shows or hides the children of its object. Hiding first waits for the listed sync behaviours, so
	// nothing vanishes while they still work. IsVisible is null until a decision is made.
	public abstract class Visibility : InitializationBehaviour
	{
		[Serializable]
		public struct SyncIniResetSruct
		{
			public SyncInitializationBehaviour behaviour;
			public bool resetAndStart;
		}

		public bool invert;
		public List<SyncIniResetSruct> servicesToWaitForBeforeVanishing = new List<SyncIniResetSruct>();

		private CoroutineEx vanishing;

		public bool? IsVisible { get; protected set; }

		protected void SetVisible(bool? visible)
		{
			// Invert flips only a real decision; null stays null.
			if (visible.HasValue && invert)
				visible = !visible.Value;
			if (IsVisible == visible)
				return;
			IsVisible = visible;
			// Stopped so that an earlier hide cannot deactivate the children after a later show.
			if (vanishing != null)
			{
				vanishing.Stop();
				vanishing = null;
			}
			if (visible == true)
				SetChildrenActive(true);
			else if (servicesToWaitForBeforeVanishing.Count == 0)
				SetChildrenActive(false);
			else
				vanishing = StartCoroutine(Vanish());
			SetChanged();
		}

		private IEnumerable Vanish()
		{
			for (int i = 0; i < servicesToWaitForBeforeVanishing.Count; i++)
			{
				var service = servicesToWaitForBeforeVanishing[i];
				// Entries without a behaviour are skipped and do not hold up the hide.
				if (service.behaviour == null)
					continue;
				if (service.resetAndStart)
				{
					service.behaviour.InterruptAndResetSyncronization();
					service.behaviour.StartSyncronization();
				}
				yield return WaitForServiceSync(service.behaviour);
			}
			vanishing = null;
			SetChildrenActive(false);
		}

		private void SetChildrenActive(bool active)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				var child = transform.GetChild(i).gameObject;
				if (active)
					Initializer.ActivateOnUnlock(child);
				else
					child.SetActive(false);
			}
		}
	}
}
