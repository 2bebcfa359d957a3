namespace TruckersSlideCalc.dependency
{
    /// <summary>
    /// Network helpers of the platform.
    /// </summary>
    public interface INetworkTools
    {
    }
}
