// The two ends of a bridge link, as indices for BridgeLink.GetJointPosition.
public static class BF
{
    public const int A = 0;
    public const int B = 1;
}
