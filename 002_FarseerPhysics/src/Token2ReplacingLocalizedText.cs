/*
 * Fills two placeholders in localized text with strings produced from two injected services, once
 * both services are ready.
 */
using System.Collections;
using TordeRel;
using UnityEngine;

public partial class Token2ReplacingLocalizedText<T1, T2> : LocalizedText
{
    [SerializeField]
    private string token1 = default(string);
    [SerializeField]
    private string token2 = default(string);

    [Injected]
    private T1 service1 = default(T1);
    [Injected]
    private T2 service2 = default(T2);

    protected override IEnumerable AwakeEx()
    {
        return WaitAll(base.AwakeEx(),
                       GetService(out service1),
                       GetService(out service2));
    }

    protected override string PostProcess(string localizedText)
    {
        string service1String;
        string service2String;

        GetValueStrings(service1, out service1String, service2, out service2String);
        // token1 is replaced first, so its inserted value is also searched for token2. Both tokens
        // need to be non-empty, since string.Replace rejects a null or empty search value.
        return localizedText.Replace(token1, service1String).Replace(token2, service2String);
    }
}
