using System.Collections;
using UnityEngine.Assertions;

public class BridgeLinkValidVisibility : TordeRel.Visibility
{
	/// <summary>
	/// If this component is located on a child object of the <see cref="BridgeLink"/>, leave this empty :-)
	/// </summary>
	BridgeLink bridgeLink;

	protected override IEnumerable AwakeEx()
	{
		yield return base.AwakeEx();

		if (bridgeLink == null)
		{
			this.bridgeLink = GetComponentInParent<BridgeLink>();
		}
	}

    protected override void OnEnableEx()
    {
        base.OnEnableEx();

        // Subscribing on enable and unsubscribing on disable keeps a disabled marker from reacting
        // to validity changes.
        bridgeLink.validityChanged += BridgeLink_validityChanged;
        // Applies the current validity at once, since no event may fire until the link changes
        // again.
        BridgeLink_validityChanged();
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();

        bridgeLink.validityChanged -= BridgeLink_validityChanged;
    }

    private void BridgeLink_validityChanged()
    {
        SetVisible(bridgeLink.isValid);
    }
}
