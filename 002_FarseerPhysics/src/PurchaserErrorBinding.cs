/*
 * Exposes the purchaser's current error message as string binding data.
 */
using TordeRel;

public class PurchaserErrorBinding : ServiceToBinding<Purchaser, string>
{
    protected override string GetData(Purchaser source)
    {
        return source.error;
    }
}
