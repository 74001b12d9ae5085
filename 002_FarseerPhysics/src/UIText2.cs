/*
 * Shows text built from two named services in a UI Text component, refreshing whenever a service
 * changes.
 */
using System.Collections;
using TordeRel;
using UnityEngine;
using UnityEngine.UI;

public partial class UIText2<T1, T2> : InitializationBehaviour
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
        // The Text component is cached before the service wait, so it must sit on the same
        // GameObject.
        uiText = GetComponent<Text>();
        return WaitAll(base.AwakeEx(),
                       GetService(out service1, service1Name),
                       GetService(out service2, service2Name));
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        UpdateText();
    }

    private void UpdateText()
    {
        var txt = GetText(service1, service2);

        // A null result leaves the current text unchanged; any other result is unescaped before
        // display.
        if (txt != null)
            uiText.text = StringHelper.Unescape(txt);
    }

}
