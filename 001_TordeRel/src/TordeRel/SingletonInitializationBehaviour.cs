/*
 * Gives each subclass T a static instance. Awake stores the object itself; otherwise the first
 * access asks UnitySingleton<T> for one and caches it.
 */
using TordeRel.Coroutines.CustomCoroutines;
using UnityEngine;

namespace TordeRel
{
    public class SingletonInitializationBehaviour<T> : InitializationBehaviour where T : InitializationBehaviour
    {
        private static T _instance;

        /// <summary>Returns instance and returns null only if nothing was registered, do not abuse this getter</summary>
        public static T instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = UnitySingleton<T>.GetSingleton(true, false, true);
                }
                return _instance;
            }
        }

        protected override bool isSingleton
        {
            get
            {
                return true;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // If the subclass is not T, the cast yields null and instance falls back to the
            // UnitySingleton lookup.
            _instance = this as T;
        }

        /// <summary>
        /// Uses different lookup flags than instance; a found object is cached for later calls.
        /// </summary>
        public static bool DoesSingletonInstanceExist()
        {
            if (_instance != null)
                return true;
            _instance = UnitySingleton<T>.GetSingleton(false, false, false);
            return _instance != null;
        }
    }
}
