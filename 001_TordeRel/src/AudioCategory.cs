using System;

// A named group of audio items with a common volume, e.g. music, sound effects or voice.
[Serializable]
public class AudioCategory
{
	public string name;
	public float volume = 1f;
	public AudioItem[] audioItems;
}
