/*
 * A button that switches a LayerManager layer on click, either to a set state or back to the state
 * last pushed on that layer's stack.
 */
namespace TordeRel
{
    using OldFingerGestures;
    using System.Collections;
    using UnityEngine;

    public class LayerButton : CSButton
    {
        [SerializeField]
        private string layer = string.Empty;
        [SerializeField]
        private string state = string.Empty;
        /// <summary>
        /// When true, clicks ignore state and restore the layer from its stack.
        /// </summary>
        public bool getLayerFromStack;
        public bool addOldLayerToStack;
        private LayerManager layerManager;

        protected override IEnumerable AwakeEx()
        {
            yield return WaitAll(base.AwakeEx(), base.GetService<LayerManager>(ref this.layerManager, null, false, true));
        }

        protected override void OnClicked()
        {
            if (base.enabled)
            {
                if (this.getLayerFromStack)
                {
                    this.layerManager.SetFromStack(this.layer);
                }
                else
                {
                    // Pushes the outgoing state first when addOldLayerToStack is set, so a
                    // stack-restoring button can later return to it.
                    this.layerManager.Set(this.layer, this.state, this.addOldLayerToStack, true);
                }
            }
        }
    }
}
