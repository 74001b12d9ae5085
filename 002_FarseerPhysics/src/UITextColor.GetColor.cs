using UnityEngine;

public partial class UITextColor<T>
{
    // Subclasses pick the colour from the service; by default the colour stays as it is.
    protected virtual Color GetColor(T service)
    {
        return uiText.color;
    }
}
