using System.Linq;
using Android.Gms.Ads;
using StandIn;
using TruckersSlideCalc.dependency;
using TruckersSlideCalc.services.persistence;
using TruckersSlideCalc.views;
using Xamarin.Forms;
using Xunit;

namespace TruckersSlideCalc.Tests
{
    /// <summary>
    /// What a user does with the app, each started from MainActivity on the stand-in phone.
    /// </summary>
    public class AppTests : PhoneTest
    {
        [Fact]
        public void StartShowsTheSplashWhilePurchasesAreCheckedThenTheEula()
        {
            // The first screen still has the splash logo, and a second later the EULA is not up,
            // because it waits for the purchase check to finish.
            Assert.Contains("LogoImage: Image logo", Launch());
            Assert.DoesNotContain("AcceptButton", Run("wait 1000"));
            var eula = WaitFor("AcceptButton");
            Assert.Contains("Done checking purchases", Phone.Printed);
            Assert.DoesNotContain("LogoImage", eula);
            Assert.Contains("Acceptance\nYOU ACCEPT", eula);
        }

        [Fact]
        public void TheEulaMustBeAcceptedOnceForThisVersion()
        {
            Launch();
            WaitFor("AcceptButton");
            var decline = Application.Current.MainPage.FindByName<Button>("DeclineButton");
            bool? enabledOnMainThread = null;
            // The handler records whether Decline was enabled again on the phone's main thread;
            // the test later requires that it was.
            decline.PropertyChanged += (sender, e) => { if (e.PropertyName == "IsEnabled" && decline.IsEnabled) enabledOnMainThread = Phone.OnMainThread; };
            Run("tap DeclineButton");
            // The alert has an empty title and a single OK button: Describe prints the accept
            // button only when there is one, so [OK] here is the cancel button.
            Assert.Contains("ALERT \"\" You must accept the EULA to use this app. [OK]", WaitFor("ALERT"));
            Run("answer OK");
            WaitUntil(() => enabledOnMainThread != null, "Decline enabled again");
            Assert.True(enabledOnMainThread);
            // The screen printed right after the tap already shows Accept disabled, so it cannot
            // be tapped twice while the main page loads.
            Assert.Contains("AcceptButton: Button \"Accept\" (disabled)", Run("tap AcceptButton"));
            WaitFor("=== MainPage");

            // Relaunching goes straight to the main page, because the acceptance is kept for the
            // process; Printed holds only this launch's lines, so the missing AcceptButton is this
            // launch's.
            Launch();
            WaitFor("=== MainPage");
            Assert.DoesNotContain("AcceptButton", Phone.Printed);
        }

        [Fact]
        public void TypedWeightsDeriveTheOthersAgainstTheirLimits()
        {
            LaunchToMain();
            // Worked: steer 12,000 and steer+drive 45,000 give drives 33,000; gross 81,000 gives
            // trailers 81,000 - 45,000 = 36,000 and drive+trailer 69,000. The expected labels
            // imply limits of 34,000 for drives and trailers and 80,000 gross, so drives are 1,000
            // under, trailers 2,000 over and gross 1,000 over.
            Run("type SteerEntry 12000");
            Run("type SteerDriveEntry 45000");
            var screen = Run("type GrossEntry 81000");
            Assert.Contains("DriveEntry: Entry \"33,000\" read-only #FF9E9E9E", screen);
            Assert.Contains("DriveLabel: Label \"-1,000\" Green", screen);
            Assert.Contains("TrailerEntry: Entry \"36,000\" read-only Red", screen);
            Assert.Contains("TrailerLabel: Label \"+2,000\" Red", screen);
            Assert.Contains("DriveTrailerEntry: Entry \"69,000\" read-only", screen);
            Assert.Contains("GrossLabel: Label \"+1,000 lbs over gross limit\" Red", screen);
            Assert.Contains("NextButton: ImageButton btn_next\n", screen);

            // With no second word Touch types an empty text, which clears the derived entries and
            // disables Next with its inactive image.
            screen = Run("type SteerDriveEntry");
            Assert.Contains("DriveEntry: Entry \"\" #FF212121", screen);
            Assert.Contains("TrailerEntry: Entry \"\"", screen);
            Assert.Contains("NextButton: ImageButton btn_next_inactive (disabled)", screen);
        }

