/*
 * Connects a UI InputField with a bound Name object in both directions: typed text is written into
 * the Name, and changes of the bound Name are copied into the field. The isChanging flag keeps the
 * field's own edits from being echoed back into it. It also lets controller navigation select and
 * activate the field, and reports pointer enter and exit to registered handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NameInputField : InitializationBehaviour, IControllerSelectable, IPointerEnterHandler, IPointerExitHandler {
	//--------------------------------------------------------------------------------------
    override protected IEnumerable AwakeEx () {
        yield return WaitAll(
			base.AwakeEx(),
			GetService(ref name, forceFetch: true));

		// The InputField is looked up on the same GameObject once the services are ready, and it
		// stays null if none is attached.
		inputField = GetComponent<InputField>();
	}

	//--------------------------------------------------------------------------------------
	public void	Select () {
		// Clearing the selection first makes the later selection of this object count as a change,
		// because the event system ignores setting the object that is already selected. If there
		// is no field, nothing stays selected.
		EventSystem.current.SetSelectedGameObject( null );

		if ( inputField != null ) {
			EventSystem.current.SetSelectedGameObject( this.gameObject );
		}
	}

	//--------------------------------------------------------------------------------------
	public void Press () {
		// Requires inputField to be set, which happens at the end of AwakeEx.
		inputField.ActivateInputField();
	}

    //--------------------------------------------------------------------------------------
    protected override void OnServiceChanged () {
        base.OnServiceChanged();

        // Updates caused by OnValueChange are skipped so the text being typed is not reset. A null
        // name leaves the field's text as it is.
        if (!isChanging && HasChanged(name)) {

            if (name.Data.name != null) {

                inputField.text = name.Data.name;
            }
        }
    }

    //--------------------------------------------------------------------------------------
    public void	OnValueChange (InputField inputField) {

		// The flag covers the write, so any OnServiceChanged raised during it sees isChanging and
		// does not write the text back into the field.
		isChanging = true;
			name.Data.name = inputField.text;
		isChanging = false;
	}
	//--------------------------------------------------------------------------------------
	public void OnPointerEnter (PointerEventData eventData) {

		if (onMousePointerEnterOrLeave != null)
			onMousePointerEnterOrLeave(this, true);
	}

	//--------------------------------------------------------------------------------------
	public void OnPointerExit (PointerEventData eventData) {

		if ( onMousePointerEnterOrLeave != null )
			onMousePointerEnterOrLeave(this, false);
	}

	//--------------------------------------------------------------------------------------
	public void RegisterOnMousePointerEnterOrLeaveEventHandler (Action<IControllerSelectable, bool> handler) {

		// Handlers are combined into the delegate, so a handler added twice is called twice and
		// needs two removals.
		this.onMousePointerEnterOrLeave += handler;
	}

	//--------------------------------------------------------------------------------------
	public void UnRegisterOnMousePointerEnterOrLeaveEventHandler (Action<IControllerSelectable, bool> handler) {

		this.onMousePointerEnterOrLeave -= handler;
	}

	//--------------------------------------------------------------------------------------
	private Action<IControllerSelectable, bool>	onMousePointerEnterOrLeave;

	//--------------------------------------------------------------------------------------
	private IBinding<Name>	name;

	//--------------------------------------------------------------------------------------
	public InputField		inputField;


	//--------------------------------------------------------------------------------------
	private bool			isChanging;

}
