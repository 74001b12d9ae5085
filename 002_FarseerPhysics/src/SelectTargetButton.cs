/*
 * A toggle for one bound target. While it is on, it makes that target the selected one in the
 * target manager, both when it is switched on and after each service change. When the level
 * profile changes, a LEVEL target becomes interactable only if it is unlocked.
 */
using TordeRel;
using UnityEngine.UI;

public class SelectTargetButton : CSSelectable
{
    // Services
    private IBinding<TargetInfo> binding;
    private TargetManager manager;
    private TargetProfile levelProfile;


    private Toggle toggle;

    protected override System.Collections.IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            GetService<IBinding<TargetInfo>>(ref this.binding),
            GetService(ref this.manager),
            GetService(ref this.levelProfile));

        // The listeners in OnEnableEx and OnDisableEx use this cast result.
        toggle = selectable as Toggle;
    }

    protected override void OnEnableEx()
    {
        toggle.onValueChanged.AddListener(onToggleChange);

        base.OnEnableEx();
    }

    protected override void OnDisableEx()
    {
        toggle.onValueChanged.RemoveListener(onToggleChange);

        base.OnDisableEx();
    }

    private void onToggleChange(bool on)
    {
        ToggleChanged();
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        if (HasChanged(levelProfile))
        {
            // Only LEVEL targets are affected; other target types keep their interactable state.
            switch (binding.Data.GetTargetType())
            {
                case TargetInfo.TargetType.LEVEL:
                    selectable.interactable = binding.Data.IsTargetUnlocked();
                    break;
            }
        }

        // This runs on every service change, not only when the profile changes, so a toggle that
        // is already on sets its target again.
        ToggleChanged();
    }

    private void ToggleChanged()
    {
        if (toggle.isOn)
        {
            manager.SetSelectedTarget(binding.Data, 0);
        }
    }

    /// <summary>
    /// The body is empty and does not call the base, so selecting this element does nothing.
    /// </summary>
    public override void _OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
    {
    }
}
