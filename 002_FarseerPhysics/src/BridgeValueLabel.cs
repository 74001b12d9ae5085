/*
 * Shows the bridge's value as a dollar amount, refreshing the label whenever the bridge controller
 * raises BridgeChanged, and unsubscribing when destroyed.
 */
using BridgeConstructorModel;
using UnityEngine;
using TordeRel;
using System.Collections;
using System.Collections.Generic;

public class BridgeValueLabel : UIText<BridgeController>
{
	BridgeLinkCounter counter = new BridgeLinkCounter();

	protected override IEnumerable AwakeEx()
	{
		yield return base.AwakeEx();

		service.BridgeChanged += Service_BridgeChanged;
	}
	protected override void OnDestroyEx()
	{
		base.OnDestroyEx();

		service.BridgeChanged -= Service_BridgeChanged;
	}

	void Service_BridgeChanged(bool wasLoaded)
	{
		OnServiceChanged();
	}

	GarbageFreeStringBuilder sb = new GarbageFreeStringBuilder(32);
	
	protected override string GetText(BridgeController controller)
	{
		// Clears the reused builder before writing "$" and then the value the controller computes
		// with the shared link counter.
		sb.Length = 0;
		sb.Append("$");
		sb.Append(controller.GetBridgeValue(counter));
		return sb.ToString();
	}
}
