/*
 * Wraps one StringBuilder that the caller empties by setting Length to 0 and fills again in place.
 * Append, Insert and Remove each return the same wrapper, so calls can be chained, and ToString
 * gives the current text.
 */
using System.Globalization;
using System.Text;

// A reusable text buffer for per-frame interface text: cleared with Length = 0 and refilled in place.
public class GarbageFreeStringBuilder
{
	private readonly StringBuilder builder;

	public GarbageFreeStringBuilder(int capacity)
	{
		builder = new StringBuilder(capacity);
	}

	public int Length
	{
		get
		{
			return builder.Length;
		}
		set
		{
			builder.Length = value;
		}
	}

	public GarbageFreeStringBuilder Append(string value) { builder.Append(value); return this; }
	public GarbageFreeStringBuilder Append(char value) { builder.Append(value); return this; }
	public GarbageFreeStringBuilder Append(int value) { builder.Append(value); return this; }
	/// <summary>
	/// Floats go through the invariant culture, so 1.5 is written as "1.5" even where the machine's
	/// culture uses a comma.
	/// </summary>
	public GarbageFreeStringBuilder Append(float value) { builder.Append(value.ToString(CultureInfo.InvariantCulture)); return this; }
	public GarbageFreeStringBuilder Append(bool value) { builder.Append(value); return this; }
	public GarbageFreeStringBuilder Append(GarbageFreeStringBuilder value) { builder.Append(value.builder); return this; }

	public GarbageFreeStringBuilder Insert(int index, string value)
	{
		builder.Insert(index, value);
		return this;
	}

	public GarbageFreeStringBuilder Remove(int startIndex, int length)
	{
		builder.Remove(startIndex, length);
		return this;
	}

	public override string ToString()
	{
		return builder.ToString();
	}
}
