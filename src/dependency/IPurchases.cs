using System;
using System.Threading.Tasks;
using TruckersSlideCalc.models.iap;
using TruckersSlideCalc.models.values;
using TruckersSlideCalc.views;

namespace TruckersSlideCalc.dependency
{
    /// <summary>
    /// The platform's store: purchases, their verification and the product listings.
    /// </summary>
    public interface IPurchases
    {
        /// <summary>
        /// Run once a verification result has been handled.
        /// </summary>
        Action HandleVerifyResult { get; set; }
        Task Init(Action<string> statusHandler = null);
        Task RestorePurchases(Action<string> statusHandler = null);
        Task AttemptPurchase(Products product, PurchasePage page);
        string GetProductId(Products product);
        string GetDeviceId();
        Task<ProductInfo> GetProductInfo(Products product);
    }
}
