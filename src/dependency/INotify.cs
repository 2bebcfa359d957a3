namespace TruckersSlideCalc.dependency
{
    /// <summary>
    /// Shows a short message to the user; each platform registers its own.
    /// </summary>
    public interface INotify
    {
        void ShowMessage(string message);
    }
}
