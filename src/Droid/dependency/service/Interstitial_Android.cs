/*
 * Registers an Android interstitial ad service with the Xamarin.Forms DependencyService, so shared
 * code can show an ad and be told when it closes. Init creates one static InterstitialAd on first
 * use and starts loading it. IsReady, Show and the catch path in Show call LoadAd again, so
 * another request starts whenever none is loading or loaded. Show stores the caller's callback,
 * and OnAdClosed passes through OnRewardedVideoAdClosed to invoke it.
 */
using System;
using Android.App;
using Android.Gms.Ads;
using Android.Gms.Ads.Reward;
using TruckersSlideCalc.dependency;
using Xamarin.Forms;

[assembly: Dependency(typeof(TruckersSlideCalc.Droid.dependency.service.Interstitial_Android))]
namespace TruckersSlideCalc.Droid.dependency.service
{
	public class Interstitial_Android : AdListener, IInterstitial, IRewardedVideoAdListener
	{
        /// <summary>
        /// Shared by all instances, but only the instance that first creates it becomes its
        /// listener, so close events reach that instance's onAdComplete.
        /// </summary>
        private static InterstitialAd Ad;
        private OnAdComplete onAdComplete;

        public void Init()
        {
            if (Ad == null)
            {
                Ad = new InterstitialAd(Android.App.Application.Context);
                Ad.AdUnitId = "YOUR_AD_UNIT_ID";
                // Close events arrive through the ad listener, so OnAdClosed runs the completion
                // callback.
                Ad.AdListener = this;
            }
            LoadAd();
        }

        private void LoadAd()
        {
            // Skips the request while one is in flight or an ad is already loaded, so repeated
            // calls from Init, IsReady and Show don't stack requests.
            if (!Ad.IsLoading && !Ad.IsLoaded)
            {
                try
                {
                    var builder = new AdRequest.Builder();
                    builder.AddTestDevice("YOUR_TEST_DEVICE_ID");
                    Ad.LoadAd(builder.Build());
                }
                catch (Exception ex)
                {
                    DependencyService.Get<INotify>().ShowMessage("Error initializing ad.");
                }
            }
        }

        public bool IsReady()
        {
            if (Ad == null)
            {
                // Loading is asynchronous, so the first call returns false even though Init has
                // just started a load.
                Init();
                return false;
            }
            return Ad.IsLoaded;
        }

        public override void OnAdClosed()
        {
            OnRewardedVideoAdClosed();
        }

        public bool Show(OnAdComplete onAdComplete)
        {
            bool success = false;
            try
            {
                if (IsReady())
                {
                    this.onAdComplete = onAdComplete;
                    Ad.Show();
                    success = true;
                }
                // Runs whether or not an ad was shown, so an ad that isn't ready is requested
                // again.
                LoadAd();
            }
            catch (Exception ex)
            {
                DependencyService.Get<INotify>().ShowMessage("Problem showing ad. Please try again in one minute.");
                LoadAd();
                // Reports success after an exception, so the caller carries on as if the ad had
                // been handled.
                success = true;
            }
            return success;
        }

        public void OnRewarded(IRewardItem reward)
        {
            
        }

        public void OnRewardedVideoAdClosed()
        {
            // Null until Show succeeds once. It is never cleared, so later closes call the same
            // callback.
            if (onAdComplete != null)
            {
                onAdComplete();
            }
        }

        public void OnRewardedVideoAdFailedToLoad(int errorCode)
        {
            
        }

        public void OnRewardedVideoAdLeftApplication()
        {
            
        }

        public void OnRewardedVideoAdLoaded()
        {
            
        }

        public void OnRewardedVideoAdOpened()
        {
            
        }

        public void OnRewardedVideoStarted()
        {
            
        }

        public void OnRewardedVideoCompleted()
        {
            
        }
    }
}
