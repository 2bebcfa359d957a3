namespace TruckersSlideCalc.dependency
{
    /// <summary>
    /// Asks the user to rate the app.
    /// </summary>
    public interface IRatingRequest
    {
        void Ask();
    }
}
