/*
 * Picks which ad network component serves each ad category and warms their caches. The inspector
 * Provider fields are resolved to implementation components on this same GameObject.
 * _CreateImplementations registers three fullscreen slots against the same six ad classes, plus
 * more-apps, promotion and two mediation slots. OnImplementationsInitialized resolves the same
 * fields again and, when cacheAllAtInit is set, caches more-apps and fullscreen content.
 */
using UnityEngine;
using TordeRel.AdProvider;

/// <summary>
/// Manages ads for monetization.
/// </summary>
public class GameAdProvider : AdProvider
{
    /// <summary>
    /// A slot left at None resolves to null. With the defaults, fullscreens, more-apps and
    /// promotions all resolve to the same Chartboost component.
    /// </summary>
    public Provider adProvider_Fullscreens = Provider.Chartboost;
    public Provider adProvider_Fullscreens2;
    public Provider adProvider_Fullscreens3;
    public Provider adProvider_MoreApps = Provider.Chartboost;
    public Provider adProvider_Promotions = Provider.Chartboost;
    public Provider adProvider_Mediation1;
    public Provider adProvider_Mediation2;
    public bool cacheAllAtInit = true;

    /// <summary>
    /// Which providers to use.
    /// </summary>
    public enum Provider
    {
        None,
        Chartboost,
        PlayHaven,
        Addapptr,
        AdMob,
        Ogury,
        Vungle,
    }

    /// <summary>
    /// In the editor this returns before anything is registered.
    /// </summary>
    protected override void _CreateImplementations()
    {
        if (Application.isEditor)
        {
            return;
        }

        var fs1 = GetProviderImplementation(adProvider_Fullscreens);
        var fs2 = GetProviderImplementation(adProvider_Fullscreens2);
        var fs3 = GetProviderImplementation(adProvider_Fullscreens3);
        var p = GetProviderImplementation(adProvider_Promotions);
        var ma = GetProviderImplementation(adProvider_MoreApps);

        // Only AddImplementation needed, not the SetImplementation for those with a default value
        AddImplementation(ImplementationClass.Levelstart, fs1);
        AddImplementation(ImplementationClass.Victory_NoThird, fs1);
        AddImplementation(ImplementationClass.Victory_Third, fs1);
        AddImplementation(ImplementationClass.Victory_BuildMode, fs1);
        AddImplementation(ImplementationClass.Defeat, fs1);
        AddImplementation(ImplementationClass.MainMenu, fs1);

        // The second and third fullscreen slots are added to the same six classes after the first.
        // A slot set to None passes null to AddImplementation.
        AddImplementation(ImplementationClass.Levelstart, fs2);
        AddImplementation(ImplementationClass.Victory_NoThird, fs2);
        AddImplementation(ImplementationClass.Victory_Third, fs2);
        AddImplementation(ImplementationClass.Victory_BuildMode, fs2);
        AddImplementation(ImplementationClass.Defeat, fs2);
        AddImplementation(ImplementationClass.MainMenu, fs2);

        AddImplementation(ImplementationClass.Levelstart, fs3);
        AddImplementation(ImplementationClass.Victory_NoThird, fs3);
        AddImplementation(ImplementationClass.Victory_Third, fs3);
        AddImplementation(ImplementationClass.Victory_BuildMode, fs3);
        AddImplementation(ImplementationClass.Defeat, fs3);
        AddImplementation(ImplementationClass.MainMenu, fs3);

        AddImplementation(ImplementationClass.MoreApps, ma);
        AddImplementation(ImplementationClass.Promotion, p);

        AddImplementation(ImplementationClass.Mediation, GetProviderImplementation(adProvider_Mediation1));
        AddImplementation(ImplementationClass.Mediation, GetProviderImplementation(adProvider_Mediation2));
    }

    /// <summary>
    /// The locals from _CreateImplementations are not kept, so the same provider lookups are
    /// repeated here.
    /// </summary>
    protected override void OnImplementationsInitialized()
    {
        var fs1 = GetProviderImplementation(adProvider_Fullscreens);
        var fs2 = GetProviderImplementation(adProvider_Fullscreens2);
        var fs3 = GetProviderImplementation(adProvider_Fullscreens3);
        var p = GetProviderImplementation(adProvider_Promotions);
        var ma = GetProviderImplementation(adProvider_MoreApps);

        if (cacheAllAtInit)
        {
            if (ma != null)
            {
                ma.CacheMoreApps();
            }

            // Only unique implementations equal to a fullscreen or promotion provider get
            // CacheAllFullscreenAds. A mediation-only provider is skipped unless it is the same
            // component as one of those. The count is taken once before the loop, and the list is
            // fetched again on each pass.
            int n = this.GetUniqueImplementations().Count;
            for (int i = 0; i < n; ++i)
            {
                AdProviderImplementationBase impl = this.GetUniqueImplementations()[i];
                if (impl.Equals(fs1) || impl.Equals(fs2) || impl.Equals(fs3) || impl.Equals(p))
                {
                    impl.CacheAllFullscreenAds(false);
                }
            }
        }
    }

    /// <summary>
    /// Chartboost, Ogury and Vungle map to components on this GameObject, and GetComponent gives
    /// null when none is attached. None returns null silently. PlayHaven, Addapptr and AdMob fall
    /// through, log an error and also return null.
    /// </summary>
    private IAdProviderImplementation GetProviderImplementation(Provider provider)
    {
        switch (provider)
        {
            case Provider.None:
                return null;

            case Provider.Chartboost:
                return GetComponent<AdProviderImplementation_Chartboost>();

            case Provider.Ogury:
                return GetComponent<AdProviderImplementation_Ogury>();

            case Provider.Vungle:
                return GetComponent<AdProviderImplementation_Vungle>();
        }

        Debug.LogError("No Implementation for " + provider.ToString());
        return null;
    }

    /// <summary>
    /// Forwards to the static AdProvider.Initialize.
    /// </summary>
    public void Initialize()
    {
        AdProvider.Initialize();
    }
}
