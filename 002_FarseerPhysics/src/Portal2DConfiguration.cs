/*
 * Singleton exposing one tunable value, minPortalLeaveSpeed, which defaults to 2.
 */
using TordeRel;

public class Portal2DConfiguration : TordeRel.SingletonInitializationBehaviour<Portal2DConfiguration>
{
    public float minPortalLeaveSpeed = 2f;

}
