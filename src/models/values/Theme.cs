namespace TruckersSlideCalc.models.values
{
    /// <summary>
    /// The colour theme; the order matches the theme picker in settings, and Inherit follows the
    /// system theme.
    /// </summary>
    public enum Theme
    {
        Light,
        Dark,
        Inherit
    }
}
