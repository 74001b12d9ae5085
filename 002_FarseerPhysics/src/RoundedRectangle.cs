/*
 * InitializationBehaviour subclass that declares no fields or methods of its own.
 */
using TordeRel;


public class RoundedRectangle : InitializationBehaviour
{
}
