/*
 * Base for providers that answer injection lookups from their own subtree. While enabled, they sit
 * in Injection's provider list. Each lookup searches this object and its children for the
 * requested type and ignores the transform the request started from. A destroyed, disabled or
 * inactive provider answers null, so Injection moves on to the next provider.
 */
using System;
using UnityEngine;

namespace TordeRel
{
    public abstract class ATopDownServicesProvider : SyncInitializationBehaviour, IServicesProvider
    {
        protected ATopDownServicesProvider() {}

        object IServicesProvider.GetService(Transform current, Type type, string name, Component injectionTarget, bool injectDisabled)
        {
            if (this == null || !enabled || gameObject == null || !gameObject.activeInHierarchy)
                return null;
            if (string.IsNullOrEmpty(name))
            {
                return GetComponentInChildren(type, injectDisabled);
            }
            else
            {
                foreach (var component in GetComponentsInChildren(type, injectDisabled))
                {
                    // Only named lookups skip the requesting component itself; an unnamed lookup
                    // returns the first match found.
                    if (Injection.HasName(component, name) && !object.ReferenceEquals(component, injectionTarget))
                    {
                        return component;
                    }
                }
                return null;
            }
        }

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
    }
}
