/*
 * Handles Android in-app purchases by pairing the Google Play billing wrapper with a remote
 * verification server. Init and RestorePurchases both collect every owned in-app product and
 * subscription from the wrapper and drop entries that lack a SKU or order id. The rest are posted
 * as JSON, with the device's Android ID, to the server, and the response goes to PurchaseManager.
 * A purchase attempt runs the billing flow, thanks the user for success states, and then always
 * reruns the same verification. Product enum values map to store ids; only the permanent product
 * is an in-app item, and the rest are subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Provider;
using Java.Lang;
using Newtonsoft.Json;
using TruckersSlideCalc.Droid.Billing;
using TruckersSlideCalc.Droid.Billing.AndroidModels;
using TruckersSlideCalc.Droid.Billing.Shared;
using TruckersSlideCalc.dependency;
using TruckersSlideCalc.managers;
using TruckersSlideCalc.models.iap;
using TruckersSlideCalc.models.values;
using TruckersSlideCalc.views;
using Xamarin.Forms;

[assembly: Dependency(typeof(TruckersSlideCalc.Droid.dependency.service.Purchase_Android))]
namespace TruckersSlideCalc.Droid.dependency.service
{
    public class Purchase_Android : Java.Lang.Object, IPurchases
    {
        public sealed class Order
        {
            public string PackageName { get; set;}
            public string OrderId { get; set;}
            public string ProductId { get; set;}
            public string DeveloperPayload { get; set;}
            public DateTimeOffset PurchaseTime { get; set;}
            public PurchaseState PurchaseState { get; set;}
            public string PurchaseToken { get; set;}
            public byte[] Signature { get; set;}
        }
        private const string Public_Key = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
        private static readonly HttpClient _webVerifyClient = new HttpClient();
        /// <summary>
        /// Invoked only after a server response has been handed to PurchaseManager, never when the
        /// server could not be reached.
        /// </summary>
        public Action HandleVerifyResult { get; set; }
        private TaskCompletionSource<bool> _purchaseVerify;
        /// <summary>
        /// Static, so all instances share one billing connection.
        /// </summary>
        private static BillingWrapper billingWrapper = new BillingWrapper();
        /// <summary>
        /// Appends each purchase to the request as an AndroidOrder tagged with itemType. A purchase
        /// missing its SKU or order id is instead reported, sent for consumption by its token, and
        /// left out of the request.
        /// </summary>
        private void ParsePurchaseResult(List<PurchaseResult> purchases, string itemType, AndroidValidationRequest request, Action<string> statusHandler)
        {
            foreach (PurchaseResult i in purchases)
            {
                if (string.IsNullOrEmpty(i.Sku) || string.IsNullOrEmpty(i.OrderId))
                {
                    if (statusHandler != null)
                        statusHandler("Invalid Order. Was this purchased through a valid store?");

                    // The consume call is not awaited, so the loop moves on at once.
                    billingWrapper.ConsumePurchaseAsync(i.PurchaseToken);
                    continue;
                }

                request.Orders.Add(new AndroidOrder
                {
                    ItemType = itemType,
                    ProductName = i.Sku,
                    OrderId = i.OrderId,
                    Token = i.PurchaseToken
                });
            }
        }

        /// <summary>
        /// In-app products are read before subscriptions, and both go into one request, so the
        /// server gets every order in a single POST.
        /// </summary>
        private async Task VerifyOrders(Action<string> statusHandler=null)
        {
            var validationRequest = new AndroidValidationRequest("com.example.truckersSlideCalc", 
                DependencyService.Get<IPurchases>().GetDeviceId());
            var inAppPurchases = await billingWrapper.GetPurchasesAsync(ItemType.InAppPurchase);
            ParsePurchaseResult(inAppPurchases, "products", validationRequest, statusHandler);
            var subs = await billingWrapper.GetPurchasesAsync(ItemType.Subscription);
            ParsePurchaseResult(subs, "subscriptions", validationRequest, statusHandler);

            var json = new StringContent(JsonConvert.SerializeObject(validationRequest), Encoding.UTF8, "application/json");
            statusHandler?.Invoke("Checking purchases and promos...");
            HttpResponseMessage result;

            var client = new HttpClient();
            // With a two-second timeout, a slow server is treated the same as an unreachable one.
            client.Timeout = TimeSpan.FromSeconds(2);

            using (client)
            {
                try
                {
                    result = await client.PostAsync(services.persistence.Settings.VerificationServerUrl, json);
                }
                catch (System.Exception)
                {
                    // Any failure, including the timeout, ends verification here. PurchaseManager
                    // and HandleVerifyResult are then not called, so entitlement state is left as
                    // it was.
                    var message = "Could not reach verification server.";
                    statusHandler?.Invoke(message);

                    return;
                }

                PurchaseManager.HandleServerResult(result, statusHandler);
                HandleVerifyResult?.Invoke();
            }
        }

        /// <summary>
        /// Startup does nothing beyond a restore, so the first launch already verifies owned
        /// purchases.
        /// </summary>
        public async Task Init(Action<string> statusHandler) 
        {
            await RestorePurchases(statusHandler);
        }

        public async Task RestorePurchases(Action<string> statusHandler)
        {
            await VerifyOrders(statusHandler);
        }
        /// <summary>
        /// Returns null for a null result. Signature and DeveloperPayload are never filled.
        /// </summary>
        private Order BuildOrder(PurchaseResult result, Products product)
        {
            Order o=null;
            if (result != null)
            {
                o = new Order { OrderId = result.OrderId, 
                        PackageName = "com.example.truckersSlideCalc", 
                        ProductId = GetProductId(product), 
                        PurchaseState = result.PurchaseState, 
                        PurchaseTime = result.PurchaseDate, 
                        PurchaseToken = result.PurchaseToken
                };
            }
            return o;
        }

        public async Task AttemptPurchase(Products product, PurchasePage page)
        {
            var result = await billingWrapper.PurchaseAsync(GetProductId(product), GetItemType(product));
            // A null result, or any state outside these four, gets no message, but verification
            // below still runs.
            if (result != null)
                switch (result.PurchaseState)
                {
                    case PurchaseState.Purchased:
                    case PurchaseState.Restored:
                    case PurchaseState.AlreadyOwned:
                    case PurchaseState.FreeTrial:

                        DependencyService.Get<INotify>().ShowMessage("Thank you. Processing purchase...");
                    break;
                }

            // Entitlement is decided by the server check, not by the purchase result. The null
            // handler keeps this check silent.
            await RestorePurchases(null);
        }

        /// <summary>
        /// Any product outside the three listed yields an empty id.
        /// </summary>
        public string GetProductId(Products product)
        {
            switch (product)
            {
                case Products.PlusSubMonthly: return "slide_calc_monthly_sub_0001";
                case Products.PlusSubAnnual: return "slide_calc_annual_sub_0001";
                case Products.PlusPermanent: return "remove_adds_0001";
                default: return "";
            }
        }

        /// <summary>
        /// Inverse of GetProductId; an unrecognised id maps to Products.Unknown.
        /// </summary>
        static Products GetProduct(string prodId)
        {
            switch (prodId)
            {
                case "remove_adds_0001": return Products.PlusPermanent;
                case "slide_calc_annual_sub_0001": return Products.PlusSubAnnual;
                case "slide_calc_monthly_sub_0001": return Products.PlusSubMonthly;
                default: return Products.Unknown;
            }
        }

        public string GetDeviceId()
        {
            string id = "";
            var context = Android.App.Application.Context;
            id = Android.Provider.Settings.Secure.GetString(context.ContentResolver,
                Android.Provider.Settings.Secure.AndroidId);
            return id;
        }

        /// <summary>
        /// Queries the store with a single id and uses only the first entry. If nothing comes back,
        /// a ProductInfo with unset fields is returned.
        /// </summary>
        public async Task<ProductInfo> GetProductInfo(Products product)
        {

            var pids = new List<string>();
            pids.Add(GetProductId(product));
            var result = await billingWrapper.GetProductsAsync(pids, GetItemType(product));
            var p=new ProductInfo();
            if (result.Count > 0)
            {
                p.Description = result[0].Description;
                p.Price = result[0].LocalizedPrice;
                p.Title = result[0].Name;
                p.ProductId = result[0].ProductId;
            }

            return p;
        }

        /// <summary>
        /// Only PlusPermanent is an in-app item. Every other value, including Unknown, is treated
        /// as a subscription.
        /// </summary>
        private ItemType GetItemType(Products p)
        {
            var itemType = ItemType.Subscription;
            if (p == Products.PlusPermanent)
                itemType = ItemType.InAppPurchase;
            return itemType;
        }
    }
}
