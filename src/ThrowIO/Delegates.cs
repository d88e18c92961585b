/*
 * Callback signatures for game events. Each returns void, so subscribers only receive data and
 * send nothing back.
 */
namespace ThrowIO
{
    public delegate void OnPlayerDataChanged();

    public delegate void OnSettingsChanged();

    public delegate void OnUIStateChanged(UIState state);

    public delegate void OnConfirm();

    public delegate void OnMeUpdated();

    public delegate void OnAuthComplete(bool success);

    public delegate void OnKill(Character killer, Character victim);

    public delegate void OnDead(Character character);

    public delegate void OnChangeExp(int exp, int targetExp, int level);

    /// <summary>
    /// Health and armor arrive as shorts, each current value before its maximum.
    /// </summary>
    public delegate void OnChangeHealth(short health, short maxHealth, short armor, short maxArmor);

    public delegate void OnStatsChanged(int kills, int deaths);

    public delegate void OnSlotsUpdated(WeaponInSlot slot);
}
