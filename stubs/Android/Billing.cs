// Stands in for Google Play Billing and the phone's Play Store. The store lists what the start
// program puts up for sale and holds no purchase: every purchase flow ends with the buyer backing
// out. Only a test's own call adds a purchase.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using StandIn;

namespace Android.BillingClient.Api
{
    public enum BillingResponseCode
    {
        Ok = 0,
        UserCancelled = 1,
        DeveloperError = 5,
        ItemNotOwned = 8
    }

    public static class SkuType
    {
        public const string Inapp = "inapp";
        public const string Subs = "subs";
    }

    public class BillingResult
    {
        public BillingResult(BillingResponseCode responseCode, string debugMessage = "")
        {
            ResponseCode = responseCode;
            DebugMessage = debugMessage;
        }

        public BillingResponseCode ResponseCode { get; }
        public string DebugMessage { get; }
    }

    public class SkuDetails
    {
        public string Sku { get; set; }
        public string Type { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Price { get; set; }
    }

    public class Purchase
    {
        public enum State
        {
            UnspecifiedState = 0,
            Purchased = 1,
            Pending = 2
        }

        public string OrderId { get; set; }
        public IList<string> Skus { get; set; }
        public string PurchaseToken { get; set; }
        public State PurchaseState { get; set; }
        public long PurchaseTime { get; set; }
        internal string Type { get; set; }
    }

    public interface IPurchasesUpdatedListener
    {
        void OnPurchasesUpdated(BillingResult result, IList<Purchase> purchases);
    }

    public class BillingClient
    {
        private readonly IPurchasesUpdatedListener listener;

        /// <summary>
        /// The context is never used here, while the real client binds to the Play Store service
        /// through it.
        /// </summary>
        public BillingClient(Context context, IPurchasesUpdatedListener listener)
        {
            this.listener = listener;
        }

        public bool IsReady { get; private set; }

        public Task<BillingResult> StartConnectionAsync()
        {
            // Here the connection succeeds at once every time; the real client connects to the
            // Play Store service and can report an error instead of Ok.
            IsReady = true;
            return Task.FromResult(new BillingResult(BillingResponseCode.Ok));
        }

        public Task<IList<Purchase>> QueryPurchasesAsync(string skuType)
        {
            lock (PlayStore.Purchases)
            {
                return Task.FromResult<IList<Purchase>>(PlayStore.Purchases.Where(p => p.Type == skuType).ToList());
            }
        }

        public Task<IList<SkuDetails>> QuerySkuDetailsAsync(IList<string> skus, string skuType)
        {
            return Task.FromResult<IList<SkuDetails>>(PlayStore.Listings.Where(l => l.Type == skuType && skus.Contains(l.Sku)).ToList());
        }

        /// <summary>
        /// Shows the store's purchase sheet; its outcome reaches the listener once the buyer is
        /// done with it.
        /// </summary>
        public BillingResult LaunchBillingFlow(Activity activity, SkuDetails skuDetails)
        {
            if (activity == null) return new BillingResult(BillingResponseCode.DeveloperError, "No activity");
            Phone.Print($"[store] {skuDetails.Title} for {skuDetails.Price}: the buyer backs out");
            Phone.Post(() => listener.OnPurchasesUpdated(new BillingResult(BillingResponseCode.UserCancelled), null));
            return new BillingResult(BillingResponseCode.Ok);
        }

        public Task<BillingResult> ConsumeAsync(string purchaseToken)
        {
            lock (PlayStore.Purchases)
            {
                var removed = PlayStore.Purchases.RemoveAll(p => p.PurchaseToken == purchaseToken) > 0;
                return Task.FromResult(new BillingResult(removed ? BillingResponseCode.Ok : BillingResponseCode.ItemNotOwned));
            }
        }
    }
}
