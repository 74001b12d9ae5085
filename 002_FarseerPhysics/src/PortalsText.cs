/*
 * Shows the id of the portal found as a service in the Text component on the same object,
 * refreshing it whenever the service changes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TordeRel;

[ExecuteInEditMode]
public class PortalsText : InitializationBehaviour {

    private Portal2D portal;
    private Text text;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll (base.AwakeEx (), GetService (ref portal));
        text = GetComponent<Text> ();
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        text.text = portal.id.ToString ();
    }
}
