using System;
using System.Threading;
using Android.Gms.Ads;
using StandIn;
using TruckersSlideCalc.Droid;
using Xamarin.Essentials;
using Xunit;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TruckersSlideCalc.Tests
{
    /// <summary>
    /// Each test starts from a freshly installed app, set up as the start sets it up, and drives
    /// the stand-in phone with the phone's own commands.
    /// </summary>
    public abstract class PhoneTest
    {
        protected static readonly Server Server = new Server();

        protected PhoneTest()
        {
            Preferences.Clear();
            lock (Phone.SavedProperties) Phone.SavedProperties.Clear();
            PlayStore.ClearPurchases();
            MobileAds.Fill = true;
            Server.PromoMsg = null;
            Start.Prepare(Server);
        }

        protected static string Run(string command) => Phone.Run(command);

        protected static string Launch()
        {
            Phone.Launch(new MainActivity());
            return Run("show");
        }

        /// <summary>
        /// Launches and accepts the EULA as a new user does; returns the main page once its banner
        /// has loaded.
        /// </summary>
        protected static string LaunchToMain()
        {
            Launch();
            WaitFor("AcceptButton");
            Run("tap AcceptButton");
            return WaitFor("BannerAd: banner ad");
        }

        /// <summary>
        /// Waits until the screen shows the text or the phone has printed it since the launch.
        /// </summary>
        protected static string WaitFor(string text)
        {
            string screen = null;
            WaitUntil(() => (screen = Run("show")).Contains(text) || Phone.Printed.Contains(text), text);
            return screen;
        }

        protected static void WaitUntil(Func<bool> condition, string what = "the condition")
        {
            for (var i = 0; i < 50; i++)
            {
                if (condition()) return;
                Thread.Sleep(200);
            }
            throw new XunitException($"Never saw {what} in:\n{Phone.Printed}");
        }
    }
}
