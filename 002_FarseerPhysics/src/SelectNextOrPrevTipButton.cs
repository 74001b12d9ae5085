/*
 * On click, moves the tips manager's selection to the previous tip when prev is set, otherwise to
 * the next tip.
 */
using System.Collections;

public class SelectNextOrPrevTipButton : CSButton
{
	public bool prev = false;

	private TipsManager tipManager;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(
			base.AwakeEx(),
			GetService(out tipManager)
		);
	}

	protected override void OnClicked()
	{
		if (prev)
		{
			tipManager.SelectPrevTip();
		}
		else
		{
			tipManager.SelectNextTip();
		}
	}
}
