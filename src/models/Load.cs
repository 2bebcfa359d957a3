namespace TruckersSlideCalc.models
{
    /// <summary>
    /// One load as reported: the axle weights in pounds, the hole spacing in inches, the hole the
    /// tandems were on and when, in Unix milliseconds.
    /// </summary>
    public class Load
    {
        public int Steers { get; set; }
        public int Drives { get; set; }
        public int Trailers { get; set; }
        public int HoleInches { get; set; }
        public int CurrentHole { get; set; }
        public long Timestamp { get; set; }
    }
}
