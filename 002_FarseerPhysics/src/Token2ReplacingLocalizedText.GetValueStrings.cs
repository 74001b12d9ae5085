public partial class Token2ReplacingLocalizedText<T1, T2>
{
    // Subclasses give the texts that replace the two tokens; by default both tokens stay in the text.
    protected virtual void GetValueStrings(T1 service1, out string service1String, T2 service2, out string service2String)
    {
        service1String = token1;
        service2String = token2;
    }
}
