/*
 * Describes one reward and applies it. Take grants money, unlocks, weapon points, a case, the
 * no-ads flag or in-app unlocks through the player and UI services. FinalNumber scales level-based
 * coin rewards, and icon and name supply display data for money and medkit rewards. Random hero
 * and weapon rewards can be pre-rolled with InitRandomReward so the prize is known before Take;
 * otherwise Take rolls them itself.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace ThrowIO
{
    [System.Serializable]
    public class Reward
    {
        public RewardType type;
        public int number;
        public int valueInt;

        /// <summary>
        /// Set only when InitRandomReward finds a candidate. It is excluded from JSON, so a loaded
        /// reward starts unset and Take rolls its own pick.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool RandomRewardInitialized { get; private set; }
        /// <summary>
        /// For MoneySoftByLevel, returns number times (half the player level rounded down, capped
        /// at 9, plus 1). For example, number 100 at level 7 gives 100 × 4 = 400, and from level 18
        /// on the multiplier stays at 10. Other types return number unchanged.
        /// </summary>
        public int FinalNumber {
            get
            {
                switch (type)
                {
                    case RewardType.MoneySoftByLevel:
                        return (number * (Mathf.Min(Core.Player.Balance.Level / 2, 9) + 1));
                    default:
                        return number;
                }
            }
        }

        /// <summary>
        /// Only random weapon and random hero rewards change here; all other types are left as they
        /// are.
        /// </summary>
        public void InitRandomReward()
        {
            switch (type)
            {
                case RewardType.RandomWeapon:
                    valueInt = 0;
                    var weapons = new List<int>();
                    // Collects at most the first five unowned weapons in list order, skipping Claw
                    // and Spicy, then picks one evenly. Random.Range with ints excludes its upper
                    // bound.
                    foreach (var weapon in Core.WeaponsData.Weapons)
                    {
                        if (!Core.Player.HasWeapon(weapon.id) && weapon.id != WeaponId.Claw && weapon.id != WeaponId.Spicy)
                        {
                            weapons.Add(weapon.id);
                            if (weapons.Count >= 5)
                                break;
                        }
                    }
                    if (weapons.Count > 0)
                    {
                        valueInt = weapons[Random.Range(0, weapons.Count)];
                        RandomRewardInitialized = true;
                    }
                    else
                    {
                        // With nothing left to give, valueInt becomes 1 and the flag stays false.
                        valueInt = 1;
                    }
                    break;
                case RewardType.RandomHero:
                    valueInt = 0;
                    var skins = new List<int>();
                    // Same rule for skins: the first five unowned skins other than Scorch, with
                    // one picked at random.
                    foreach (var skin in Core.GameData.Skins)
                    {
                        if (!Core.Player.HasSkin(skin.id) && skin.id != SkinId.Scorch)
                        {
                            skins.Add(skin.id);
                            if (skins.Count >= 5)
                                break;
                        }
                    }
                    if (skins.Count > 0)
                    {
                        valueInt = skins[Random.Range(0, skins.Count)];
                        RandomRewardInitialized = true;
                    }
                    else
                    {
                        valueInt = 1;
                    }
                    break;
            }
        }

        /// <summary>
        /// Sprite for money and medkit rewards; other types have no icon here.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Sprite icon
        {
            get
            {
                switch (type)
                {
                    case RewardType.MoneyHard:
                        return Core.GameSettings.Icons.HardMoneyBig;
                    case RewardType.MoneySoftByLevel:
                    case RewardType.MoneySoft:
                        return Core.GameSettings.Icons.SoftMoneyBig;
                    case RewardType.MedKit:
                        return Core.GameSettings.Icons.MedkitBig;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Display name for hard money, soft money and medkit. Other types, including
        /// MoneySoftByLevel, give an empty string.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string name
        {
            get
            {
                switch (type)
                {
                    case RewardType.MoneyHard:
                        return "Cyber Gems";
                    case RewardType.MoneySoft:
                        return "Cyber Coins";
                    case RewardType.MedKit:
                        return "Medkit";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// showPopup affects only the money, unlock, random hero and random weapon cases. Weapon
        /// points and cases never show the reward popup, and the no-ads reward shows one
        /// regardless.
        /// </summary>
        public void Take(bool showPopup = false)
        {
            switch (type)
            {
                case RewardType.MoneyHard:
                    Core.Player.AddMoney(MoneyType.Hard, number, "reward");
                    if (showPopup)
                    {
                        Core.UI.rewardPopup.Show(this);
                    }
                    break;
                case RewardType.MoneySoft:
                    Core.Player.AddMoney(MoneyType.Soft, number, "reward");
                    if (showPopup)
                    {
                        Core.UI.rewardPopup.Show(this);
                    }
                    break;
                case RewardType.MoneySoftByLevel:
                    // Pays the level-scaled FinalNumber rather than the raw number.
                    Core.Player.AddMoney(MoneyType.Soft, this.FinalNumber, "reward_by_level");
                    if (showPopup)
                    {
                        Core.UI.rewardPopup.Show(this);
                    }
                    break;
                case RewardType.SkinUnlock:
                    Core.Player.UnlockSkin(valueInt, "skin_unlock_reward");
                    if (showPopup)
                    {
                        Core.UI.rewardPopup.Show(this);
                    }
                    break;
                case RewardType.WeaponUnlock:
                    Core.Player.UnlockWeapon(valueInt, "weapon_unlock_reward");
                    if (showPopup)
                    {
                        Core.UI.rewardPopup.Show(this);
                    }
                    break;
                case RewardType.WeaponPoint:
                    Core.Player.WeaponUpgrades.AddWeaponPoints(valueInt, number);
                    break;
                case RewardType.SimpleCase:
                    Core.UI.openCase.Show();
                    break;
                // Sets the no-ads flag, notifies listeners and shows the second reward of the
                // noads product, so that product needs at least two rewards.
                case RewardType.NoAds:
                    Core.Player.Balance.NoAds = true;
                    Core.Player.CallOnChanged();

                    var appStoreProduct = Core.GameData.GetAppStoreProductById("noads");
                    Core.UI.rewardPopup.Show(appStoreProduct.rewards[1]);
                    break;
                // Uses the pre-rolled skin when InitRandomReward succeeded; otherwise rolls again
                // with the same rule. The skin is unlocked and equipped only if its id is positive
                // and not already owned. A roll that finds nothing leaves valueInt in place and
                // can grant nothing.
                case RewardType.RandomHero:
                    var skinId = valueInt;
                    if (!RandomRewardInitialized)
                    {
                        var skins = new List<int>();
                        foreach (var skin in Core.GameData.Skins)
                        {
                            if (!Core.Player.HasSkin(skin.id) && skin.id != SkinId.Scorch)
                            {
                                skins.Add(skin.id);
                                if (skins.Count >= 5)
                                    break;
                            }
                        }
                        if (skins.Count > 0)
                        {
                            skinId = skins[Random.Range(0, skins.Count)];
                        }
                    }
                    if (skinId > 0 && !Core.Player.HasSkin(skinId))
                    {
                        Core.Player.UnlockSkin(skinId, "random_skin_reward");
                        Core.Player.ChooseSkin(skinId);
                        if (showPopup)
                        {
                            Core.UI.rewardPopup.ShowHeroReward(skinId);
                        }
                    }
                    break;
                // Same flow as the random hero, but it unlocks and equips a weapon.
                case RewardType.RandomWeapon:
                    var weaponId = valueInt;
                    if (!RandomRewardInitialized)
                    {
                        var weapons = new List<int>();
                        foreach (var weapon in Core.WeaponsData.Weapons)
                        {
                            if (!Core.Player.HasWeapon(weapon.id) && weapon.id != WeaponId.Claw && weapon.id != WeaponId.Spicy)
                            {
                                weapons.Add(weapon.id);
                                if (weapons.Count >= 5)
                                    break;
                            }
                        }
                        if (weapons.Count > 0)
                        {
                            weaponId = weapons[Random.Range(0, weapons.Count)];
                        }
                    }
                    if (weaponId > 0 && !Core.Player.HasWeapon(weaponId))
                    {
                        Core.Player.UnlockWeapon(weaponId, "random_weapon_reward");
                        Core.Player.SetCurrentWeapon(weaponId);
                        if (showPopup)
                        {
                            Core.UI.rewardPopup.ShowWeaponReward(weaponId);
                        }
                    }
                    break;
                // Both in-app unlocks read the item id from an integer saved in PlayerPrefs under
                // a fixed key, then unlock the item and notify the matching UI screen. A missing
                // key makes GetInt return 0, and that id is passed on.
                case RewardType.UnlockSkinInApp:
                    var _skinId = PlayerPrefs.GetInt("wyxdfbt73r6wetbcrn6twebc");
                    Core.Player.UnlockSkin(_skinId, "inapp");
                    Core.UI.skins.TriggerInAppUnlock(_skinId);
                    break;
                case RewardType.UnlockWeaponInApp:
                    var _weaponId = PlayerPrefs.GetInt("m874c3t74cn832756bx64r5v");
                    Core.Player.UnlockWeapon(_weaponId, "inapp");
                    Core.UI.weapons.TriggerInAppUnlock(_weaponId);
                    break;
            }
        }
    }
}
