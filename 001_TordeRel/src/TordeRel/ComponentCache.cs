using UnityEngine;

namespace TordeRel
{
    /// <summary>
    /// Simply a local cache for Components.
    /// </summary>
    [ExecuteInEditMode]
    public class ComponentCache : MonoBehaviour
    {
        /// <summary>
        /// array holding all the components for a specific subtree below this object
        /// </summary>
        [System.NonSerialized]
        public Component [] components;
    }
}
