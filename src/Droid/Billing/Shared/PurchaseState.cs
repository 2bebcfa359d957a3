namespace TruckersSlideCalc.Droid.Billing.Shared
{
    /// <summary>
    /// Where a purchase stands; only the first four mean the product was paid for.
    /// </summary>
    public enum PurchaseState
    {
        Purchased,
        Restored,
        AlreadyOwned,
        FreeTrial,
        PaymentPending,
        Unknown
    }
}
