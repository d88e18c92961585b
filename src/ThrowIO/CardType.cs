namespace ThrowIO
{
    /// <summary>
    /// The code names no member of this type; None is a placeholder.
    /// </summary>
    public enum CardType
    {
        None
    }
}
