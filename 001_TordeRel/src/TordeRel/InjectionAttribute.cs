/*
 * Resolves dependencies for components through a static registry of global singleton components
 * and service providers, which Get asks in turn. Singletons are tried first, by type and name.
 * Then each provider is asked in registration order, starting with the bottom-up search added by
 * the static constructor and followed by top-down providers as they enable. The first non-null
 * answer is returned, or null if none has one. HasName decides what a name matches, for singletons
 * and providers alike.
 */
using System;
using UnityEngine;

namespace TordeRel
{
    [AttributeUsage(AttributeTargets.Field,Inherited=false,AllowMultiple = false)]
    public class InjectedAttribute : Attribute
    {
    }

    public static class Injection
    {
        public const bool Previewing = false;

        /// <summary>
        /// Order matters because earlier providers win: the ancestor search, added first, runs
        /// before any top-down provider.
        /// </summary>
        static readonly System.Collections.Generic.List<IServicesProvider> serviceProviders = new System.Collections.Generic.List<IServicesProvider>();
        static readonly System.Collections.Generic.List<Component> singletons = new System.Collections.Generic.List<Component>();

        static Injection()
        {
            serviceProviders = new System.Collections.Generic.List<IServicesProvider>();
            AddProvider(new BottomUpServicesProvider());
        }

        public static void AddProvider(IServicesProvider provider)
        {
            // Compares by reference, so adding the same provider twice leaves one entry in its
            // original position.
            for (int i=0;i<serviceProviders.Count;++i)
            {
                if (object.ReferenceEquals(serviceProviders[i], provider))
                    return;
            }
            serviceProviders.Add(provider);
        }

        public static void RemoveProvider(IServicesProvider provider)
        {
            serviceProviders.Remove(provider);
        }

        public static void AddSingleton(Component singletonService)
        {
            var targetType = singletonService.GetType();
            // Allows one singleton per exact runtime type; a second is rejected with an error that
            // pings the first one's GameObject. A subclass and its base are different types, so
            // both can register.
            for (int i = 0; i < singletons.Count; ++i)
            {
                var otherService = singletons[i];
                var otherType = otherService.GetType();
                if (otherType == targetType)
                {
                    var otherGameObject = otherService.gameObject;
                    Debug.LogError("There is already a singleton service of type " + targetType + " on " + otherGameObject.name, otherGameObject);
                    return;
                }
            }
            singletons.Add(singletonService);
        }

        public static void RemoveSingleton(Component singletonService)
        {
            singletons.Remove(singletonService);
        }

        public static void Get<T>(out T service, Component baseComponent, string name = null, bool startAtParent = false)
        {
            service = Get<T>(baseComponent, name, startAtParent);
        }

        public static T Get<T>(Component baseComponent, string name = null, bool startAtParent = false)
        {
            return (T)Get(baseComponent, typeof(T), name, startAtParent);
        }

        public static object Get(Component baseComponent, Type type, string name = null, bool startAtParent = false)
        {
            var current = baseComponent.transform;
            // With no parent, the bottom-up search gets null and finds nothing, while top-down
            // providers ignore the transform anyway.
            if (startAtParent)
                current = current.parent;

            var result = SearchUpwardsInHierarchy(current, type, name, baseComponent);
            return result;
        }

        static object SearchUpwardsInHierarchy(Transform transform, Type type, string name, Component injectionTarget)
        {
            try
            {
                // check global singletons
                for (int i = 0; i < singletons.Count; ++i)
                {
                    var singletonService = singletons[i];
                    // A singleton is returned when WinRT.WinRTHelper.IsAssignableFrom accepts the
                    // requested type for its runtime type and its name matches; the first
                    // registered match wins.
                    if (WinRT.WinRTHelper.IsAssignableFrom(type, singletonService.GetType()) && HasName(singletonService, name))
                    {
                        return singletonService;
                    }
                }
            }
            finally
            { }

            try
            {
                var current = transform;
                for (int i = 0; i < serviceProviders.Count; ++i)
                {
                    var serviceProvider = serviceProviders[i];
                    if (serviceProvider != null)
                    {
                        // injectDisabled is true here, so provider searches include components on
                        // inactive GameObjects.
                        var service = serviceProvider.GetService(current, type, name, injectionTarget, injectDisabled: true);
                        if (service != null)
                            return service;
                    }
                    else
                    {
                        // Null providers are pruned while iterating; stepping i back keeps the
                        // next entry from being skipped.
                        serviceProviders.RemoveAt(i);
                        --i;
                    }
                }
                return null;
            }
            finally
            {
            }
        }
        
        public static bool HasName(object service, string name)
        {
            // An empty or null name matches anything. An IServiceName compares InjectName, and a
            // Component compares its GameObject's name. A destroyed Component, which Unity's ==
            // reports as null, and any other object also match. Example: HasName(audio, "Music")
            // is true only if audio's GameObject is named Music, unless audio implements
            // IServiceName.
            if (string.IsNullOrEmpty(name))
            {
                return true;
            }
            if (service is IServiceName)
            {
                return (service as IServiceName).InjectName == name;
            }
            if (service is Component)
            {
                var component = service as Component;
                if (component == null)
                {
                    return true;
                }
                return component.gameObject.name == name;
            }
            return true;
        }
    }

    public abstract class InjectionNameSelector
    {
        /// <summary>
        /// Subclasses declare the types they handle through this constructor and return a name per
        /// instance from GetName.
        /// </summary>
        protected InjectionNameSelector(params Type [] supportedTypes)
        {
            SupportedTypes = supportedTypes;
        }

        public Type[] SupportedTypes { get; private set; }

        public abstract string GetName(object instance);
    }
}
