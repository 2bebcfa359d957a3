namespace TruckersSlideCalc.Droid.Billing.Shared
{
    /// <summary>
    /// Where a purchase stands; the first four count as owned.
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
