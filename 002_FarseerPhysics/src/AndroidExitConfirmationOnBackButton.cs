/*
 * An empty behaviour that adds nothing to InitializationBehaviour.
 */
using TordeRel;

public class AndroidExitConfirmationOnBackButton : InitializationBehaviour
{
}
