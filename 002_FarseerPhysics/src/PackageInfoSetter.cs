/*
 * Supplies the text of a UI label from a bound PackageInfo. It waits for the Localizer service
 * before any text is produced.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using TordeRel;

public class PackageInfoSetter: UIText<IBinding<PackageInfo>>
{
    public enum PackageInfoToSet
    {
        TITLE
    }

    public PackageInfoToSet toSet;

    private Localizer localizer;

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            this.GetService(out localizer)
        );
    }

    protected override string GetText(IBinding<PackageInfo> service)
    {
        switch (toSet)
        {
            case PackageInfoToSet.TITLE:
                // The package name is used as a localization key rather than being shown directly.
                return localizer.Text(service.Data.name);
            default:
                break;
        }
        // Any enum value without a case yields an empty label.
        return string.Empty;
    }
}
