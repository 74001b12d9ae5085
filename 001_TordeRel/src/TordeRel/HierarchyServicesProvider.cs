/*
 * Top-down provider with nothing of its own to synchronize: its Sync yields nothing and ends at
 * once.
 */
using System.Collections;
using UnityEngine;

namespace TordeRel
{
    /// <summary>
    /// default top-down search
    /// </summary>
    public class HierarchyServicesProvider : ATopDownServicesProvider
    {
        /// <summary>
        /// Registers at construction as well as on enable. AddProvider ignores a provider already
        /// in the list, so the repeated adds here and in the base class keep a single entry.
        /// </summary>
        public HierarchyServicesProvider() { Injection.AddProvider(this); }

        protected override void OnEnableEx()
        {
            base.OnEnableEx();
            Injection.AddProvider(this);
        }

        protected override void OnDisableEx()
        {
            base.OnDisableEx();
            Injection.RemoveProvider(this);
        }

        protected override void OnDestroyEx()
        {
            base.OnDestroyEx();
            Injection.RemoveProvider(this);
        }

        protected override IEnumerable Sync(TordeRel.Coroutines.CustomCoroutines.SyncMode mode)
        {
            yield break;
        }
    }
}
