using ProtoBuf;

// An int kept masked in memory and in the profile file, with a check value: a stored value that
// was edited without its check reads as 0.
[ProtoContract]
public class ProtectedInt
{
    [ProtoMember(1)]
    private int mask;
    [ProtoMember(2)]
    private int masked;
    [ProtoMember(3)]
    private int check;

    // Returns false, with value 0, when the stored value does not match its check.
    public bool Get(out int value)
    {
        value = masked ^ mask;
        if (check != Check(value, mask))
        {
            value = 0;
            return false;
        }
        return true;
    }

    public void Set(int value)
    {
        mask = System.Environment.TickCount * 7919 + value;
        masked = value ^ mask;
        check = Check(value, mask);
    }

    private static int Check(int value, int mask)
    {
        unchecked
        {
            return (value * 486187739 + mask) ^ 0x2d4f6b1;
        }
    }
}
