namespace ThrowIO
{
    /// <summary>
    /// Soft is 0, so a price without a type is never an Offer. The name goes to analytics.
    /// </summary>
    public enum MoneyType
    {
        Soft = 0,
        Hard,
        Offer
    }
}
