// Stand-in for the native StoreKit receipt-validation plugin: on a desktop there is no receipt check and no jailbreak.
public static class StoreKitValidation
{
    public enum ValidationError
    {
        RECEIPTNOTPRESENT,
        OPENRECEIPTFAILED,
        BUNDLEVERSIONMISMATCH
    }

    public static int is_J_a_i_l_B_r_e_a_k()
    {
        return 0;
    }
}
