/*
 * Gives a UI text the localized field name of an option entry, looking up its fieldNameLokaString
 * through the Localizer obtained in Awake.
 */
using System.Collections;
using TordeRel;


public class OptionFieldNameTextSetter : UIText<AOptionEntry>
{
    protected Localizer localizer;

    protected override IEnumerable AwakeEx()
    {
        yield return base.AwakeEx();
        yield return InitializationBehaviour.WaitAll(
                GetService(ref localizer)
            );
    }

    protected override string GetText(AOptionEntry service)
    {
        return localizer.Text(service.fieldNameLokaString);
    }
}
