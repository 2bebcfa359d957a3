/*
 * Adapts Play Billing to the app's own billing models. Each public method first goes through
 * ConnectAsync, which builds one client on first use, with this object as its purchase listener,
 * and reconnects whenever that client is not ready. PurchaseAsync is the one method that waits on
 * the listener: it stores a completion source, launches the store's sheet and then awaits the
 * answer that OnPurchasesUpdated hands to that source. ToSkuType and ToPurchaseResult translate
 * item types and purchase states between the store's terms and the app's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.BillingClient.Api;
using TruckersSlideCalc.Droid.Billing.Shared;
using Xamarin.Essentials;

namespace TruckersSlideCalc.Droid.Billing
{
    /// <summary>
    /// Talks to Play Billing: connects on first use, maps the store's purchases and listings to the
    /// app's models, runs the purchase flow and consumes purchases.
    /// </summary>
    public class BillingWrapper : Java.Lang.Object, IPurchasesUpdatedListener
    {
        private BillingClient client;
        /// <summary>
        /// Set anew by each PurchaseAsync before its launch; OnPurchasesUpdated completes whichever
        /// source is held at that moment.
        /// </summary>
        private TaskCompletionSource<(BillingResult result, IList<Purchase> purchases)> purchaseFlow;

        private async Task<BillingClient> ConnectAsync()
        {
            if (client == null)
            {
                client = new BillingClient(Android.App.Application.Context, this);
            }

            if (!client.IsReady)
            {
                var result = await client.StartConnectionAsync();
                // A failed connection throws, so every public method throws too instead of giving
                // null or false.
                if (result.ResponseCode != BillingResponseCode.Ok)
                {
                    throw new InvalidOperationException("Could not connect to the store: " + result.DebugMessage);
                }
            }
            return client;
        }

        public async Task<List<PurchaseResult>> GetPurchasesAsync(ItemType itemType)
        {
            var purchases = await (await ConnectAsync()).QueryPurchasesAsync(ToSkuType(itemType));
            return purchases.Select(ToPurchaseResult).ToList();
        }

        public async Task<bool> ConsumePurchaseAsync(string purchaseToken)
        {
            var result = await (await ConnectAsync()).ConsumeAsync(purchaseToken);
            // Only Ok counts; any other code, such as ItemNotOwned for a token the store does not
            // hold, gives false.
            return result.ResponseCode == BillingResponseCode.Ok;
        }

        /// <summary>
        /// Runs the store's purchase flow for a listed product. Null when nothing was bought: the
        /// buyer backed out, the product isn't listed or the flow could not start.
        /// </summary>
        public async Task<PurchaseResult> PurchaseAsync(string productId, ItemType itemType)
        {
            var billing = await ConnectAsync();
            var details = await billing.QuerySkuDetailsAsync(new List<string> { productId }, ToSkuType(itemType));
            // Nothing comes back when the id isn't listed under that type, for example
            // "remove_adds_0001" asked for as a Subscription.
            if (details.Count == 0)
            {
                return null;
            }

            // Made before the launch so that an answer the store sends right after launching finds
            // a source to complete; with none, the listener drops the answer.
            purchaseFlow = new TaskCompletionSource<(BillingResult, IList<Purchase>)>();
            // A launch that is not Ok returns null at once, without waiting on the listener.
            if (billing.LaunchBillingFlow(Platform.CurrentActivity, details[0]).ResponseCode != BillingResponseCode.Ok)
            {
                return null;
            }

            var (result, purchases) = await purchaseFlow.Task;
            // The store may send no list at all, as on a cancel, so the lookup is null-safe and
            // gives null.
            var bought = purchases?.FirstOrDefault(p => p.Skus.Contains(productId));
            return result.ResponseCode != BillingResponseCode.Ok || bought == null ? null : ToPurchaseResult(bought);
        }

        /// <summary>
        /// The store's answer to the purchase flow.
        /// </summary>
        public void OnPurchasesUpdated(BillingResult result, IList<Purchase> purchases)
        {
            // TrySetResult lets a second update for the same source pass without throwing; the
            // first answer stands.
            purchaseFlow?.TrySetResult((result, purchases));
        }

        public async Task<List<InAppBillingProduct>> GetProductsAsync(List<string> productIds, ItemType itemType)
        {
            var details = await (await ConnectAsync()).QuerySkuDetailsAsync(productIds, ToSkuType(itemType));
            return details.Select(d => new InAppBillingProduct
            {
                ProductId = d.Sku,
                Name = d.Title,
                Description = d.Description,
                LocalizedPrice = d.Price
            }).ToList();
        }

        private static string ToSkuType(ItemType itemType)
        {
            // Any value other than InAppPurchase, Subscription included, maps to subs.
            return itemType == ItemType.InAppPurchase ? SkuType.Inapp : SkuType.Subs;
        }

        private static PurchaseResult ToPurchaseResult(Purchase purchase)
        {
            var state = PurchaseState.Unknown;
            // UnspecifiedState, and any state not named here, stays Unknown.
            if (purchase.PurchaseState == Purchase.State.Purchased)
                state = PurchaseState.Purchased;
            else if (purchase.PurchaseState == Purchase.State.Pending)
                state = PurchaseState.PaymentPending;

            // Sku is the first of the purchase's ids, or null when it has none; a PurchaseTime of
            // 0 gives 1970-01-01 00:00 UTC.
            return new PurchaseResult
            {
                Sku = purchase.Skus.FirstOrDefault(),
                OrderId = purchase.OrderId,
                PurchaseToken = purchase.PurchaseToken,
                PurchaseState = state,
                PurchaseDate = DateTimeOffset.FromUnixTimeMilliseconds(purchase.PurchaseTime)
            };
        }
    }
}
