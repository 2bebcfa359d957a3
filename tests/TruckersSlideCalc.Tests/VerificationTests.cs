/*
 * Exercises purchase verification, store flows and load reporting against the test server and
 * store. Some tests point a Settings URL at a missing path or a silent socket to force each
 * failure. Others seed a store purchase or a promo message. Each test then checks the toast, the
 * screen or the saved state that results, reading Phone.SavedProperties only under its own lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Android.BillingClient.Api;
using StandIn;
using TruckersSlideCalc.dependency;
using TruckersSlideCalc.managers;
using TruckersSlideCalc.models;
using TruckersSlideCalc.models.iap;
using TruckersSlideCalc.models.values;
using TruckersSlideCalc.services;
using TruckersSlideCalc.services.persistence;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace TruckersSlideCalc.Tests
{
    /// <summary>
    /// Purchase verification and load reports against the stand-in servers.
    /// </summary>
    public class VerificationTests : PhoneTest
    {
        /// <summary>
        /// The device id keys the server's stored loads and is part of the signed purchase text.
        /// </summary>
        private static string DeviceId => DependencyService.Get<IPurchases>().GetDeviceId();

        [Fact]
        public void LoadsThatCouldNotBeSentGoWithTheNextOne()
        {
            Launch();
            WaitFor("AcceptButton");
            // While the report URL points at a missing path, the added load cannot be sent and is
            // kept in the "Unrecorded" preference list.
            Settings.LoadReportServerUrl = Server.Url + "/api/Missing";
            LoadHistory.Add(new Load { Steers = 11111, Drives = 34000, Trailers = 33000 });
            WaitUntil(() => Preferences.Get("Unrecorded", "[]").Contains("11111"), "the load kept");

            Settings.LoadReportServerUrl = Server.Url + "/api/ReportLoadHistory";
            LoadHistory.Add(new Load { Steers = 22222, Drives = 34000, Trailers = 33000 });
            // After the URL is fixed, the next added load carries the kept one with it. The last
            // two records must arrive in order, oldest first, and the kept list must be empty
            // afterwards.
            WaitUntil(() => Server.Loads.TryGetValue(DeviceId, out var loads) && loads.Any(l => l.Contains("22222")), "the loads sent");
            var sent = Server.Loads[DeviceId].TakeLast(2).ToList();
            Assert.Contains("\"Steers\":11111", sent[0]);
            Assert.Contains("\"Steers\":22222", sent[1]);
            Assert.Equal("[]", Preferences.Get("Unrecorded", "[]"));
        }

        [Fact]
        public void APurchaseAttemptEndsUnpaidAndStoresNothing()
        {
            LaunchToMain();
            Run("tap StoreButton");
            Run("tap PlusPermBtn");
            // The store prints that the buyer backs out. After a further wait the button still
            // shows its price image, no thanks is printed, and nothing is saved under
            // PurchaseList.
            WaitFor("[store] Plus for $29.99: the buyer backs out");
            Assert.Contains("PlusPermBtn: ImageButton btn_money", Run("wait 300"));
            Assert.DoesNotContain("Thank you", Phone.Printed);
            Assert.False(PurchaseManager.IsPurchased(Products.PlusPermanent));
            lock (Phone.SavedProperties) Assert.False(Phone.SavedProperties.ContainsKey("PurchaseList"));
        }

        [Fact]
        public void AStorePurchaseGoesToTheServerAsAnOrderWhichRefusesIt()
        {
            // A seeded in-app purchase is sent to the server as an order by Restore. The server
            // refuses it, so remove-ads stays off and a toast names the order.
            PlayStore.AddPurchase("remove_adds_0001", SkuType.Inapp, "GPA.3344-5566");
            LaunchToMain();
            Run("tap StoreButton");
            Run("tap RestoreButton");
            WaitFor("[toast] Could not verify order GPA.3344-5566 (remove_adds_0001) with the store.");
            Assert.False(PurchaseManager.IsRemoveAds());
        }

        [Fact]
        public void APromoShowsWhenThereIsNoError()
        {
            Server.PromoMsg = "Plus is half off this week";
            LaunchToMain();
            Run("tap StoreButton");
            WaitFor("[toast] Plus is half off this week");
        }

        [Fact]
        public void AnHttpErrorIsReported()
        {
            // A missing verification path shows the HTTP status in a toast, and launching still
            // goes on to the EULA.
            Settings.VerificationServerUrl = Server.Url + "/api/Missing";
            Launch();
            WaitFor("[toast] HTTP Error: NotFound(NotFound)");
            WaitFor("AcceptButton");
        }

        [Fact]
        public void AnUnreachableServerIsNamedOnTheSplash()
        {
            // Port 0 lets the system choose a free port. Nothing ever reads from or replies to
            // this listener, so the verification request cannot complete.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            Settings.VerificationServerUrl = $"http://127.0.0.1:{((IPEndPoint)silent.LocalEndpoint).Port}/api/VerifyAndroid30";
            var statuses = new List<string>();
            Launch();
            // The handler is attached on the phone's thread. It records the splash label's text on
            // every property change, so the list can hold repeats. The lambda returns 0 only to
            // satisfy Invoke.
            Phone.Invoke(() =>
            {
                var status = Application.Current.MainPage.FindByName<Label>("LoadStatus");
                status.PropertyChanged += (s, e) => statuses.Add(status.Text);
                return 0;
            }).Wait();
            WaitFor("AcceptButton");
            silent.Stop();
            Assert.Contains("Could not reach verification server....", statuses);
        }

        [Fact]
        public void ASignatureNotByTheServersKeyIsRefusedAndStoresNothing()
        {
            Launch();
            WaitFor("AcceptButton");
            // The expiry is thirty days ahead and the text follows the signed form
            // product-expiry-device, so only the signing key differs from a real result.
            var expiry = DateTimeOffset.Now.AddDays(30).ToUnixTimeMilliseconds();
            using var otherKey = RSA.Create(1024);
            var signed = Encoding.ASCII.GetBytes($"remove_adds_0001-{expiry}-{DeviceId}");
            var result = new VerificationResult
            {
                Success = true,
                PurchaseList = "remove_adds_0001",
                ValidationExpiration = expiry,
                Signature = Convert.ToBase64String(otherKey.SignData(signed, HashAlgorithmName.SHA384, RSASignaturePadding.Pkcs1))
            };
            // The check alone rejects the signature, and SetPurchases then toasts the refusal and
            // saves no purchase list.
            Assert.False(SignatureService.VerifySignature(result));
            PurchaseManager.SetPurchases(result);
            WaitFor("[toast] Signature not valid.");
            Assert.False(PurchaseManager.IsPurchased(Products.PlusPermanent));
            lock (Phone.SavedProperties) Assert.False(Phone.SavedProperties.ContainsKey("PurchaseList"));
        }
    }
}