        [Fact]
        public void SwitchingUnitsConvertsTypedWeightsAfterAsking()
        {
            LaunchToMain();
            // With nothing typed, switching to kilograms converts without asking; the steer label
            // reads -5,443, that is 12,000 lbs (about 5,443 kg) still to go.
            Assert.Contains("SteerLabel: Label \"-5,443\"", Run("pick WeightType 1"));
            Assert.DoesNotContain("Changing Unit", Phone.Printed);

            Run("type SteerEntry 5000");
            // Once a weight is typed, switching back to pounds asks which unit the typed numbers
            // are in. Answering Kilograms converts 5,000 kg to 11,023 lbs, and the stored value is
            // kept in pounds.
            Assert.Contains("ALERT \"Changing Unit\" Are these weights currently in pounds or kilograms?\n\n     steers: 5,000", Run("pick WeightType 0"));
            Assert.Contains("SteerEntry: Entry \"11,023\"", Run("answer Kilograms"));
            Assert.Equal(11023, TruckData.SteersAsLbs);
        }

        [Fact]
        public void HoleChoicesAreKeptAndSpacingFollowsItsUnit()
        {
            LaunchToMain();
            Run("type SteerEntry 12000");
            // Picker indexes are positions in the item lists: HoleNum 12 selects hole 12, and
            // spacing index 0 is kept when the unit turns to cm, giving 10 of 10 | 15.
            Run("pick HoleNum 12");
            Run("pick HoleSpacing 0");
            Assert.Contains("HoleSpacing: Picker Hole spacing: [10] | 15", Run("pick HoleSpacingType 1"));

            Run("tap SettingsButton");
            // Leaving for settings and coming back keeps the hole, spacing index and spacing unit.
            // Switching to inches keeps index 0 and shows 4 of 4 | 6.
            var screen = Run("tap BackButton");
            Assert.Contains("| [12] |", screen);
            Assert.Contains("Spacing unit: inches | [cm]", screen);
            Assert.Contains("Hole spacing: [4] | 6", Run("pick HoleSpacingType 0"));
            Assert.Equal(12, TruckData.OriginalHole);
        }

        [Fact]
        public void TheEraserClearsWeightsAndRestoresTheDefaults()
        {
            LaunchToMain();
            Run("type SteerEntry 12000");
            Run("pick HoleNum 5");
            Run("pick HoleSpacing 0");
            Run("pick HoleSpacingType 1");
            Run("tap BtnEraser");
            // The eraser clears the weights and resets the hole to --, the spacing to 6 inches and
            // the unit to lbs; the test waits for the reset hole because it may not be drawn at
            // once.
            var screen = WaitFor("Current hole: [--]");
            Assert.Contains("SteerEntry: Entry \"\"", screen);
            Assert.Contains("Hole spacing: 4 | [6]", screen);
            Assert.Contains("Spacing unit: [inches] | cm", screen);
            Assert.Contains("Weight unit: [lbs] | kgs", screen);
            Assert.Equal(0, TruckData.SteersAsLbs);
        }

        [Fact]
        public void NextRefusesAnAxleOutOfRangeElseShowsAnAdThenTheTipAndReportsTheLoad()
        {
            LaunchToMain();
            Run("type SteerEntry 4000");
            Run("type DriveEntry 34000");
            Run("type TrailerEntry 33000");
            // A 4,000 lb steer axle is refused with an alert before any ad or tip.
            Assert.Contains("ALERT \"Steer Axle out of Range\" Your steer axle of 4,000 lbs appears to be invalid.", Run("tap NextButton"));
            Run("answer OK");
            Run("type SteerEntry 12000");
            // With the steer at 12,000 the tap shows the interstitial, which closes, and then the
            // QuickTipPage.
            Assert.Contains("=== QuickTipPage", Run("tap NextButton"));
            Assert.Contains("[ad] interstitial ad shown\n[ad] interstitial ad closed", Phone.Printed);
            var deviceId = DependencyService.Get<IPurchases>().GetDeviceId();
            WaitUntil(() => Server.Loads.ContainsKey(deviceId) && Server.Loads[deviceId].Last().Contains("\"Trailers\":33000"));
            Assert.StartsWith("{\"Steers\":12000,\"Drives\":34000,\"Trailers\":33000,\"HoleInches\":6,\"CurrentHole\":0,", Server.Loads[deviceId].Last());
        }

