// Stands in for the Play Store on the phone: its listings and the purchases of this user.
using System;
using System.Collections.Generic;
using Android.BillingClient.Api;

namespace StandIn
{
    public static class PlayStore
    {
        internal static readonly List<SkuDetails> Listings = new List<SkuDetails>();
        internal static readonly List<Purchase> Purchases = new List<Purchase>();

        /// <summary>
        /// Puts a product up for sale.
        /// </summary>
        public static void List(string sku, string skuType, string title, string description, string price)
        {
            Listings.RemoveAll(l => l.Sku == sku);
            Listings.Add(new SkuDetails { Sku = sku, Type = skuType, Title = title, Description = description, Price = price });
        }

        /// <summary>
        /// For tests only: records a purchase of the product as the store would after payment.
        /// </summary>
        public static Purchase AddPurchase(string sku, string skuType, string orderId)
        {
            var purchase = new Purchase
            {
                OrderId = orderId,
                Skus = new List<string> { sku },
                PurchaseToken = Guid.NewGuid().ToString("N"),
                PurchaseState = Purchase.State.Purchased,
                PurchaseTime = DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                Type = skuType
            };
            lock (Purchases)
            {
                Purchases.Add(purchase);
            }
            return purchase;
        }

        public static void ClearPurchases()
        {
            lock (Purchases)
            {
                Purchases.Clear();
            }
        }
    }
}
