// Stand-in for the TestFairy SDK helper: a desktop build carries no TestFairy SDK.
public static class TestfairyHelper
{
    public static bool IsTestfairySDKPresent()
    {
        return false;
    }
}
