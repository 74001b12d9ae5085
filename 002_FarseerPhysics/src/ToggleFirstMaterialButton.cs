/*
 * Moves the selection through a list of material toggles on gamepad up and down presses, skipping
 * toggles that are not selectable and wrapping at both ends. It subscribes to the input button
 * events while enabled. On enable, if no selectable toggle is on and a level is bound, it selects
 * the toggle for the level's first material. curToggle records the last toggle this class switched
 * on and is where navigation starts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TordeRel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ToggleFirstMaterialButton : LevelStateListeningInitializationBehaviour
{
    private IBinding<LevelTargetInfo> selectedLevelBinding;

    /// <summary>
    /// Navigation order follows this list; each toggle needs a MaterialBinding on itself or a
    /// parent for SelectFirstToggle to match it.
    /// </summary>
    [SerializeField]
    private List<Toggle> toggles;

    private Toggle curToggle;
    private IngameInputActions ingameInputActions;

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            this.GetService(out selectedLevelBinding),
            this.GetService(out ingameInputActions));
    }

    protected override void OnEnableEx()
    {
        base.OnEnableEx();

        this.ingameInputActions.OnButtonEvent += IngameInputActions_OnButtonEvent;

        // The null check keeps SelectFirstToggle from reading materials of a missing level.
        if (!this.toggles.Exists((x) => SelectableExtension.IsSelectable(x) && x.isOn))
        {
            if (this.selectedLevelBinding.Data != null)
            {
                this.SelectFirstToggle();
            }
        }
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();

        this.ingameInputActions.OnButtonEvent -= IngameInputActions_OnButtonEvent;
    }

    private void IngameInputActions_OnButtonEvent(int gamePadId, PortalInputActions.ButtonEvent button, CalraFen.ButtonPressState state)
    {
        if (state == CalraFen.ButtonPressState.Pressed)
        {
            switch (button)
            {
                case PortalInputActions.ButtonEvent.UP:
                    {
                        // With nothing valid tracked, fall back to the first material's toggle; if
                        // that also fails, the press is ignored.
                        if (this.curToggle == null || !this.curToggle.IsSelectable())
                        {
                            this.SelectFirstToggle();
                        }

                        if (this.curToggle == null || !this.curToggle.IsSelectable())
                            return;

                        int curIndex = this.toggles.IndexOf(this.curToggle);

                        // After Count-1 misses, the last candidate is curToggle itself, which
                        // SelectToggle ignores, so the selection stays put.
                        for (int i = 0; i < this.toggles.Count; i++)
                        {
                            // Steps backwards, adding Count before the modulo to keep it
                            // non-negative: with 4 toggles and curIndex 0, i=0 gives (0-0-1+4)%4 =
                            // 3, the last toggle.
                            int nextIndex = ((curIndex - i - 1) + this.toggles.Count) % this.toggles.Count;

                            if (this.toggles[nextIndex].IsSelectable())
                            {
                                this.SelectToggle(this.toggles[nextIndex]);
                                break;
                            }
                        }
                    } break;
                case PortalInputActions.ButtonEvent.DOWN:
                    {
                        if (this.curToggle == null || !this.curToggle.IsSelectable())
                        {
                            this.SelectFirstToggle();
                        }

                        if (this.curToggle == null || !this.curToggle.IsSelectable())
                            return;

                        int curIndex = this.toggles.IndexOf(this.curToggle);

                        for (int i = 0; i < this.toggles.Count; i++)
                        {
                            // Forward step with wraparound: with 4 toggles and curIndex 3, i=0
                            // gives (3+0+1)%4 = 0.
                            int nextIndex = (curIndex + i + 1) % this.toggles.Count;

                            if (this.toggles[nextIndex].IsSelectable())
                            {
                                this.SelectToggle(this.toggles[nextIndex]);
                                break;
                            }
                        }
                    } break;
            }
        }
    }

    /// <summary>
    /// Picks the toggle for the level's first listed material; NONE becomes Cable.
    /// </summary>
    private void SelectFirstToggle()
    {
        // Index 0 requires the level to list at least one material.
        BridgeLinkType materialToSelect = this.selectedLevelBinding.Data.availableBridgeLinkMaterials[0];

        if (materialToSelect == BridgeLinkType.NONE)
            materialToSelect = BridgeLinkType.Cable;

        // Matches the first MaterialBinding found on the toggle or its parents, inactive ones
        // included; no match gives null, which SelectToggle ignores.
        Toggle t = toggles.FirstOrDefault(x => x.GetComponentsInParent<MaterialBinding>(true)[0].material == materialToSelect);

        this.SelectToggle(t);
    }

    private void SelectToggle(Toggle toggle)
    {
        // Skips null, already-on or already-current toggles, so curToggle only changes when a
        // different toggle is actually switched on.
        if (toggle != null && !toggle.isOn && toggle != this.curToggle)
        {
            this.curToggle = toggle;

            EventSystem.current.SetSelectedGameObject(null);

            toggle.Select();
            toggle.isOn = true;
        }
    }
}
