namespace ThrowIO
{
    /// <summary>
    /// ToString() is the text shown on shop rows.
    /// </summary>
    public enum Quality
    {
        Common,
        Rare,
        Legendary
    }
}
