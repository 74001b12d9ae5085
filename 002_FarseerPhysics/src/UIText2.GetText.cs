public partial class UIText2<T1, T2>
{
    // Subclasses build the text from both services; null keeps the text shown.
    protected virtual string GetText(T1 service1, T2 service2)
    {
        return null;
    }
}
