/*
 * Shows text built from three services, each looked up by its serialized name; any service change
 * rebuilds the text from all three.
 */
using System.Collections;
using TordeRel;
using UnityEngine;
using UnityEngine.UI;

public partial class UIText3<T1, T2, T3> : InitializationBehaviour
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
    [Injected]
    protected T3 service3 = default(T3);
    [SerializeField]
    private string service3Name = default(string);

    protected override IEnumerable AwakeEx()
    {
        // Cached up front, so the Text component has to be on this GameObject.
        uiText = GetComponent<Text>();
        return WaitAll(base.AwakeEx(),
                       GetService(out service1, service1Name),
                       GetService(out service2, service2Name),
                       GetService(out service3, service3Name));
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        UpdateText();
    }

    private void UpdateText()
    {
        var txt = GetText(service1, service2, service3);
        // A null result keeps the previous text; any other result is unescaped before it is shown.
        if (txt != null)
            uiText.text = StringHelper.Unescape(txt);
    }
}
