public partial class UIText3<T1, T2, T3>
{
    // Subclasses build the text from the three services; null keeps the text shown.
    protected virtual string GetText(T1 service1, T2 service2, T3 service3)
    {
        return null;
    }
}
