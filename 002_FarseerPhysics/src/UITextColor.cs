/*
 * Colors a UI Text from one named service, recomputing the color through GetColor on every service
 * change.
 */
using System.Collections;
using TordeRel;
using UnityEngine;
using UnityEngine.UI;

public partial class UITextColor<T> : InitializationBehaviour
{
    protected Text uiText;

    [SerializeField]
    private string serviceName = default(string);
    [Injected]
    protected T service = default(T);

    protected override IEnumerable AwakeEx()
    {
        uiText = GetComponent<Text>();
        return WaitAll(base.AwakeEx(),
                       GetService(out service, serviceName));
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        UpdateTextColor();
    }

    private void UpdateTextColor()
    {
        // Unlike the text variants, there is no null guard here: every result is applied.
        uiText.color = GetColor(service);
    }
}
