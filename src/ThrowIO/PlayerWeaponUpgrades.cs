/*
 * Keeps each weapon's upgrade level and points as a serialized list, and after Init also in a
 * dictionary keyed by weapon id. Every lookup indexes that dictionary, so Init must run first, and
 * an id missing from it throws. CompleteUpgrade spends points, raises the level, grants experience
 * and raises the player's change event.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ThrowIO
{
    [System.Serializable]
    public class PlayerWeaponUpgrades
    {
        public List<PlayerWeaponUpgrade> upgrades;

        private Dictionary<int, PlayerWeaponUpgrade> upgradesDic;

        public void Init()
        {
            upgradesDic = new Dictionary<int, PlayerWeaponUpgrade>();
            if (upgrades == null)
                upgrades = new List<PlayerWeaponUpgrade>();
            foreach (PlayerWeaponUpgrade upgrade in upgrades)
            {
                // A list that holds the same weapon id twice throws here on Add.
                upgradesDic.Add(upgrade.wid, upgrade);
            }

            // Every weapon in the game data that has no entry gets one at level 0 with 0 points.
            // It goes into both the dictionary and the list, so it is saved too.
            foreach (WeaponData weapon in Core.WeaponsData.Weapons)
            {
                if (!upgradesDic.ContainsKey(weapon.id))
                {
                    PlayerWeaponUpgrade newUpgrade = new PlayerWeaponUpgrade();
                    newUpgrade.wid = weapon.id;
                    upgradesDic.Add(weapon.id, newUpgrade);
                    upgrades.Add(newUpgrade);
                }
            }
        }

        public int GetWeaponLevel(int weaponId)
        {
            return upgradesDic[weaponId].ulvl;
        }

        public bool HasNextUpgrade(int weaponId)
        {
            var weaponData = Core.WeaponsData.GetWeapon(weaponId);
            // The level counts completed upgrades. With three upgrades defined, levels 0 to 2 have
            // a next one and level 3 does not.
            return (upgradesDic[weaponId].ulvl) < weaponData.upgrades.Length;
        }

        public PlayerWeaponUpgrade GetPlayerWeaponUpgrade(int weaponId)
        {
            return upgradesDic[weaponId];
        }

        public WeaponUpgrade GetNextWeaponUpgradeData(int weaponId)
        {
            if (HasNextUpgrade(weaponId))
            {
                // The next upgrade's index equals the current level.
                return Core.WeaponsData.GetWeapon(weaponId).GetUpgrade(upgradesDic[weaponId].ulvl);
            }
            return null;
        }

        public WeaponData GetWeaponWithUpgrades(int weaponId)
        {
            // Returns a copy whose stats include the first ulvl upgrades.
            return Core.WeaponsData.GetWeapon(weaponId).WithUpgradeLevel(upgradesDic[weaponId].ulvl);
        }

        /// <summary>
        /// A next upgrade must exist, otherwise upgradeData is null and the subtraction throws. For
        /// example, pp 120 with pointsRequired 100 leaves pp 20 and raises ulvl by one.
        /// </summary>
        public void CompleteUpgrade(int weaponId)
        {
            var upgradeData = GetNextWeaponUpgradeData(weaponId);
            upgradesDic[weaponId].pp -= upgradeData.pointsRequired;
            upgradesDic[weaponId].ulvl++;
            // AddExp raises the change event itself, so together with the call below Version rises
            // by at least two.
            Core.Player.AddExp(upgradeData.expForUpgrade);
            Core.Leaderboards.UpdateUpgradesStatistics();

            Core.Player.CallOnChanged();
        }

        public void AddWeaponPoints(int weaponId, int points)
        {
            upgradesDic[weaponId].pp += points;
            Core.Player.CallOnChanged();
        }
    }
}
