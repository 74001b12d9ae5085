/*
 * Shows a bound string, or "n/a" while the binding is unbound.
 */
using TordeRel;

public class StringText : UIText<IBinding<string>>
{
    protected override string GetText(IBinding<string> stringBinding)
    {
        return stringBinding.IsBound ? stringBinding.Data : "n/a";
    }
}
