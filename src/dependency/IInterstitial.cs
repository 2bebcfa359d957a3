namespace TruckersSlideCalc.dependency
{
    /// <summary>
    /// Called once a shown ad has closed.
    /// </summary>
    public delegate void OnAdComplete();

    /// <summary>
    /// A full-screen ad shown between inputs for users without a purchase.
    /// </summary>
    public interface IInterstitial
    {
        void Init();
        bool IsReady();
        bool Show(OnAdComplete onAdComplete);
    }
}