        [Fact]
        public void TheQuickTipSuggestsAHoleAndBackReturns()
        {
            LaunchToMain();
            Run("pick HoleNum 10");
            Run("type SteerEntry 12000");
            Run("type DriveEntry 34000");
            Run("type TrailerEntry 35000");
            // Worked: 12,000 + 34,000 + 35,000 = 81,000, which is 1,000 over gross. The tip moves
            // the truck from hole 10 to 13, and 3 holes of 6 inches is 18 inches, 1 foot 6 inches.
            // The steers then carry 12,047, 47 over.
            var tip = Run("tap NextButton");
            Assert.Contains("TitleText: Label \"Quick Tip - Targeting Balanced Load\"", tip);
            Assert.Contains("TipText: Label \"Your truck is over gross limit\n(remove 1,000 lbs to get legal)\"", tip);
            Assert.Contains("Pull truck forward to hole 13 (+3 holes)\n(1 foot, 6 inches)", tip);
            Assert.Contains("12,047 lbs on your steers (47 over)", tip);
            Assert.Contains("*Make a purchase in settings to remove ads", tip);
            Assert.Contains("=== MainPage", Run("tap BackButton"));

            // The second target needs the next interstitial loaded, since Next goes through an ad
            // before the tip.
            TruckData.BalanceAlgorithm = 1;
            WaitUntil(DependencyService.Get<IInterstitial>().IsReady, "the next ad");
            tip = Run("tap NextButton");
            Assert.Contains("Quick Tip - Targeting Max Trailer Weight", tip);
            Assert.Contains("Pull truck forward to hole 13 (+3 holes)", tip);
        }

        [Fact]
        public void BalanceHelpExplainsBothTargetsAndOffersThePurchase()
        {
            LaunchToMain();
            // The help alert's accept button is Purchase and its cancel Close; answering Purchase
            // opens the PurchasePage.
            var screen = Run("tap BalanceHelpBtn");
            Assert.Contains("ALERT \"Target Balance Options\" DRIVE AND TRAILER EQUAL", screen);
            Assert.Contains("MAXIMIZE TRAILER WEIGHT(Plus Users)", screen);
            Assert.Contains("[Purchase] [Close]", screen);
            Assert.Contains("=== PurchasePage", Run("answer Purchase"));
        }

        [Fact]
        public void SettingsAreTypedInTheDefaultUnitAndMainPageReloads()
        {
            LaunchToMain();
            Run("tap SettingsButton");
            Run("type SteerLimit 13000");
            Run("pick OveragePicker 4");
            Run("pick DefaultHoleSpacingType 1");
            // Settings are entered in pounds and shown in the chosen unit. 13,000 lbs shows as
            // 5,897 kg. Overage index 4 is 91 kg in a list that steps by about 22.7 kg (50 lbs). A
            // free user is offered only the equal-balance target. The stored limit stays 13,000
            // lbs.
            var screen = Run("pick WeightType 1");
            Assert.Contains("WeightLimitLabel: Label \"Weight Limits (KGS)\"", screen);
            Assert.Contains("SteerLimit: Entry \"5,897\"", screen);
            Assert.Contains("Overage (KGS): 0 | 23 | 45 | 68 | [91] | 113 | 136", screen);
            Assert.Contains("Default hole spacing: 10 | [15]", screen);
            Assert.Contains("BalancePref: Picker Default target: [drive and trailer equal]", screen);
            Assert.DoesNotContain("maximize trailer weight", screen);
            Assert.Equal(13000, Settings.SteerLimitAsLbs);

            // Back on the main page the new defaults apply: kgs, cm spacing, and a steer label of
            // -5,897 against the 13,000 lb limit.
            screen = Run("tap BackButton");
            Assert.Contains("Weight unit: lbs | [kgs]", screen);
            Assert.Contains("Hole spacing: 10 | [15]", screen);
            Assert.Contains("SteerLabel: Label \"-5,897\"", screen);
        }

