using TordeRel;

// Root binding holding the level package selected in the menu.
public class SelectedLevelPackageBinding : RootBinding<PackageInfo>
{
}
