/*
 * Store product's id, price, title and description, each defaulting to empty.
 */
namespace TruckersSlideCalc.models.iap
{
    public class ProductInfo
    {
        public string ProductId = "";
        public string Price = "";
        public string Title = "";
        public string Description = "";
    }
}
