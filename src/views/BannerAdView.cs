using Xamarin.Essentials;
using Xamarin.Forms;

namespace TruckersSlideCalc.views
{
    public class BannerAdView : ContentView
    {
        public BannerAdView()
        {
            // setting explicit width doesn't work in droid, so only for iOS:
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Width is still -1 before layout, so this sets the default width request rather
                // than a measured width.
                WidthRequest = Width;
            }

            // Banners are set to Smart banners, which are bigger than expected.
            HeightRequest = GetSmartBannerHeight();
        }

        /// <summary>
        /// Height in device-independent units, e.g. 2400 px at density 3 is 800, which gives 90.
        /// </summary>
        public static int GetSmartBannerHeight()
        {
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            var metricsRect = displayInfo.Height / displayInfo.Density; //device independent pixels

            if (metricsRect <= 400f)
            { //320x50 Banner on Phones and Tablets small
                return 32;
            }
            else if (metricsRect <= 720f)
            { //Full Banner 468x60 on Tablets 728x90 Leaderboard on tablets
                return 50;
            }
            else
            { //W728px x H90px on tablets
                return 90;
            }
        }
    }
}
