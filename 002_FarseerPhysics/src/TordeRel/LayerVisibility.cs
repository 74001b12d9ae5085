/*
 * Sets its visibility from LayerManager state. It is visible when any entry in layersOR matches,
 * and the check runs on enable and whenever a service reports a change.
 */
namespace TordeRel
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class LayerVisibility : Visibility
    {
        [SerializeField]
        private List<LayerState> layersOR = new List<LayerState> { new LayerState(string.Empty, autoState) };
        private const string autoState = "Auto";
        private const string notNullState = "NotNull";
        private LayerManager layerManager;

        protected override IEnumerable AwakeEx()
        {
            this.layersOR.ForEach(delegate (LayerState x) {
                if (x.state == autoState)
                {
                    x.state = base.gameObject.name;
                }
            });
            yield return WaitAll(base.AwakeEx(), base.GetService<LayerManager>(ref this.layerManager, null, false, true));
        }

        protected override void OnEnableEx()
        {
            // IsVisible is cleared before the base enable logic, and the value is recomputed just
            // after.
            base.IsVisible = null;
            base.OnEnableEx();
            this.CheckNewVisibility();
        }

        protected override void OnServiceChanged()
        {
            base.OnServiceChanged();
            this.CheckNewVisibility();
        }

        private void CheckNewVisibility()
        {
            bool newVisVal = false;
            this.layersOR.ForEach(delegate (LayerState x) {
                // Once one entry matches, the rest are skipped; NotNull entries match any
                // non-empty layer state.
                if (!newVisVal)
                {
                    // checks if this visibility is active
                    newVisVal = x.state == notNullState ? !layerManager.IsSet(x.layer) : layerManager.IsSet(x.layer, x.state);
                }
            });

            SetVisible(newVisVal);
        }
    }
}
