namespace ThrowIO
{
    /// <summary>
    /// None is 0 (one bullet). The order is the index into BulletTypesData.bulletTypeSprites, and the
    /// lower-cased name is the localization key suffix.
    /// </summary>
    public enum BulletType
    {
        None = 0,
        DoubleTogether,
        DoubleOneByOne,
        TrippleCone,
        TrippleRightLeft
    }
}
