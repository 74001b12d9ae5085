/// <summary>
/// Plain holder of two public ints, len and val, with no validation.
/// </summary>
class BitString {
    public int len;
    public int val;
}
