/*
 * Default provider that Injection registers first. It searches the starting transform and then its
 * ancestors, so the nearest matching component wins.
 */
using System;
using UnityEngine;

namespace TordeRel
{
    /// <summary>
    /// bottom-up search
    /// </summary>
    public class BottomUpServicesProvider : IServicesProvider
    {
        public BottomUpServicesProvider() { }

        object IServicesProvider.GetService(Transform current, Type type, string name, Component injectionTarget, bool injectDisabled)
        {
            // Happens for example when Get starts at the parent of a root object.
            if (current == null)
                return null;
            var components = current.GetComponentsInParent(type, injectDisabled);
            if (string.IsNullOrEmpty(name))
            {
                return components.Length == 0 ? null : components[0];
            }
            else
            {
                for (int i = 0; i < components.Length; ++i)
                {
                    var component = components[i];
                    // Matches are walked nearest-first and the requesting component is skipped, so
                    // a named lookup never resolves a component to itself.
                    if (Injection.HasName(component, name) && !object.ReferenceEquals(component, injectionTarget))
                    {
                        return component;
                    }
                }
                return null;
            }
        }

    }
}
