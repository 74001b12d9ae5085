using System;

// A configured sound, played by its name. The sound itself is not kept: clipLength stands for the
// length of its clip.
[Serializable]
public class AudioItem
{
	public string name;
	public float volume = 1f;
	public bool loop;
	public float clipLength;
}
