using UnityEngine;

public partial class UITextColor2<T1, T2>
{
    // Subclasses pick the colour from both services; by default the colour stays as it is.
    protected virtual Color GetColor(T1 service1, T2 service2)
    {
        return uiText.color;
    }
}
