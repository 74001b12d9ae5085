public partial class TokenReplacingLocalizedText<T>
{
    // Subclasses give the text that replaces the token; by default the token stays in the text.
    protected virtual void GetValueString(T tService, out string serviceString)
    {
        serviceString = token;
    }
}
