/*
 * Plays the enter sound when the parent creates a clone and the leave sound when it removes one.
 * Both play at the portal's position, and only while the level is in the Drive state.
 */
using UnityEngine;

public class Portal2DEntitySounds : MonoBehaviour
{
	public string portalEnterSound = "TruckPortalEnter";
	public string portalLeaveSound = "TruckPortalExit";

	private Portal2DEntityParent entityParent;
	private LevelStateManager levelStateManager;

	private void OnEnable()
	{
		// The parent and level manager are looked up again on every enable.
		entityParent = GetComponentInParent<Portal2DEntityParent>();
		levelStateManager = LevelStateManager.instance;

		entityParent.OnCloneCreated += EntityParent_OnCloneCreated;
		entityParent.OnCloneDeactivated += EntityParent_OnCloneDeactivated;
	}

	private void OnDisable()
	{
		entityParent.OnCloneCreated -= EntityParent_OnCloneCreated;
		entityParent.OnCloneDeactivated -= EntityParent_OnCloneDeactivated;
	}

	private void EntityParent_OnCloneCreated(Portal2D obj)
	{
		if (levelStateManager.state == LS.Drive)
		{
			AudioController.Play(portalEnterSound, obj.transform.position, null);
		}
	}

	private void EntityParent_OnCloneDeactivated(Portal2D obj)
	{
		// Without a portal there is no position, so no leave sound plays.
		if (obj == null)
		{
			return;
		}

		if (levelStateManager.state == LS.Drive)
		{
			AudioController.Play(portalLeaveSound, obj.transform.position, null);
		}
	}
}
