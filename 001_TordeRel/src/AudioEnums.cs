/// <summary>
/// Enums for audio: output channel, how sub-items are picked, and the kind of sub-item.
/// </summary>
public enum AudioChannelType
{
	Default,
	Music,
	Ambience
}

public enum AudioPickSubItemMode
{
	Disabled,
	Random,
	RandomNotSameTwice,
	Sequence,
	SequenceWithRandomStart,
	AllSimultaneously,
	TwoSimultaneously,
	StartLoopSequenceWithFirst,
	RandomNotSameTwiceOddsEvens
}

public enum AudioSubItemType
{
	Clip,
	Item
}
