namespace TruckersSlideCalc.models.values
{
    /// <summary>
    /// Integer codes for the hole spacing unit. Persisted or compared values depend on these
    /// numbers staying fixed.
    /// </summary>
    public class HoleDistanceUnit
    {
        /// <summary>
        /// Default unit, because int fields start at zero.
        /// </summary>
        public const int INCHES = 0;
        public const int CENTIMETERS = 1;
    }
}
