/*
 * Shows or hides its object on each service change, depending on whether the tips manager has a
 * previous tip (when prev is set) or a next tip.
 */
using System.Collections;

public class HasNextOrPrevTipVisibility : TordeRel.Visibility
{
	public bool prev = false;

	private TipsManager tipsManager;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(
			base.AwakeEx(),
			GetService(out tipsManager)
		);
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		if (prev)
		{
			SetVisible(tipsManager.HasPrevTip());
		}
		else
		{
			SetVisible(tipsManager.HasNextTip());
		}
	}
}
