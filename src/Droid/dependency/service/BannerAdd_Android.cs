/*
 * Renders the shared banner ad view on Android as an AdMob AdView. A new ad is created when the
 * renderer has no native control yet, or when the screen switches between portrait and landscape.
 * Orientation comes from the display's height-to-width ratio. It is kept in a static field shared
 * by all renderer instances, so a size change alone does not reload the ad. Nothing is shown when
 * the purchase manager reports ads removed, and setup or load errors become messages through the
 * INotify service.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TruckersSlideCalc.views.BannerAdView), typeof(TruckersSlideCalc.Droid.dependency.service.BannerAdd_Android))]
namespace TruckersSlideCalc.Droid.dependency.service
{
    /// <summary>
    /// Ad listener attached to each new AdView; only OnAdLoaded is overridden.
    /// </summary>
    class BannerAddHandler : AdListener
    {
        private ViewRenderer rend;
        private readonly AdView ad;

        public BannerAddHandler(ViewRenderer renderer, AdView adView)
        {
            rend = renderer;
            ad = adView;
        }

        public override void OnAdLoaded()
        {
            try
            {
                base.OnAdLoaded();
            }
            catch
            {
                // Turns an exception from the base callback into a user message instead of letting
                // it escape the ad SDK callback.
                DependencyService.Get<TruckersSlideCalc.dependency.INotify>().ShowMessage("Error showing banner ad.");
            }
        }
    }
    class BannerAdd_Android : Xamarin.Forms.Platform.Android.ViewRenderer
    {
        /// <summary>
        /// Static, so every renderer instance compares against the orientation last seen by any of
        /// them.
        /// </summary>
        static bool isPortrait;
        static AdView Ad;

        public BannerAdd_Android(Android.Content.Context context) : base(context)
        {
        }


        private bool CalcIsPortrait()
        {
            // The float cast avoids integer division. For example, 1920/1080 ≈ 1.78 gives
            // portrait, while 1080/1920 would otherwise be 0. A square screen (ratio 1) counts as
            // landscape.
            return ((float)Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.WidthPixels) > 1f;
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            var newOri = CalcIsPortrait();
            // A null Control means the view has never been filled, so the ad loads on first
            // sizing. After that, only a rotation reloads it, so the smart banner is sized for the
            // new width.
            if (Control == null || newOri != isPortrait)
            {
                isPortrait = newOri;
                LoadAd();
            }
        }

        void LoadAd()
        {
            if (!TruckersSlideCalc.managers.PurchaseManager.IsRemoveAds())
            {
                try
                {
                    // Each load builds a fresh AdView, which SetNativeControl then puts in place
                    // of the previous one.
                    Ad = new AdView(Context);
                    Ad.AdSize = AdSize.SmartBanner;
                    //PROD
                    Ad.AdUnitId = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
                    
                    AdListener listener = new BannerAddHandler(this, Ad);
                    Ad.AdListener = listener;

                    var builder = new AdRequest.Builder();
                    builder.AddTestDevice("TEST_DEVICE_ID_1");
                    builder.AddTestDevice("TEST_DEVICE_ID_2");
                    builder.AddTestDevice("TEST_DEVICE_ID_3");
                    
                    Ad.LoadAd(builder.Build());
                    SetNativeControl(Ad);

                }
                catch
                {
                    DependencyService.Get<TruckersSlideCalc.dependency.INotify>().ShowMessage("Error initializing banner ad.");
                }
            }

        }


    }
}
