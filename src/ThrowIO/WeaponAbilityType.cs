namespace ThrowIO
{
    /// <summary>
    /// The order is the index into WeaponAbilitiesData.abilitiesSprites, and the lower-cased name is
    /// the localization key suffix.
    /// </summary>
    public enum WeaponAbilityType
    {
        MoreReward,
        GoesThroughTheEnemies,
        LiveChanceBonus,
        PoisonAttack,
        CandyPoison,
        GiftToEveryone,
        SpeedBonus,
        DistanceBonus,
        MoveSpeedBonus
    }
}
