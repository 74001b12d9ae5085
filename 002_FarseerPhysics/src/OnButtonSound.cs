/*
 * Plays the named sound through AudioController on each click of a Button on the same object;
 * without a Button it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnButtonSound : MonoBehaviour
{
	Button button;

	public string soundFile;

	void Awake()
	{
		button = GetComponent<Button>();
		if (button != null)
		{
			button.onClick.AddListener(OnClick);
		}
	}

	void OnDestroy()
	{
		if (button != null)
		{
			button.onClick.RemoveListener(OnClick);
		}
	}

	void OnClick()
	{
		AudioController.Play(soundFile);
	}
}
