using System.Reflection;
using System.Threading.Tasks;
using StandIn;
using TruckersSlideCalc.dependency;
using TruckersSlideCalc.Droid.dependency.service;
using TruckersSlideCalc.models.values;
using Xamarin.Forms;
using Xunit;

namespace TruckersSlideCalc.Tests
{
    /// <summary>
    /// The Android services, reached through DependencyService once MainActivity's own OnCreate
    /// has run Forms.Init.
    /// </summary>
    public class AndroidServiceTests : PhoneTest
    {
        public AndroidServiceTests()
        {
            Launch();
            WaitFor("AcceptButton");
        }

        [Fact]
        public async Task ProductInfoIsTheStoresListingAndEmptyForAnUnlistedId()
        {
            var purchases = DependencyService.Get<IPurchases>();
            var annual = await purchases.GetProductInfo(Products.PlusSubAnnual);
            Assert.Equal(("slide_calc_annual_sub_0001", "$14.99", "Plus Annual"), (annual.ProductId, annual.Price, annual.Title));
            Assert.Equal("No ads and the max trailer weight target.", annual.Description);
            var unknown = await purchases.GetProductInfo(Products.Unknown);
            // An id with no store listing yields four empty strings, not null fields.
            Assert.Equal(("", "", "", ""), (unknown.ProductId, unknown.Price, unknown.Title, unknown.Description));
        }

        [Fact]
        public void TheInterstitialIsNotReadyBeforeItsFirstLoadAndCallsBackOnceClosed()
        {
            // Ad is static, so an ad loaded by an earlier test in this process would still be
            // there; clearing it through reflection makes IsReady start false.
            typeof(Interstitial_Android).GetField("Ad", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            var ad = DependencyService.Get<IInterstitial>();
            Assert.False(ad.IsReady());
            WaitUntil(ad.IsReady, "the ad loaded");
            var closed = 0;
            // Show runs on the phone's main thread through Invoke and must return true; the
            // callback raises closed to 1 only once the ad has closed.
            Assert.True(Phone.Invoke(() => ad.Show(() => closed++)).Result);
            WaitUntil(() => closed == 1, "the ad closed");
            Assert.Contains("[ad] interstitial ad shown\n[ad] interstitial ad closed", Phone.Printed);
        }

        [Fact]
        public void TheStorePageOpensOnTheWebWhenNoAppTakesIt()
        {
            DependencyService.Get<IOpenStore>().OpenAppInStore();
            WaitFor("[browser] https://play.google.com/store/apps/details?id=com.dorvoza.truckersSlideCalc");
            Assert.DoesNotContain("Could not launch page.", Phone.Printed);
        }

        [Fact]
        public void MessagesReachTheUserAsToasts()
        {
            DependencyService.Get<INotify>().ShowMessage("Scale ticket saved");
            WaitFor("[toast] Scale ticket saved");
        }
    }
}
