/*
 * A derived provider fills the per-class lists by overriding _CreateImplementations and calling
 * AddImplementation. Initialize runs that once, calls Init on each distinct component
 * implementation, marks the provider initialized and then calls OnImplementationsInitialized. The
 * static show and banner calls look up the list for a class through the registered instance. They
 * get an empty list, and so do nothing, while there is no instance or it is disabled or not yet
 * initialized. Fullscreen ads and promotions stop at the first implementation that shows one,
 * while banner calls go to every Mediation implementation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TordeRel.AdProvider
{
	// Routes ad requests to the provider implementations registered per implementation class; the
	// implementations of one class are tried in the order they were added.
	public class AdProvider : SingletonMonoBehaviour<AdProvider>
	{
		public enum ImplementationClass
		{
			Levelstart,
			Victory_NoThird,
			Victory_Third,
			Victory_BuildMode,
			Defeat,
			MainMenu,
			MoreApps,
			Promotion,
			Mediation
		}

		public class InAppPurchase
		{
		}

		public enum InAppPurchaseState
		{
			Started,
			Succeeded,
			Failed
		}

		public bool disabled;

		private readonly Dictionary<ImplementationClass, List<IAdProviderImplementation>> _implementations = new Dictionary<ImplementationClass, List<IAdProviderImplementation>>();
		private readonly List<AdProviderImplementationBase> _uniqueImplementations = new List<AdProviderImplementationBase>();

		private bool _initialized;

		public static bool isInitialized
		{
			get
			{
				AdProvider provider = DoesInstanceExist();
				return provider != null && provider._initialized;
			}
		}

		// Initializes itself at its start unless it is disabled; whoever enables a disabled provider initializes it.
		protected virtual void Start()
		{
			Initialize();
		}

		public static void Initialize()
		{
			AdProvider provider = DoesInstanceExist();
			// The isInitialized check makes a second call a no-op, so implementations are created
			// and initialized only once.
			if (provider == null || provider.disabled || isInitialized)
			{
				return;
			}

			provider._CreateImplementations();
			foreach (AdProviderImplementationBase implementation in provider._uniqueImplementations)
			{
				implementation.Init();
			}
			provider._initialized = true;
			provider.OnImplementationsInitialized();
		}

		protected virtual void _CreateImplementations()
		{
		}

		protected virtual void OnImplementationsInitialized()
		{
		}

		// A null implementation leaves the slot empty.
		protected void AddImplementation(ImplementationClass implementationClass, IAdProviderImplementation implementation)
		{
			if (implementation == null)
			{
				return;
			}
			List<IAdProviderImplementation> list;
			if (!_implementations.TryGetValue(implementationClass, out list))
			{
				// An implementation can be added under several classes, and the unique list keeps
				// each component once so Initialize calls its Init a single time. Implementations
				// that are not AdProviderImplementationBase components stay out of that list and
				// get no Init.
				_implementations[implementationClass] = list = new List<IAdProviderImplementation>();
			}
			list.Add(implementation);
			AdProviderImplementationBase component = implementation as AdProviderImplementationBase;
			if (component != null && !_uniqueImplementations.Contains(component))
			{
				_uniqueImplementations.Add(component);
			}
		}

		/// <summary>
		/// Returns the provider's own list, so changes to it change what the provider holds.
		/// </summary>
		public List<AdProviderImplementationBase> GetUniqueImplementations()
		{
			return _uniqueImplementations;
		}

		private static List<IAdProviderImplementation> GetImplementations(ImplementationClass implementationClass)
		{
			AdProvider provider = DoesInstanceExist();
			List<IAdProviderImplementation> list;
			if (provider == null || provider.disabled || !isInitialized || !provider._implementations.TryGetValue(implementationClass, out list))
			{
				return new List<IAdProviderImplementation>();
			}
			return list;
		}

		/// <summary>
		/// Every location other than the three listed uses the Levelstart implementations.
		/// </summary>
		private static ImplementationClass GetImplementationClass(AdLocation location)
		{
			switch (location)
			{
				case AdLocation.GameStart:
					return ImplementationClass.MainMenu;
				case AdLocation.LevelFinished:
					return ImplementationClass.Victory_NoThird;
				case AdLocation.Custom1:
					return ImplementationClass.Victory_BuildMode;
				default:
					return ImplementationClass.Levelstart;
			}
		}

		private static void Show(ImplementationClass implementationClass, AdLocation location, AdType type)
		{
			foreach (IAdProviderImplementation implementation in GetImplementations(implementationClass))
			{
				// The cache check comes first, so an implementation is asked to show only when it
				// reports an ad ready. A false return from ShowFullscreenAd moves on to the next
				// implementation.
				if (implementation.HasCachedFullscreenAd(location) && implementation.ShowFullscreenAd(location, type))
				{
					return;
				}
			}
			Debug.Log("No " + type + " shown at " + location);
		}

		public static void ShowFullscreenAd(AdLocation location)
		{
			Show(GetImplementationClass(location), location, AdType.FullscreenAd);
		}

		public static void ShowPromotion(AdLocation location)
		{
			Show(ImplementationClass.Promotion, location, AdType.Promotion);
		}

		public static void ShowBanner()
		{
			foreach (IAdProviderImplementation implementation in GetImplementations(ImplementationClass.Mediation))
			{
				implementation.ShowBanner();
			}
		}

		public static void HideBanner()
		{
			foreach (IAdProviderImplementation implementation in GetImplementations(ImplementationClass.Mediation))
			{
				implementation.HideBanner();
			}
		}

		public static void ShowOfferwall()
		{
			foreach (IAdProviderImplementation implementation in GetImplementations(ImplementationClass.Mediation))
			{
				if (implementation.IsOfferwallAvailable())
				{
					implementation.ShowOfferwall();
					return;
				}
			}
		}
	}
}
