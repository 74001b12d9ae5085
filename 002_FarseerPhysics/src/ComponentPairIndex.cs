/// <summary>
/// Eleven named index values, ONE through ELEVEN, backed by 0 to 10.
/// </summary>
public enum ComponentPairIndex {
	ONE, TWO, THREE, FOUR, FIVE, SIX, SEVEN, EIGHT, NINE, TEN, ELEVEN
}
