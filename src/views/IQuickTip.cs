namespace TruckersSlideCalc.views
{
    /// <summary>
    /// A suggested tandem move and the axle weights it is expected to give, in pounds.
    /// </summary>
    public interface IQuickTip
    {
        int GetChangeHoleCount();
        int GetSteerAsPounds();
        int GetDriveAsPounds();
        int GetTrailerAsPounds();
        int GetGrossAsPounds();
        int GetNewHoleNumber();
        bool BlockedByMinHole();
        bool BlockedByMaxHole();
    }
}
