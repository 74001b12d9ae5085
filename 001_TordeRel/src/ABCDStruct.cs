/// <summary>
/// Holds four unsigned 32-bit words, A to D, as one mutable value type.
/// </summary>
internal struct ABCDStruct
{
	public uint A;
	public uint B;
	public uint C;
	public uint D;
}
