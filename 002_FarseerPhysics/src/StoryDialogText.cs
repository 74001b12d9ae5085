using System.Collections;
using TordeRel;

// Shows the localized text of the bound story dialog, or of one of its answers.
public class StoryDialogText : LocalizedText
{
	// The answer whose text is shown; below zero the dialog's own text.
	public int answer = -1;

	private IBinding<StoryDialog> dialog;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), GetService(out dialog));
	}

	public override string GetKey()
	{
		if (!dialog.IsBound)
			return null;
		if (answer < 0)
			return dialog.Data.lokaString;
		return dialog.Data.answers != null && answer < dialog.Data.answers.Length ? dialog.Data.answers[answer] : null;
	}
}
