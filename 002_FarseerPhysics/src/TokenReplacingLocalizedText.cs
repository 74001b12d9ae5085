/*
 * Fills one placeholder in localized text with a string derived from an injected service.
 */
using System.Collections;
using TordeRel;
using UnityEngine;

public partial class TokenReplacingLocalizedText<T> : LocalizedText
{
    [SerializeField]
    private string token = default(string);

    [Injected]
    protected T tService = default(T);

    protected override IEnumerable AwakeEx()
    {
        return WaitAll(base.AwakeEx(),
                       GetService(out tService));
    }

    protected override string PostProcess(string localizedText)
    {
        string serviceString;
        GetValueString(tService, out serviceString);
        // token must be non-empty, because string.Replace rejects a null or empty search value;
        // every occurrence is replaced.
        return localizedText.Replace(token, serviceString);
    }
}
