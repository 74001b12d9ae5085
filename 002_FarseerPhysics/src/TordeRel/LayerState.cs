/*
 * Serializable pair naming a layer and the state it should be in, for LayerManager.
 */
namespace TordeRel
{
    using System;

    [Serializable]
    public class LayerState
    {
        public string layer;
        public string state;

        public LayerState(string layer, string state)
        {
            this.layer = layer;
            this.state = state;
        }
    }
}
