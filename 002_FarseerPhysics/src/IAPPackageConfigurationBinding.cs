/*
 * Binds the package configuration chosen by a serialized one-based index. The default index 1
 * reads element 0 of the configuration's package list, and index 0 would fall outside the list.
 */
using System.Collections;
using TordeRel;
using UnityEngine;

public class IAPPackageConfigurationBinding : Binding<IAPPackageConfiguration>
{
    private Configuration configuration;

    [SerializeField]
    private int index = 1;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out configuration));
    }

    protected override IAPPackageConfiguration GetData()
    {
        return configuration.iAPPackageConfigurations[index - 1];
    }
}
