namespace TruckersSlideCalc.Droid.Billing.Shared
{
    /// <summary>
    /// How a product is sold: once, or as a subscription.
    /// </summary>
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }
}
