/*
 * Strips <t:N> timing tags out of localized text. For each run of text before a tag, it records
 * the run's position in the stripped result and the N seconds given by that tag. Text after the
 * last tag becomes a final run with zero duration. Subclasses read the runs from timedTexts and
 * the stripped text from textBuilder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public class LocalizedTextWriterPostProcessor : LocalizedText
{
	[Serializable]
	public struct TimedText
	{
		public float duration;
		public int startIndex;
		public int length;
	}

	private GarbageFreeStringBuilder sb = new GarbageFreeStringBuilder(512);
	private GarbageFreeStringBuilder tmp = new GarbageFreeStringBuilder(512);
	private GarbageFreeStringBuilder tmp2 = new GarbageFreeStringBuilder(512);

	protected List<TimedText> timedTexts = new List<TimedText>();

	public string text { get { return sb.ToString(); } }

	public GarbageFreeStringBuilder textBuilder { get { return sb; } }

	protected override string PostProcess(string localizedText)
	{
		base.PostProcess(localizedText);

		timedTexts.Clear();
		sb.Length = 0;

		int remove = 0;
		do
		{
			tmp.Length = 0;
			tmp.Append(localizedText);

			// Example: "Hi<t:0.5>there" yields the run {0.5, 0, 2} for "Hi" and then the run {0,
			// 2, 5} for "there". Text that ends in a tag gets no trailing run, because remove
			// reaches the length and the loop stops.
			int start = localizedText.IndexOf("<t:", remove);
			if (start == -1)
			{
				if (remove != 0)
				{
					tmp.Remove(0, remove);
				}
				sb.Append(tmp);

				TimedText timedText;
				timedText.duration = 0;
				timedText.startIndex = sb.Length - tmp.Length;
				timedText.length = localizedText.Length - remove;
				timedTexts.Add(timedText);
				break;
			}
			int end = localizedText.IndexOf('>', start);

			tmp2.Length = 0;
			tmp2.Append(localizedText);
			tmp2.Remove(end, localizedText.Length - end);
			tmp2.Remove(0, start + 3);
			float duration = float.Parse(tmp2.ToString(), CultureInfo.InvariantCulture);

			tmp.Remove(start, localizedText.Length - start);
			tmp.Remove(0, remove);
			sb.Append(tmp);

			TimedText t;
			t.duration = duration;
			t.startIndex = sb.Length - tmp.Length;
			t.length = tmp.Length;
			timedTexts.Add(t);

			remove = end + 1;
		} while (remove < localizedText.Length);

		return sb.ToString();
	}
}
