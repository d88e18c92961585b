/*
 * Holds ability definitions as an asset and turns them into lookups. Init indexes the Abilities
 * array by type and by id, and both GetAbility overloads read those indexes, so Init must run
 * before any lookup. Each AbilityData has a base value and an ordered list of upgrades.
 * WithUpgradeLevel adds the first few upgrades to a copy of that value for a given level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ThrowIO
{
    [CreateAssetMenu(fileName = "AbilitiesData", menuName = "Data/AbilitiesData")]
    public class AbilitiesData : ScriptableObject
    {
        public AbilityData[] Abilities;

        public Dictionary<AbilityType, AbilityData> AbilitiesDic;
        public Dictionary<int, AbilityData> AbilitiesIdsDic;

        /// <summary>
        /// Fills both lookups from Abilities. Dictionary.Add throws if two entries share a type or
        /// an id. Calling Init again replaces the lookups rather than adding to them.
        /// </summary>
        public void Init()
        {
            AbilitiesDic = new Dictionary<AbilityType, AbilityData>();
            AbilitiesIdsDic = new Dictionary<int, AbilityData>();
            foreach (var item in Abilities)
            {
                AbilitiesDic.Add(item.type, item);
                AbilitiesIdsDic.Add(item.id, item);
            }
        }

        /// <summary>
        /// Both overloads throw KeyNotFoundException for a key that is not present, and they fail
        /// on null lookups if Init has not run.
        /// </summary>
        public AbilityData GetAbility(int id) 
        {
            return AbilitiesIdsDic[id];
        }
        public AbilityData GetAbility(AbilityType type)
        {
            return AbilitiesDic[type];
        }
    }

    [System.Serializable]
    public class AbilityData
    {
        public int id;

        public AbilityType type;

        public Price price;
        public string abilityName;
        public string abilityDescription;
        public Sprite icon;
        public float baseValue;
        public int levelLock;
        public AbilityUpgrade[] upgrades;

        /// <summary>
        /// level is a zero-based index into upgrades.
        /// </summary>
        public AbilityUpgrade GetUpgrade(int level)
        {
            return upgrades[level];
        }

        /// <summary>
        /// Returns a new AbilityData whose baseValue is the original plus the upgradeValue of
        /// upgrades[0] to upgrades[level-1]. For example, baseValue 10 with upgrade values 2, 3 and
        /// 5 at level 2 gives 15. Level 0 gives an unchanged copy, and a level past the array
        /// length throws. The copy shares price and upgrades with the original.
        /// </summary>
        public AbilityData WithUpgradeLevel(int level)
        {
            var upgraded = new AbilityData();
            upgraded.id = id;
            upgraded.type = type;
            upgraded.abilityName = abilityName;
            upgraded.abilityDescription = abilityDescription;
            upgraded.baseValue = baseValue;
            upgraded.levelLock = levelLock;
            upgraded.price = price;
            upgraded.upgrades = upgrades;
            upgraded.icon = icon;
            for(int i = 0; i < level; i++)
            {
                var upgrade = upgrades[i];
                upgraded.baseValue += upgrade.upgradeValue;
            }

            return upgraded;
        }

        /// <summary>
        /// Locked while levelLock is above the player's level; at an equal level the ability is
        /// open.
        /// </summary>
        public bool LevelLocked
        {
            get
            {
                return levelLock > Core.Player.Balance.Level;
            }
        }
    }

    [System.Serializable]
    public class AbilityUpgrade
    {
        public Price price;
        public int pointsRequired;
        public int expForUpgrade;
        public float upgradeValue;
    }
}
