/*
 * Weapon configuration asset. WeaponsData holds the weapon stats and views and, after Init, looks
 * them up by id. WeaponData carries one weapon's stats, abilities and upgrade list, and
 * WeaponUpgrade describes one upgrade step. WithUpgradeLevel builds a copy of a weapon with its
 * first n upgrades added. Power and Accuracy turn the stats into whole numbers, and the upgrade
 * bonus methods compare against those numbers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ThrowIO
{
    [CreateAssetMenu(fileName = "WeaponsData", menuName = "Data/WeaponsData")]
    public class WeaponsData : ScriptableObject
    {
        public float baseBulletTravelDistance;
        public WeaponData[] Weapons;
        public WeaponView[] Views;

        Dictionary<int, WeaponData> weapons;
        Dictionary<int, WeaponView> views;

        /// <summary>
        /// Must run before GetWeapon or GetView. A duplicate id in either array throws on Add.
        /// </summary>
        public void Init()
        {
            weapons = new Dictionary<int, WeaponData>();
            views = new Dictionary<int, WeaponView>();

            foreach (var weapon in Weapons)
            {
                weapons.Add(weapon.id, weapon);
            }

            foreach (var view in Views)
            {
                views.Add(view.id, view);
                // Each view gets a pool of three for its prefab and, when a bullet prefab is set,
                // a pool of twenty for it.
                Core.CreatePool(view.prefab, 3);

                if (view.bulletPrefab)
                {
                    Core.CreatePool(view.bulletPrefab, 20);
                }
            }
        }

        public WeaponData GetWeapon(int id)
        {
            // An unknown id logs an error and returns a new WeaponData instead of null. That
            // object has zeroed stats, null arrays and the default rotation speed of 700.
            if (weapons.ContainsKey(id))
                return weapons[id];

            Debug.LogError("not found weapon data" + id);
            return new WeaponData();
        }

        public WeaponView GetView(int id)
        {
            // An unknown id likewise returns a new view with default field values.
            if (views.ContainsKey(id))
                return views[id];

            Debug.LogError("not found weapon view" + id);
            return new WeaponView();
        }
    }

    [Serializable]
    public class WeaponData
    {
        public int id;
        public string name;
        public Price price;
        public Quality quality;

        public float shotsPerSecond;
        public float fireSpread;
        public float damage;
        public float rotationSpeed = 700;

        public BulletType specialBullet;

        public WeaponAbility[] abilities;

        public int levelLock;
        /// <summary>
        /// Locked while the player's level is below levelLock, so levelLock 5 is locked at level 4
        /// and open at level 5.
        /// </summary>
        public bool LevelLocked => levelLock > (int)Core.Player.Balance.Level;

        /// <summary>
        /// Each ability getter loops over abilities and returns on the first ability of its type.
        /// This one falls back to 0.
        /// </summary>
        public float BonusRewardAbilityValue
        {
            get
            {
                foreach (var ability in abilities)
                {
                    if (ability.abilityType == WeaponAbilityType.MoreReward)
                        return ability.bonusValue;
                }
                return 0f;
            }
        }

        public bool HasNoDestroyAbility
        {
            get
            {
                foreach (var ability in abilities)
                {
                    if (ability.abilityType == WeaponAbilityType.GoesThroughTheEnemies)
                        return true;
                }
                return false;
            }
        }

        public bool HasIncreasedHealthChanceAbility
        {
            get
            {
                foreach (var ability in abilities)
                {
                    if (ability.abilityType == WeaponAbilityType.LiveChanceBonus)
                        return true;
                }
                return false;
            }
        }

        public bool HasPoisonAbility
        {
            get
            {
                foreach (var ability in abilities)
                {
                    if (ability.abilityType == WeaponAbilityType.PoisonAttack)
                        return true;
                }
                return false;
            }
        }

        public bool HasCandyPoisonAbility
        {
            get
            {
                foreach(var ability in abilities)
                {
                    if (ability.abilityType == WeaponAbilityType.CandyPoison)
                        return true;
                }
                return false;
            }
        }

        public bool HasGiftToEveryoneAbility
        {
            get
            {
                foreach (var ability in abilities)
                {
                    if (ability.abilityType == WeaponAbilityType.GiftToEveryone)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Falls back to 1 instead of 0 when no SpeedBonus ability exists.
        /// DistanceBonusAbilityFactor does the same.
        /// </summary>
        public float SpeedBonusAbilityFactor
        {
            get
            {
                foreach (var ability in abilities)
                {
                    if (ability.abilityType == WeaponAbilityType.SpeedBonus)
                        return ability.bonusValue;
                }
                return 1f;
            }
        }

        public float DistanceBonusAbilityFactor
        {
            get
            {
                foreach (var ability in abilities)
                {
                    if (ability.abilityType == WeaponAbilityType.DistanceBonus)
                        return ability.bonusValue;
                }
                return 1f;
            }
        }

        public WeaponUpgrade[] upgrades;

        /// <summary>
        /// The level is a zero-based index into upgrades, and an index out of range throws.
        /// </summary>
        public WeaponUpgrade GetUpgrade(int level)
        {
            return upgrades[level];
        }

        /// <summary>
        /// Returns a new WeaponData and leaves this one unchanged. Price, upgrades and abilities
        /// stay shared references. It adds the stats of upgrades 0 to level-1, so base damage 10
        /// with upgrade damages 2 and 3 at level 2 gives 15. Level 0 gives a plain copy.
        /// </summary>
        public WeaponData WithUpgradeLevel(int level)
        {
            WeaponData weapon = new WeaponData();
            weapon.id = id;
            weapon.name = name;
            weapon.quality = quality;

            weapon.shotsPerSecond = shotsPerSecond;
            weapon.fireSpread = fireSpread;
            weapon.damage = damage;
            weapon.levelLock = levelLock;
            weapon.price = price;

            weapon.upgrades = upgrades;
            weapon.specialBullet = specialBullet;
            weapon.abilities = abilities;
            weapon.rotationSpeed = rotationSpeed;

            for (int i = 0; i < level; i++)
            {
                var upgrade = upgrades[i];
                weapon.shotsPerSecond += upgrade.shotsPerSecond;
                weapon.fireSpread += upgrade.fireSpread;
                weapon.damage += upgrade.damage;
            }

            return weapon;
        }

        public float Power
        {
            get
            {
                // Damage per second rounded up: damage 2.5 at 3 shots per second gives 7.5, which
                // becomes 8.
                return Mathf.CeilToInt(damage * shotsPerSecond);
            }
        }

        public float Accuracy
        {
            get
            {
                // Lower spread means higher accuracy. A spread of 1.25 gives 17.5, which becomes
                // 18.
                return Mathf.CeilToInt((3 - fireSpread) * 10);
            }
        }
    }

    [Serializable]
    public class WeaponAbility
    {
        public WeaponAbilityType abilityType;
        public float bonusValue;
    }

    [Serializable]
    public class WeaponUpgrade
    {
        public Price price;
        public int pointsRequired;
        public int expForUpgrade;
        public float shotsPerSecond;
        public float fireSpread;
        public float damage;
        public float distance;

        /// <summary>
        /// Power with this upgrade applied on top of current, minus current's Power. Current damage
        /// 10 at 2 shots per second has power 20. Adding 2 damage and 0.5 shots gives ceil(12 ×
        /// 2.5) = 30, a bonus of 10.
        /// </summary>
        public float PowerBonus(WeaponData current)
        {
            return Mathf.CeilToInt((current.damage + this.damage) * (current.shotsPerSecond + this.shotsPerSecond)) - current.Power;
        }

        public float AccuracyBonus(WeaponData current)
        {
            // A negative fireSpread in the upgrade raises accuracy. Current spread 1 has accuracy
            // 20, and an upgrade of -0.5 gives 25, a bonus of 5.
            return Mathf.CeilToInt((3 - (current.fireSpread + this.fireSpread)) * 10) - current.Accuracy;
        }
    }
}
