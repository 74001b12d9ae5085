/*
 * Colors a UI Text from two named services; each service change passes both services to GetColor
 * and applies the result.
 */
using System.Collections;
using TordeRel;
using UnityEngine;
using UnityEngine.UI;

public partial class UITextColor2<T1, T2> : InitializationBehaviour
{
    private Text uiText;

    [SerializeField]
    private string service1Name = default(string);
    [Injected]
    protected T1 service1 = default(T1);

    [SerializeField]
    private string service2Name = default(string);
    [Injected]
    protected T2 service2 = default(T2);

    protected override IEnumerable AwakeEx()
    {
        // The Text component is cached before waiting on services, so color updates need it on
        // this GameObject.
        uiText = GetComponent<Text>();
        return WaitAll(base.AwakeEx(),
                       GetService(out service1, service1Name),
                       GetService(out service2, service2Name));
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        UpdateTextColor();
    }

    private void UpdateTextColor()
    {
        uiText.color = GetColor(service1, service2);
    }
}
