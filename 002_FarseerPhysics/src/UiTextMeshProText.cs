/*
 * Shows text from one named service in a TextMeshPro UI element, rebuilding it on each service
 * change.
 */
using System.Collections;
using TordeRel;
using TMPro;
using UnityEngine;


public partial class UiTextMeshProText<T> : InitializationBehaviour
{
    protected TextMeshProUGUI textMeshProUGUI;

    [SerializeField]
    private string serviceName;
    [Injected]
    protected T service = default(T);

    protected override IEnumerable AwakeEx()
    {
        textMeshProUGUI = GetComponent<TextMeshProUGUI>();
        return WaitAll(base.AwakeEx(),
                       GetService(out service, serviceName));
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        UpdateText();
    }

    protected void UpdateText()
    {
        var txt = GetText(service);
        if (txt != null)
        {
            textMeshProUGUI.text = StringHelper.Unescape(txt);
            // Marking the mesh and layout dirty makes the new text regenerate and lay out again; a
            // null result leaves everything as it was.
            textMeshProUGUI.SetVerticesDirty();
            textMeshProUGUI.SetLayoutDirty();
        }        
    }

}
