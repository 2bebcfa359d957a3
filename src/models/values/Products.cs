namespace TruckersSlideCalc.models.values
{
    /// <summary>
    /// The products sold in the store; Unknown stands for an id that maps to none.
    /// </summary>
    public enum Products
    {
        Unknown,
        PlusSubMonthly,
        PlusSubAnnual,
        PlusPermanent
    }
}
