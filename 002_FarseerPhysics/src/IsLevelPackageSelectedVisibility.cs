/*
 * Shows its object only while the selected level package is the one this object is bound to,
 * re-checked on every service change. When no package is selected, it stays hidden.
 */
using System.Collections;
using TordeRel;

public class IsLevelPackageSelectedVisibility : Visibility
{
    [Injected]
    private SelectedLevelPackageBinding selectedLevelPackage;
    [Injected]
    private IBinding<PackageInfo> package;

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            GetService(out selectedLevelPackage),
            GetService(out package)
        );
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        SetVisible(selectedLevelPackage.Data != null && selectedLevelPackage.Data == package.Data);
    }
}
