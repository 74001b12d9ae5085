/*
 * Keeps a UI Selectable's interactable state in step with one flag of the
 * TutorialActionNotificator, chosen by the button field. The state is first applied in AwakeEx
 * once the notificator service has resolved. It is applied again whenever that service reports a
 * change, so tutorial Notify commands enable or disable the button within a frame.
 */
using UnityEngine;
using System.Collections;
using TordeRel;
using UnityEngine.UI;

public class TutorialButtonInteractible : InitializationBehaviour
{
	public uibt button;

	private TutorialActionNotificator tutAction;
	private Selectable selectable;

	/// <summary>
	/// Each member is mapped to one notificator flag in CheckButtonInteractible; inputs such as
	/// zoom or pan have no member here.
	/// </summary>
	public enum uibt
	{
		Retry,
		BuildMode,
		DriveMode,
		SimulateMode,
		Undo,
		Clear,
		MainMenu,
		Wood,
		Steel,
		Cable,
		LoadConstruction,
		SaveConstruction,
		ExitButton,
		Pause,
	}

	protected override IEnumerable AwakeEx ()
	{
		yield return WaitAll (
			base.AwakeEx (),
			GetService (out tutAction));

		// A Selectable must be on the same object; if GetComponent returns null, the next line
		// throws.
		selectable = GetComponent<Selectable> ();

		selectable.interactable = CheckButtonInteractible ();
	}

	protected override void OnServiceChanged()
	{
		// Filters out changes from other services, so only a notificator change re-reads the flag.
		if (HasChanged(tutAction))
		{
			selectable.interactable = CheckButtonInteractible ();
		}
	}

	private bool CheckButtonInteractible()
	{
		switch (button)
		{
			case uibt.Retry:
				return tutAction.retryEnabled;
			case uibt.BuildMode:
				return tutAction.buildModeEnabled;
			case uibt.DriveMode:
				return tutAction.driveModeEnabled;
			case uibt.SimulateMode:
				return tutAction.simulateModeEnabled;
			case uibt.Undo:
				return tutAction.undoEnabled;
			case uibt.Clear:
				return tutAction.clearEnabled;
			case uibt.MainMenu:
				return tutAction.mainMenuEnabled;
			case uibt.LoadConstruction:
				return tutAction.loadConstructionEnabled ;
			case uibt.SaveConstruction:
				return tutAction.saveConstructionEnabled;
			// ExitButton reads exitEnabled, the flag set by the "Exit" command.
			case uibt.ExitButton:
				return tutAction.exitEnabled;
			case uibt.Wood:
				return tutAction.woodEnabled;
			case uibt.Steel:
				return tutAction.steelEnabled;
			case uibt.Cable:
				return tutAction.cableEnabled;
			case uibt.Pause:
				return tutAction.pauseEnabled;

			// Every current enum member has a case, so this is reached only by an out-of-range
			// value, and the button then stays interactable.
			default:
				return true;
		}
	}
		
}
