/*
 * Central game configuration asset. Init loads the store, bot-name and daily-quest data from JSON
 * text assets, builds id lookups for skins, player icons and daily quests, and creates a pool for
 * each skin prefab. GetSkin and GetDailyQuest only work after Init. GetRandomCaseReward draws
 * weighted case rewards and redraws any the player cannot use, falling back to a money reward
 * after a limit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.Purchasing;
using CodeStage.AntiCheat.ObscuredTypes;

namespace ThrowIO
{
    [CreateAssetMenu(fileName = "GameData", menuName = "Data/GameData")]
    public class GameData : ScriptableObject
    {
        public SkinData[] Skins;
        public SkinsBonusData SkinsBonus;
        public AppStoreData AppStoreData;
        public PlayerIconData[] PlayerIcons;
        public GameRewardData GameReward;
        public LevelsData Levels;
        public GameplayData Gameplay;
        public BotSettings Bots;
        public SlotsData Slots;
        public CaseSettings CaseSettings;
        public DailyQuestsData DailyQuestsData;
        public MedkitData Medkits;
        public BotNames BotNames;
        public BulletTypesData BulletTypes;
        public WeaponAbilitiesData WeaponAbilities;
        public Reward[] DailyBonusRewards;

        private Dictionary<int, SkinData> skins;
        private Dictionary<int, PlayerIconData> playerIcons;
        private Dictionary<int, DailyQuestData> questsDaily;

        /// <summary>
        /// Order matters: DailyQuestsData must be deserialized before its quests are indexed. A
        /// duplicate id in any list makes Dictionary.Add throw, which stops the rest of Init.
        /// </summary>
        public void Init()
        {
            skins = new Dictionary<int, SkinData>();
            playerIcons = new Dictionary<int, PlayerIconData>();
            questsDaily = new Dictionary<int, DailyQuestData>();
            // These three fields are replaced by the JSON contents, overwriting whatever the asset
            // held.
            AppStoreData = JsonConvert.DeserializeObject<AppStoreData>(loadJson("AppStoreData"));
            BotNames = JsonConvert.DeserializeObject<BotNames>(loadJson("BotNames"));
            DailyQuestsData = JsonConvert.DeserializeObject<DailyQuestsData>(loadJson("DailyQuestsData"));
            BulletTypes.Init();
            WeaponAbilities.Init();
            foreach (var item in DailyQuestsData.QuestsDaily)
            {
                questsDaily.Add(item.id, item);
            }

            foreach (var item in Skins)
            {
                skins.Add(item.id, item);
            }

            foreach (var item in Skins)
            {
                // Three pooled instances per skin prefab, which CharSkin.SetSkin later draws by
                // prefab name.
                Core.CreatePool(item.prefab, 3);
            }

            foreach (var item in PlayerIcons)
            {
                playerIcons.Add(item.iconId, item);
            }
        }

        /// <summary>
        /// Reads Resources/Data/&lt;path&gt; as a TextAsset. A missing asset makes Resources.Load
        /// return null, and the .text access then throws.
        /// </summary>
        private string loadJson(string path)
        {
            return Resources.Load<TextAsset>("Data/" + path).text;
        }

        public SkinData GetSkin(int id)
        {
            return skins[id];
        }

        public DailyQuestData GetDailyQuest(int id)
        {
            return questsDaily[id];
        }

        public Sprite GetIconBySkin(int id)
        {
            return GetSkin(id).icon;
        }

        /// <summary>
        /// Linear search over the JSON product list; returns null when nothing matches.
        /// </summary>
        public AppStoreProduct GetAppStoreProductByPlatformId(string platformId)
        {
            foreach (var item in AppStoreData.products)
            {
                if (item.PlatformStoreId == platformId)
                    return item;
            }
            return null;
        }

        public AppStoreProduct GetAppStoreProductById(string id)
        {
            foreach (var item in AppStoreData.products)
            {
                if (item.id == id)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Each pass draws from the pool for rewardType and checks the result. A weapon unlock is
        /// rejected if the weapon is already owned, and a weapon point is rejected if the weapon is
        /// level-locked or has no next upgrade. Any other type is accepted, and an unknown
        /// rewardType throws.
        /// </summary>
        public Reward GetRandomCaseReward(CaseRewardType rewardType)
        {
            CaseReward reward = null;
            bool rewardFound = false;
            int iteration = 0;
            do
            {
                rewardFound = true;
                switch (rewardType)
                {
                    case CaseRewardType.General:
                        reward = WeightedRandomization.Choose(CaseSettings.GeneralRewards);
                        break;
                    case CaseRewardType.Money:
                        reward = WeightedRandomization.Choose(CaseSettings.MoneyRewards);
                        break;
                    default:
                        throw new Exception("NO REWARD FOR THE TYPE " + rewardType);
                }

                switch (reward.type)
                {
                    case RewardType.WeaponUnlock:
                        rewardFound = !Core.Player.HasWeapon(reward.valueInt);
                        break;
                    case RewardType.WeaponPoint:
                        rewardFound = !Core.Player.WeaponUpgrades.GetWeaponWithUpgrades(reward.valueInt).LevelLocked && Core.Player.WeaponUpgrades.HasNextUpgrade(reward.valueInt);
                        break;
                }

                // The counter reaches 21 on the 21st pass, which forces a money reward whatever
                // was drawn, so the loop runs at most 21 times.
                if (++iteration > 20)
                {
                    rewardFound = true;
                    reward = WeightedRandomization.Choose(CaseSettings.MoneyRewards);
                }
            }
            while (rewardFound == false);
            // The chosen entry goes through InitializeReward, and that call's result is what the
            // caller receives.
            reward = reward.InitializeReward();
            return reward;
        }
    }
}
