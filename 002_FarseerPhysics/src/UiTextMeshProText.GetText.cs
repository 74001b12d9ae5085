public partial class UiTextMeshProText<T>
{
    // Subclasses build the text from the service; null keeps the text shown.
    protected virtual string GetText(T service)
    {
        return null;
    }
}
