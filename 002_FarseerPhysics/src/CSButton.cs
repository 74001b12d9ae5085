/*
 * Abstract base for UI buttons whose OnClicked runs on a Unity Button click and, optionally, on a
 * matching gamepad button event. Both listeners are attached in OnEnableEx and removed in
 * OnDisableEx, so they fire only while the component is enabled. Gamepad presses go through
 * _OnClicked, which ignores them while an attached Button is not interactable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TordeRel;

public abstract class CSButton : InitializationBehaviour
{
    protected Button button;

    [Injected]
    public PortalInputActions inputActions;

    public bool listenOnButtonEvent = false;
    public PortalInputActions.ButtonEvent buttonEvent;

    abstract protected void OnClicked();

    protected override IEnumerable AwakeEx()
    {
        button = GetComponent<Button>();
        yield return WaitAll(base.AwakeEx());

        // The service is fetched only when gamepad listening is wanted and nothing was injected,
        // so an injected instance takes precedence.
        if (listenOnButtonEvent && inputActions == null)
            yield return GetService(ref inputActions); 
    }

    protected override void OnEnableEx()
    {
        base.OnEnableEx();

        if (button != null)
            button.onClick.AddListener(OnClicked);

        if (inputActions != null)
            inputActions.OnButtonEvent += InputActions_OnButtonEvent;
    }

    protected override void OnDisableEx()
    {
        if (button != null)
            button.onClick.RemoveListener(OnClicked);

        if (inputActions != null)
            inputActions.OnButtonEvent -= InputActions_OnButtonEvent;

        base.OnDisableEx();
    }

    void InputActions_OnButtonEvent(int gamePadId, PortalInputActions.ButtonEvent bt, CalraFen.ButtonPressState state)
    {
        if (!listenOnButtonEvent)
            return;

        // Only the Pressed state counts, so one press clicks once.
        if (bt == buttonEvent && state == CalraFen.ButtonPressState.Pressed)
        {
            _OnClicked();
        }
    }

    void _OnClicked()
    {
        if (button == null || button.interactable)
            OnClicked();
    }
}
