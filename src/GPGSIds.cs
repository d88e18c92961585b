/// <summary>
/// Maps each achievement name to the identifier string passed to the games service. Every member is
/// a const string. C# copies const values into calling assemblies at compile time, so any code that
/// uses a changed value must be rebuilt to see it. Nothing in the class computes or checks these
/// values. Lookups happen by member name at compile time, not by reflection, so renaming a member
/// breaks every caller that uses it.
/// </summary>
public static class GPGSIds
{
    public const string achievement_10_000_throws = "YOUR_ACHIEVEMENT_ID_10_000_THROWS";
    public const string achievement_50_throws = "YOUR_ACHIEVEMENT_ID_50_THROWS";
    public const string achievement_3_games = "YOUR_ACHIEVEMENT_ID_3_GAMES";
    public const string achievement_1_000_kills = "YOUR_ACHIEVEMENT_ID_1_000_KILLS";
    public const string achievement_1_000_throws = "YOUR_ACHIEVEMENT_ID_1_000_THROWS";
    public const string achievement_50k_coins = "YOUR_ACHIEVEMENT_ID_50K_COINS";
    public const string achievement_5_heroes = "YOUR_ACHIEVEMENT_ID_5_HEROES";
    public const string achievement_15_weapons = "YOUR_ACHIEVEMENT_ID_15_WEAPONS";
    public const string achievement_triple_kill = "YOUR_ACHIEVEMENT_ID_TRIPLE_KILL";
    public const string achievement_15_heroes = "YOUR_ACHIEVEMENT_ID_15_HEROES";
    public const string achievement_double_kill = "YOUR_ACHIEVEMENT_ID_DOUBLE_KILL";
    public const string achievement_10_kills = "YOUR_ACHIEVEMENT_ID_10_KILLS";
    public const string achievement_1_000_coins = "YOUR_ACHIEVEMENT_ID_1_000_COINS";
    public const string achievement_tutorial = "YOUR_ACHIEVEMENT_ID_TUTORIAL";
    public const string achievement_2_weapons = "YOUR_ACHIEVEMENT_ID_2_WEAPONS";
    public const string achievement_5_weapons = "YOUR_ACHIEVEMENT_ID_5_WEAPONS";
    public const string achievement_50_games = "YOUR_ACHIEVEMENT_ID_50_GAMES";
    public const string achievement_butcher = "YOUR_ACHIEVEMENT_ID_BUTCHER";
    public const string achievement_2_heroes = "YOUR_ACHIEVEMENT_ID_2_HEROES";
    public const string achievement_1_000_games = "YOUR_ACHIEVEMENT_ID_1_000_GAMES";
    public const string achievement_100_kills = "YOUR_ACHIEVEMENT_ID_100_KILLS";
    public const string achievement_1_000k_coins = "YOUR_ACHIEVEMENT_ID_1_000K_COINS";
}
