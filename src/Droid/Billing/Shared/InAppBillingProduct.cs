namespace TruckersSlideCalc.Droid.Billing.Shared
{
    /// <summary>
    /// A product as the store lists it, with its price in the buyer's currency.
    /// </summary>
    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string LocalizedPrice { get; set; }
    }
}
