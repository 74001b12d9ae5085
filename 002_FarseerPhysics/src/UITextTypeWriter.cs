/*
 * Reveals localized text one character at a time. It writes the whole stripped text inside a
 * transparent color tag, then a coroutine moves the opening tag one character right per step,
 * making each passed character visible. Each run's duration is spread evenly over its characters.
 * Expedite skips the remaining waits. State moves from Idle to Running to Complete.
 */
using System;
using Coroutines = TordeRel.Coroutines;
using TordeRel;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UITextTypeWriter : LocalizedTextWriterPostProcessor
{
	public enum State
	{
		Idle,
		Running,
		Complete,
	}

	private const string startTag = "<color=#ffffff00>";
	private const string endTag = "</color>";

	public Action<State> StateChanged;

	public float delayToStart = 0;

	private Coroutines.CustomCoroutines.CoroutineEx coroutine;
	private GarbageFreeStringBuilder stringBuilder = new GarbageFreeStringBuilder(1024);
	private bool expedite = false;

	public State state
	{
		get { return _state; }
		private set
		{
			if (_state == value)
			{
				return;
			}
			_state = value;

			if (StateChanged != null)
			{
				StateChanged(state);
			}
		}
	}

	private State _state;

	protected override IEnumerable AwakeEx()
	{
		yield return base.AwakeEx();

		state = State.Idle;
	}

	protected override string PostProcess(string localizedText)
	{
		base.PostProcess(localizedText);
		SimulateText();
		return null;
	}

	private void SimulateText()
	{
		// Stopping the earlier coroutine first keeps two reveals from editing stringBuilder at
		// once when the text changes mid-animation.
		if (coroutine != null)
		{
			coroutine.Stop();
			coroutine = null;
		}

		stringBuilder.Length = 0;
		stringBuilder.Append(startTag);
		stringBuilder.Append(textBuilder);
		stringBuilder.Append(endTag);

		UiTextHelper.SetText(tmProText, stringBuilder);

		coroutine = StartCoroutine(PlayText());
	}

	public void Expedite()
	{
		expedite = true;
	}

	private IEnumerable PlayText()
	{
		expedite = false;
		state = State.Running;

		if (delayToStart > 0)
		{
			yield return new WaitForSeconds(delayToStart);
		}

		int start = 0;
		for (int i = 0; i < timedTexts.Count; i++)
		{
			TimedText timedText = timedTexts[i];

			// Example: a duration of 1 over 4 characters waits 0.25 s per character. A zero-length
			// run waits its whole duration once, after the inner loop.
			float waitPerChar = timedText.length == 0 ? timedText.duration : timedText.duration / timedText.length;
			float wait = waitPerChar;
			for (int j = 0; j < timedText.length; j++)
			{
				stringBuilder.Remove(start, startTag.Length);
				stringBuilder.Insert(++start, startTag);
				UiTextHelper.SetText(tmProText, stringBuilder);

				while (wait >= Time.deltaTime)
				{
					if (expedite)
					{
						wait = 0;
						break;
					}
					yield return null;
					wait = Mathf.Max(0, wait - Time.deltaTime);
				}
				// Leftover wait shorter than a frame carries into the next character instead of
				// being lost.
				wait += waitPerChar;
			}

			while (wait >= Time.deltaTime)
			{
				if (expedite)
				{
					wait = 0;
					break;
				}
				yield return null;
				wait = Mathf.Max(0, wait - Time.deltaTime);
			}

			if (!expedite)
			{
				yield return null;
			}
		}

		state = State.Complete;
		coroutine = null;
	}
}
