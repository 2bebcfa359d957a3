// Stands in for Google Mobile Ads: the ad network fills each request a moment after it is made,
// a loaded banner shows on the phone's screen, and a shown interstitial shows, then closes.
using System.Threading.Tasks;
using Android.Content;
using StandIn;

namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        /// <summary>
        /// Whether the network has ads to serve; without, every request fails with no fill.
        /// </summary>
        public static bool Fill { get; set; } = true;

        public static void Initialize(Context context, string applicationId)
        {
        }

        /// <summary>
        /// Answers a request on the phone's main thread once the network has replied, a second on.
        /// </summary>
        internal static void Request(System.Action<bool> answer)
        {
            Task.Delay(1000).ContinueWith(t => Phone.Post(() => answer(Fill)));
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId) => this;

            public AdRequest Build() => new AdRequest();
        }
    }

    public abstract class AdListener : Java.Lang.Object
    {
        public virtual void OnAdLoaded()
        {
        }

        public virtual void OnAdClosed()
        {
        }

        public virtual void OnAdFailedToLoad(int errorCode)
        {
        }
    }

    public class AdView : Views.View
    {
        public AdView(Context context) : base(context)
        {
        }

        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public bool IsLoaded { get; private set; }

        public void LoadAd(AdRequest request)
        {
            MobileAds.Request(filled =>
            {
                IsLoaded = filled;
                if (filled) AdListener?.OnAdLoaded();
                else AdListener?.OnAdFailedToLoad(3);
            });
        }
    }

    public class InterstitialAd
    {
        public InterstitialAd(Context context)
        {
        }

        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public bool IsLoading { get; private set; }
        public bool IsLoaded { get; private set; }

        public void LoadAd(AdRequest request)
        {
            IsLoading = true;
            MobileAds.Request(filled =>
            {
                IsLoading = false;
                IsLoaded = filled;
                if (filled) AdListener?.OnAdLoaded();
                else AdListener?.OnAdFailedToLoad(3);
            });
        }

        /// <summary>
        /// The ad covers the screen until the user closes it, which the phone does at once.
        /// </summary>
        public void Show()
        {
            if (!IsLoaded) return;
            IsLoaded = false;
            Phone.Print("[ad] interstitial ad shown");
            Phone.Post(() =>
            {
                Phone.Print("[ad] interstitial ad closed");
                AdListener?.OnAdClosed();
            });
        }
    }
}

namespace Android.Gms.Ads.Reward
{
    public interface IRewardItem
    {
    }

    public interface IRewardedVideoAdListener
    {
        void OnRewarded(IRewardItem reward);
        void OnRewardedVideoAdClosed();
        void OnRewardedVideoAdFailedToLoad(int errorCode);
        void OnRewardedVideoAdLeftApplication();
        void OnRewardedVideoAdLoaded();
        void OnRewardedVideoAdOpened();
        void OnRewardedVideoStarted();
        void OnRewardedVideoCompleted();
    }
}
