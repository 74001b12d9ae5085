/*
 * Keeps a string state for each named layer defined in the inspector, plus an optional history
 * stack per layer, and reports each state change through LayerChanged and SetChanged. AwakeEx
 * resets every layer to its build start state and builds the name lookup, so Set, GetLayerState
 * and IsSet rely on it having run first. Set either unwinds the layer's stack when the new state
 * is already on it, or pushes the outgoing state when asked. SetFromStack pops the latest state
 * back in and falls back to the empty state.
 */
namespace TordeRel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class LayerManager : SingletonInitializationBehaviour<LayerManager>
    {
        [SerializeField]
        private LayerDefinition[] layerDefinitions;
        /// <summary>
        /// Filled in AwakeEx; ToDictionary throws if two definitions share a name.
        /// </summary>
        private Dictionary<string, LayerDefinition> layerLookUp;
        /// <summary>
        /// AddToStack creates a stack only for a layer that has none yet.
        /// </summary>
        [SerializeField]
        private List<LayerStack> layerStacks = new List<LayerStack>();

        public event LayerChangeListener LayerChanged;

        protected override IEnumerable AwakeEx()
        {
            foreach (LayerDefinition definition in this.layerDefinitions)
            {
                definition.state = definition.buildStartState;
            }
            this.layerLookUp = this.layerDefinitions.ToDictionary<LayerDefinition, string, LayerDefinition>(x => x.name, x => x);
            return base.AwakeEx();
        }

        public void Set(LayerState state, bool oldLayerToStack = false)
        {
            this.Set(state.layer, state.state, oldLayerToStack, true);
        }

        public void Set(string layerName, string state, bool oldLayerToStack = false, bool callChanged = true)
        {
            if (!this.layerLookUp.ContainsKey(layerName))
            {
                Debug.LogWarning("Undefined layer " + StringHelper.Quoted(layerName));
            }
            else
            {
                LayerDefinition layer = this.layerLookUp[layerName];
                // Setting a layer to the state it already has does nothing: no stack change and no
                // events.
                if (layer.state != state)
                {
                    LayerStack stack2 = this.layerStacks.FirstOrDefault<LayerStack>(x => x.layer == layerName);
                    // An empty state means the layer is cleared, so its history is dropped too.
                    if (string.IsNullOrEmpty(state))
                    {
                        this.ClearStack(layer.name);
                    }
                    // If the target is already in the history, everything above it and the entry
                    // itself are popped, as a return. Example: with stack [A, B, C], setting B
                    // pops C and then B, leaving [A]; the state becomes B and oldLayerToStack is
                    // ignored.
                    if ((stack2 != null) && stack2.stack.Contains(state))
                    {
                        while (stack2.Top() != state)
                        {
                            stack2.Pop();
                        }
                        state = stack2.Pop();
                    }
                    else if (oldLayerToStack)
                    {
                        // Otherwise the outgoing state is remembered, even when it is empty.
                        this.AddToStack(layer.name, layer.state);
                    }
                    string oldState = layer.state;
                    layer.state = state;
                    // With callChanged false the state still changes, but no listener is told.
                    if (callChanged)
                    {
                        if (this.LayerChanged != null)
                        {
                            this.LayerChanged(layerName, oldState, state);
                        }
                        base.SetChanged();
                    }
                }
            }
        }

        public string GetLayerState(string layerName)
        {
            if (!this.layerLookUp.ContainsKey(layerName))
            {
                Debug.LogWarning("Undefined layer " + StringHelper.Quoted(layerName));
                return string.Empty;
            }
            return this.layerLookUp[layerName].state;
        }

        /// <summary>
        /// With the default empty state this checks whether the layer is unset.
        /// </summary>
        public bool IsSet(string layerName, string state = "")
        {
            if (!this.layerLookUp.ContainsKey(layerName))
            {
                Debug.LogWarning("Undefined layer " + StringHelper.Quoted(layerName));
            }
            else
            {
                return (this.layerLookUp[layerName].state == state);
            }
            return false;
        }

        private void AddToStack(string layerName, string state)
        {
            LayerStack item = this.layerStacks.FirstOrDefault<LayerStack>(x => x.layer == layerName);
            if (item == null)
            {
                item = new LayerStack(layerName);
                this.layerStacks.Add(item);
            }
            item.Push(state);
        }

        private void ClearStack(string layerName)
        {
            LayerStack stack = this.layerStacks.FirstOrDefault<LayerStack>(x => x.layer == layerName);
            if (stack != null)
            {
                stack.Clear();
            }
        }

        /// <summary>
        /// A missing or empty stack sets the layer to the empty state. The value is popped before
        /// Set runs, so Set unwinds further only if the same state also appears deeper in the
        /// stack.
        /// </summary>
        public void SetFromStack(string layerName)
        {
            LayerStack stack = this.layerStacks.FirstOrDefault<LayerStack>(x => x.layer == layerName);
            if ((stack == null) || (stack.stack.Count == 0))
            {
                this.Set(layerName, string.Empty, false, true);
            }
            else
            {
                this.Set(layerName, stack.Pop(), false, true);
            }
        }

        public bool HasSomethingOnStack(string layerName)
        {
            LayerStack stack = this.layerStacks.FirstOrDefault<LayerStack>(x => x.layer == layerName);
            if ((stack != null) && (stack.stack.Count != 0))
            {
                return true;
            }
            return false;
        }

        public string TopOfStack(string layerName)
        {
            LayerStack stack = this.layerStacks.FirstOrDefault<LayerStack>(x => x.layer == layerName);
            if ((stack == null) || (stack.stack.Count == 0))
            {
                // Null, rather than an empty string, signals that there is no history.
                return null;
            }
            return stack.Top();
        }

        public delegate void LayerChangeListener(string layer, string oldState, string newState);

        [Serializable]
        public class LayerStack
        {
            public List<string> stack = new List<string>();
            public string layer;

            public LayerStack(string layer)
            {
                this.layer = layer;
            }

            /// <summary>
            /// Pop and Top assume a non-empty list; callers check the count, or in Set the target
            /// is known to be present.
            /// </summary>
            public string Pop()
            {
                string str = this.stack[this.stack.Count - 1];
                this.stack.RemoveAt(this.stack.Count - 1);
                return str;
            }

            public string Top()
            {
                return this.stack[this.stack.Count - 1];
            }

            public void Push(string s)
            {
                this.stack.Add(s);
            }

            internal void Clear()
            {
                this.stack.Clear();
            }
        }

        [Serializable]
        private class LayerDefinition
        {
            public string name = string.Empty;
            public string state = string.Empty;
            public string buildStartState = string.Empty;
        }
    }
}