        [Fact]
        public void ThePurchasePageListsPricesAndEveryPurchaseEndsUnpaid()
        {
            LaunchToMain();
            var page = Run("tap StoreButton");
            Assert.Contains("PlusMonthlyDesc: Label \"$1.99 per month. No ads and the max trailer weight target.\"", page);
            Assert.Contains("PlusAnnualDesc: Label \"$14.99 per year.", page);
            Assert.Contains("PlusPermDesc: Label \"$29.99. No ads and the max trailer weight target, for good.\"", page);

            Run("tap PlusAnnualGrid");
            Assert.Equal(page, Run("wait 300"));
            Assert.Contains("[store] Plus Annual for $14.99: the buyer backs out", Phone.Printed);

            Run("tap EulaButton");
            Run("tap PrivacyButton");
            Assert.Contains("[browser] https://slidecalc.example/Drivers/SlideCalcEULA\n", Phone.Printed);
            Assert.Contains("[browser] https://slidecalc.example/Drivers/SlideCalcPrivacy\n", Phone.Printed);
        }

        [Fact]
        public void RestoreToastsAndRedrawsWhenTheAnswerArrives()
        {
            LaunchToMain();
            Run("tap StoreButton");
            // Relisting the monthly plan at $0.99 before Restore checks that the page redraws from
            // the listing fetched when the answer arrives.
            PlayStore.List("slide_calc_monthly_sub_0001", Android.BillingClient.Api.SkuType.Subs, "Plus Monthly", "Now cheaper.", "$0.99");
            Run("tap RestoreButton");
            Assert.Contains("[toast] Restoring Purchases...", Phone.Printed);
            Assert.Contains("PlusMonthlyDesc: Label \"$0.99 per month. Now cheaper.\"", WaitFor("$0.99"));
        }

        [Fact]
        public void AfterTwentyTipsTheAppAsksOnceForARating()
        {
            // A count of 20 before launch brings up the rating alert on the first main page.
            TruckData.QuickTipCount = 20;
            var screen = LaunchToMain();
            Assert.Contains("ALERT \"Like this app? Give us a quick rating!\" We won't ask you again on this device's install. [Sure!] [No Thanks]", screen);
            Run("answer Sure!");
            WaitFor("[browser] https://play.google.com/store/apps/details?id=com.dorvoza.truckersSlideCalc");

            // After answering, a return to the main page asks no more.
            Run("tap SettingsButton");
            Assert.DoesNotContain("ALERT", Run("tap BackButton"));
        }

        [Fact]
        public void AFreeUsersMainPageShowsABanner()
        {
            // With Fill false no banner loads, and Describe prints "banner ad" only for a loaded
            // AdView. The second launch skips the EULA and, with Fill true, shows the banner.
            MobileAds.Fill = false;
            Launch();
            WaitFor("AcceptButton");
            Run("tap AcceptButton");
            Assert.DoesNotContain("banner ad", WaitFor("=== MainPage"));
            MobileAds.Fill = true;
            Launch();
            Assert.Contains("BannerAd: banner ad", WaitFor("BannerAd"));
        }

        [Fact]
        public void TheChosenThemeAppliesAtOnceAtStartAndOnResume()
        {
            LaunchToMain();
            Run("tap SettingsButton");
            // Theme 1 gives the light text color #FFEEEEEE at once, and it is kept at the next
            // launch's first screen.
            Assert.Contains("WeightLimitLabel: Label \"Weight Limits (LBS)\" #FFEEEEEE", Run("pick ThemePref 1"));
            Assert.Matches("LoadStatus: Label \".*\" #FFEEEEEE", Launch());
            WaitFor("=== MainPage");

            Run("tap SettingsButton");
            // Theme 2 follows the system. After the system turns dark the screen still contains
            // #FF212121 until the app resumes, and then shows #FFEEEEEE.
            Run("pick ThemePref 2");
            Run("system-theme dark");
            Assert.Contains("#FF212121", Run("show"));
            Assert.Contains("#FFEEEEEE", Run("resume"));
            // SystemTheme is static on Phone, so it is set back to light for the tests that
            // follow.
            Run("system-theme light");
        }

        [Fact]
        public void AnAspectRatioContainerIsAsHighAsItsWidthTimesTheRatio()
        {
            Launch();
            WaitFor("AcceptButton");
            var container = new AspectRatioContainer { AspectRatio = 0.5625 };
            // Worked: a width of 360 times a ratio of 0.5625 requests a height of 202.5, with the
            // height left unconstrained.
            Assert.Equal(202.5, container.Measure(360, double.PositiveInfinity).Request.Height);
        }
    }
}
