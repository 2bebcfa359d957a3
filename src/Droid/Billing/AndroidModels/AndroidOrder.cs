namespace TruckersSlideCalc.Droid.Billing.AndroidModels
{
    /// <summary>
    /// One order sent for verification; ItemType is "products" or "subscriptions".
    /// </summary>
    public class AndroidOrder
    {
        public string ItemType { get; set; }
        public string ProductName { get; set; }
        public string OrderId { get; set; }
        public string Token { get; set; }
    }
}
