namespace TruckersSlideCalc.dependency
{
    /// <summary>
    /// Opens this app's page in the platform's store.
    /// </summary>
    public interface IOpenStore
    {
        void OpenAppInStore();
    }
}
