using System;

namespace TruckersSlideCalc.Droid.Billing.Shared
{
    /// <summary>
    /// One purchase as the store reports it.
    /// </summary>
    public class PurchaseResult
    {
        public string Sku { get; set; }
        public string OrderId { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState PurchaseState { get; set; }
        public DateTimeOffset PurchaseDate { get; set; }
    }
}
