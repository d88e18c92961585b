namespace ThrowIO
{
    /// <summary>
    /// Names are the values used in the data files.
    /// </summary>
    public enum RewardType
    {
        MoneySoft,
        MoneyHard,
        MoneySoftByLevel,
        SkinUnlock,
        WeaponUnlock,
        WeaponPoint,
        SimpleCase,
        NoAds,
        RandomHero,
        RandomWeapon,
        UnlockSkinInApp,
        UnlockWeaponInApp,
        MedKit
    }
}
