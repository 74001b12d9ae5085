using System.Collections;
using TordeRel;

// Answers the bound story dialog, while it is shown, with the button's answer number.
public class StoryDialogAnswerButton : CSButton
{
	public int answer;

	private IBinding<StoryDialog> dialog;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), GetService(out dialog));
	}

	protected override void OnClicked()
	{
		if (dialog.Data.active)
			dialog.Data.Answer(answer);
	}
}
