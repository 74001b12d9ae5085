using System;
using TordeRel;

[Serializable]
public class StoryDialog : DependencyObject
{
	/// <summary>
	/// Only formatType is passed on. Any use of it, such as matching answer counts, happens outside
	/// this class.
	/// </summary>
	public enum StoryDialofFormatType
	{
		LONG3ANSWERS,
		SHORT1BUTTON,
		SHORT2BUTTONS,
		LONG2ANSWERS,
	}

	private bool _active;

	[NonSerialized]
	public StoryDialofFormatType formatType;
	[NonSerialized]
	public string lokaString;
	[NonSerialized]
	public string[] answers;
	[NonSerialized]
	public Action<int> onAnswered;

	/// <summary>
	/// A change notification is raised only on a real change, so setting the same value twice does
	/// not trigger a refresh.
	/// </summary>
	public bool active
	{
		get { return _active; }
		set
		{
			if (_active == value)
			{
				return;
			}

			_active = value;
			SetChanged();
		}
	}

	public void Init(string lokaString, string[] answers, StoryDialofFormatType formatType, Action<int> onAnswered)
	{
		this.lokaString = lokaString;
		this.answers = answers;
		this.formatType = formatType;
		this.onAnswered = onAnswered;
		active = true;
		// SetChanged is called explicitly because active may already be true, and the new text and
		// answers still need a refresh.
		SetChanged();
	}

	/// <summary>
	/// The dialog closes before the callback runs, so a handler may call Init again to open the
	/// next dialog.
	/// </summary>
	public void Answer(int answer)
	{
		active = false;
		if (onAnswered != null)
		{
			onAnswered(answer);
		}
	}
}
