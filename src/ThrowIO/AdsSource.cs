namespace ThrowIO
{
    /// <summary>
    /// Values are the ids of the remote "id,target" ads config and are saved as int.
    /// </summary>
    public enum AdsSource
    {
        unity = 1,
        admob = 2
    }
}
