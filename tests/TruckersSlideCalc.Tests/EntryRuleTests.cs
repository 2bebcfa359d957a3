/*
 * Drives the main and settings pages through phone commands to check three screen rules: weights
 * filled in from typed ones, the ad gate in front of the quick tip, and the two hole range
 * pickers. Each test starts with LaunchToMain, which accepts the EULA and waits for the banner.
 * Each command returns the screen text, and the assertions search that text.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.Gms.Ads;
using StandIn;
using TruckersSlideCalc.services.persistence;
using TruckersSlideCalc.views;
using Xamarin.Forms;
using Xunit;

namespace TruckersSlideCalc.Tests
{
    /// <summary>
    /// The rules the main and settings pages rest on, driven on the phone.
    /// </summary>
    public class EntryRuleTests : PhoneTest
    {
        [Fact]
        public void EachWeightIsDerivedFromTheTypedOnes()
        {
            LaunchToMain();
            // Each case types some weights and expects the rest to be filled in, comma-grouped and
            // read-only. For example, steer 12,000 plus drive 34,000 gives steer-drive 46,000, and
            // adding trailer 33,000 gives a gross of 79,000.
            var cases = new[]
            {
                (new[] { "SteerEntry 12000", "DriveEntry 34000", "TrailerEntry 33000" }, new[] { "SteerDriveEntry: Entry \"46,000\" read-only", "DriveTrailerEntry: Entry \"67,000\" read-only", "GrossEntry: Entry \"79,000\" read-only" }),
                (new[] { "GrossEntry 79000", "SteerEntry 12000", "TrailerEntry 33000" }, new[] { "DriveEntry: Entry \"34,000\" read-only" }),
                (new[] { "DriveTrailerEntry 67000", "TrailerEntry 33000" }, new[] { "DriveEntry: Entry \"34,000\" read-only" }),
                (new[] { "GrossEntry 79000", "SteerDriveEntry 46000" }, new[] { "TrailerEntry: Entry \"33,000\" read-only" }),
                (new[] { "GrossEntry 79000", "DriveTrailerEntry 67000", "DriveEntry 34000" }, new[] { "SteerEntry: Entry \"12,000\" read-only", "TrailerEntry: Entry \"33,000\" read-only", "SteerDriveEntry: Entry \"46,000\" read-only" }),
                (new[] { "SteerDriveEntry 46000", "SteerEntry 12000", "TrailerEntry 33000" }, new[] { "DriveEntry: Entry \"34,000\" read-only", "DriveTrailerEntry: Entry \"67,000\" read-only", "GrossEntry: Entry \"79,000\" read-only" }),
                (new[] { "SteerEntry 12000", "DriveTrailerEntry 67000" }, new[] { "GrossEntry: Entry \"79,000\" read-only" })
            };
            foreach (var (typed, derived) in cases)
            {
                // Erasing and then waiting for the cleared gross label keeps one case's values
                // from feeding into the next case's derived values.
                Run("tap BtnEraser");
                WaitFor("GrossLabel: Label \"-80,000 lbs under gross limit\"");
                var screen = "";
                // Only the screen returned by the last typing is kept, so the derived values are
                // checked after all of a case's entries are in.
                foreach (var entry in typed) screen = Run("type " + entry);
                foreach (var entry in derived) Assert.Contains(entry, screen);
            }
        }

        [Fact]
        public void WithoutAnAdTheUserWaitsThenGetsTheTipWithoutOne()
        {
            LaunchToMain();
            Run("type SteerEntry 12000");
            Run("type DriveEntry 34000");
            Run("type TrailerEntry 33000");
            Run("tap NextButton");
            // From here on no ad fills, so the next trip toward the tip has no ad to show.
            MobileAds.Fill = false;
            Run("tap BackButton");
            // The remaining wait is matched as 58 or 59 seconds, because time passes between the
            // taps.
            Assert.Matches("ALERT \"Reward Ad Not Loaded\" Try again after 5[89] seconds.", Run("tap NextButton"));
            Run("answer OK");
            Assert.Contains("ALERT \"Reward Ad Not Loaded\"", Run("tap NextButton"));
            Run("answer OK");

            // The page is fetched through Phone.Invoke, so it is the instance the phone is
            // showing.
            var main = Phone.Invoke(() => Application.Current.MainPage).Result;
            // Setting the private SkipAdAfterTime field to now ends the wait without the test
            // having to sleep.
            typeof(MainPage).GetField("SkipAdAfterTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(main, DateTime.Now);
            Assert.Contains("=== QuickTipPage", Run("tap NextButton"));
            // Across the whole run, the printed log must hold exactly one interstitial line.
            Assert.Single(Regex.Matches(Phone.Printed, "interstitial ad shown"));
        }

        [Fact]
        public void TheHoleRangeStaysConsistent()
        {
            LaunchToMain();
            Run("tap SettingsButton");
            // The later (10, 10) check shows that each pick of index 9 lands on hole 10. After
            // that the last-hole list starts at 10, so index 5 picks 15. Each pick also narrows
            // the other picker's list.
            Assert.Contains("First hole: [1] | 2 | 3 | 4 | 5 | 6 | 7 | 8 | 9 | 10\n", Run("pick MaxHole 9"));
            Assert.Contains("Last hole: [10] | 11 |", Run("pick MinHole 9"));
            Assert.Equal((10, 10), (Settings.MinHoleNumber, Settings.MaxHoleNumber));
            Assert.Contains("| [10] | 11 | 12 | 13 | 14 | 15\n", Run("pick MaxHole 5"));
            Assert.Equal((10, 15), (Settings.MinHoleNumber, Settings.MaxHoleNumber));
        }
    }
}
