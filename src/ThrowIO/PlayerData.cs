/*
 * Holds a player's saved state and the game actions that change it. SetDefaults or LoadLocal fills
 * the fields, then Init builds the weapon upgrade lookup and removes duplicate ids. Mutating
 * actions end in CallOnChanged, which raises Version and the OnChanged event. GetDict flattens the
 * fields into string entries, SaveLocal hands Core.Player to a background saver that writes
 * encrypted JSON, and LoadLocal reads that file back on a worker thread before copying it in.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;
using System.Collections;

namespace ThrowIO
{
    public class PlayerData
    {
        #region dict names

        /// <summary>
        /// Keys of the dictionary that GetDict fills.
        /// </summary>
        public const string PLAYER_NAME = "PlayerName";
        public const string CURRENT_SKIN = "CurrentSkin";
        public const string CURRENT_WEAPON = "CurrentWeapon";
        public const string SKINS = "Skins";
        public const string WEAPONS = "Weapons";
        public const string ABILITIES = "Abilities";
        public const string WEAPON_UPGRADES = "WeaponUpgrades";
        public const string ABILITY_UPGRADES = "AbilityUpgrades";
        public const string SIMPLE_CASES = "SimpleCases";
        public const string QUESTS_PROGRESS = "QuestsProgress";
        public const string BALANCE = "Balance";
        public const string TIMERS = "Timers";
        public const string STATS = "Stats";
        public const string VERSION = "Version";
        #endregion

        public string PlayerName;

        public ObscuredInt CurrentSkin;
        public ObscuredInt CurrentWeapon;
        public List<ObscuredInt> Skins;
        public List<ObscuredInt> Weapons;

        public PlayerWeaponUpgrades WeaponUpgrades;
        public QuestsProgress QuestsProgress;
        public PlayerBalance Balance;
        public PlayerTimers Timers;
        public PlayerStats Stats;



        /// <summary>
        /// Raised by one on every CallOnChanged. It starts at 0 in SetDefaults and is copied over
        /// on load.
        /// </summary>
        public long Version;

        /// <summary>
        /// Set only by Init and never cleared in this class.
        /// </summary>
        public bool Initialized { get; set; }

        public event OnPlayerDataChanged OnChanged;
        /// <summary>
        /// The most recent saver. SaveLocal checks it so that a new save starts only when no write
        /// is running.
        /// </summary>
        private ThreadSaver saver;

        #region dict for saving during login

        /// <summary>
        /// The same instance is reused and overwritten on every GetDict call. Weapon upgrades have
        /// no key here.
        /// </summary>
        private Dictionary<string, string> saveDic = new Dictionary<string, string>()
    {
        {PLAYER_NAME, string.Empty},
        {CURRENT_SKIN, string.Empty},
        {CURRENT_WEAPON, string.Empty},
        {SKINS,string.Empty},
        {WEAPONS,string.Empty},
        {QUESTS_PROGRESS,string.Empty},
        {BALANCE,string.Empty},
        {TIMERS,string.Empty},
        {STATS,string.Empty},
        {VERSION,string.Empty}
    };
        #endregion

        #region def

        public PlayerData()
        {

        }

        /// <summary>
        /// A fresh player owns skin 1 and weapon 24, both selected, at level 0 with exp 0 and
        /// Version 0. Next(1000, 9999999) gives a name suffix from 1000 to 9999998.
        /// </summary>
        public void SetDefaults()
        {
            CurrentSkin = 1;

            System.Random rnd = new System.Random();
            PlayerName = "Player#" + rnd.Next(1000, 9999999);

            Weapons = new List<ObscuredInt>() { 24 };
            CurrentWeapon = 24;

            Skins = new List<ObscuredInt>() { 1 };

            WeaponUpgrades = new PlayerWeaponUpgrades();
            QuestsProgress = new QuestsProgress();

            Balance = new PlayerBalance();
            Balance.Level = 0;
            Balance.Exp = 0;

            Timers = new PlayerTimers();
            Stats = new PlayerStats();

            Version = 0;
        }

        #endregion

        #region serialization

        /// <summary>
        /// Ids go through StringsCache, lists through Utils.IntsToString and nested objects through
        /// Unity's JsonUtility, and Version uses ToString.
        /// </summary>
        public Dictionary<string, string> GetDict()
        {
            saveDic[PLAYER_NAME] = PlayerName;
            saveDic[CURRENT_SKIN] = StringsCache.GetNumber((int)CurrentSkin);
            saveDic[CURRENT_WEAPON] = StringsCache.GetNumber((int)CurrentWeapon);
            saveDic[SKINS] = Utils.IntsToString(Skins);
            saveDic[WEAPONS] = Utils.IntsToString(Weapons);
            saveDic[QUESTS_PROGRESS] = JsonUtility.ToJson(QuestsProgress);
            saveDic[BALANCE] = JsonUtility.ToJson(Balance);
            saveDic[TIMERS] = JsonUtility.ToJson(Timers);
            saveDic[STATS] = JsonUtility.ToJson(Stats);
            saveDic[VERSION] = Version.ToString();

            return saveDic;
        }

        /// <summary>
        /// Needs WeaponUpgrades and QuestsProgress to be non-null, so it runs after SetDefaults or
        /// a load. Distinct drops repeated entries and keeps first-seen order, so weapons [24, 5,
        /// 24] become [24, 5].
        /// </summary>
        public void Init()
        {
            WeaponUpgrades.Init();
            QuestsProgress.Init();

            Weapons = Weapons.Distinct().ToList();
            Skins = Skins.Distinct().ToList();

            Initialized = true;
        }

        public void SaveLocal()
        {
            try
            {
                // A new saver is created only if none exists or its flag says the last write is
                // done. Otherwise this call does nothing.
                if (saver == null || !saver._threadRunning)
                {
                    saver = new ThreadSaver();
                    // Saves Core.Player, which is not necessarily this instance.
                    saver.Save(Core.Player);
                }
            }
            catch (System.Exception exception)
            {
                Debug.LogError(exception.Message);
            }
        }

        /// <summary>
        /// Coroutine that starts the threaded read and then polls once a second until the loader's
        /// flag clears or three seconds pass, so at least one second always elapses. A missing file
        /// leaves the current fields unchanged. A decrypt or JSON failure is logged and also leaves
        /// them unchanged.
        /// </summary>
        public IEnumerator LoadLocal()
        {
            ThreadLoader loader = new ThreadLoader();
            try
            {
                loader.Load();
            }
            catch (System.Exception exception)
            {
                Debug.LogError(exception.Message);
            }

            float waitTime = 0;

            do
            {
                yield return new WaitForSeconds(1f);
                waitTime++;
            } while (loader._threadRunning && waitTime < 3);

            // If the read has not finished after the third wait, result can still be null and
            // nothing is loaded.
            string result = loader.result;
            if (!string.IsNullOrEmpty(result))
            {
                try
                {
                    // The text is decrypted first. ObscuredValueConverter lets Json.NET read the
                    // obscured fields.
                    PlayerData localPlayer = JsonConvert.DeserializeObject<PlayerData>(StringCipher.Decrypt(result, "CIPHER_PASSWORD_PLACEHOLDER"), new JsonConverter[] { new ObscuredValueConverter() });
                    CopyPlayerFrom(localPlayer);
                }
                catch (Exception exception)
                {
                    Debug.LogError(exception.Message);
                }
            }
        }

        /// <summary>
        /// Assigns references instead of copies, so the lists and nested objects become shared with
        /// from. Initialized and OnChanged are left alone, and Init is not called here.
        /// </summary>
        public void CopyPlayerFrom(PlayerData from)
        {
            PlayerName = from.PlayerName;
            CurrentSkin = from.CurrentSkin;
            CurrentWeapon = from.CurrentWeapon;
            Skins = from.Skins;
            Weapons = from.Weapons;
            WeaponUpgrades = from.WeaponUpgrades;
            QuestsProgress = from.QuestsProgress;
            Balance = from.Balance;
            Timers = from.Timers;
            Stats = from.Stats;
            Version = from.Version;
        }

        /// <summary>
        /// Every change raises Version by one, and then the listeners run.
        /// </summary>
        public void CallOnChanged()
        {
            Version++;

            if (OnChanged != null)
                OnChanged();
        }

        #endregion

        #region games logix

        /// <summary>
        /// Adds to the chosen balance, reports the change to analytics and raises the change event.
        /// A type other than Soft or Hard changes no balance but still reports and raises Version.
        /// </summary>
        public void AddMoney(MoneyType type, int number, string source)
        {
            switch (type)
            {
                case MoneyType.Soft:
                    Balance.SoftMoney += number;
                    break;
                case MoneyType.Hard:
                    Balance.HardMoney += number;
                    break;
            }
            Core.Analytics.AddMoney(type.ToString(), number, source);
            CallOnChanged();
        }

        /// <summary>
        /// Returns false for any type other than Soft or Hard.
        /// </summary>
        public bool EnoughMoney(MoneyType type, int number)
        {
            switch (type)
            {
                case MoneyType.Soft:
                    return Balance.SoftMoney >= number;
                case MoneyType.Hard:
                    return Balance.HardMoney >= number;
            }
            return false;
        }

        public bool EnoughMoney(Price price)
        {
            return EnoughMoney(price.priceType, price.priceValue);
        }

        /// <summary>
        /// Subtracts only when EnoughMoney holds; otherwise changes nothing and returns false.
        /// </summary>
        public bool SpendMoney(MoneyType type, int number)
        {
            if (!EnoughMoney(type, number)) return false;
            switch (type)
            {
                case MoneyType.Soft:
                    Balance.SoftMoney -= number;
                    break;
                case MoneyType.Hard:
                    Balance.HardMoney -= number;
                    break;
            }
            CallOnChanged();
            return true;
        }

        public bool SpendMoney(Price price)
        {
            return SpendMoney(price.priceType, price.priceValue);
        }

        /// <summary>
        /// Does nothing if the skin is not owned. The id is stored through a short cast.
        /// </summary>
        public void ChooseSkin(int skinId)
        {
            if (HasSkin(skinId))
            {
                CurrentSkin = (short)skinId;
                CallOnChanged();
            }
        }

        /// <summary>
        /// Adds the skin only once, so an owned skin changes nothing. Skin 1, the default from
        /// SetDefaults, does not count toward the hero achievement. Analytics receives the new skin
        /// count.
        /// </summary>
        public void UnlockSkin(int skinId, string source)
        {
            if (!Skins.Contains(skinId))
            {
                Skins.Add(skinId);

                if (skinId != 1)
                {
                    Core.Achivements.AddHero();
                }

                CallOnChanged();
                Core.Analytics.UnlockSkin(skinId, source, Balance.Level, Skins.Count);
            }
        }
        /// <summary>
        /// Adds the weapon only once and reports the new weapon count, so an owned weapon changes
        /// nothing.
        /// </summary>
        public void UnlockWeapon(int weaponId, string source)
        {
            if (!Weapons.Contains((short)weaponId))
            {
                Weapons.Add((short)weaponId);
                // Weapon 24 is the default weapon, so it does not count toward the weapon
                // achievement.
                if (weaponId != 24)
                {
                    Core.Achivements.AddWeapon();
                }
                CallOnChanged();
                Core.Analytics.UnlockWeapon(weaponId, source, Balance.Level, Weapons.Count);
            }
        }

        /// <summary>
        /// Adds the exp, then keeps levelling up while the exp reaches the next level's
        /// requirement, subtracting that requirement each time. With requirements of 100 for level
        /// 1 and 150 for level 2, AddExp(260) at level 0 gives level 1 with 160 left, then level 2
        /// with 10 left. Each level gained is reported, and OnChanged fires once at the end.
        /// </summary>
        public void AddExp(int number)
        {
            Balance.Exp += number;
            int levelExp = Core.GameData.Levels.GetExpForLevel(Balance.Level + 1);
            while (levelExp <= Balance.Exp)
            {
                Balance.Level++;
                Balance.Exp -= levelExp;
                levelExp = Core.GameData.Levels.GetExpForLevel(Balance.Level + 1);
                Core.Analytics.GetLevel(Balance.Level);
            }

            CallOnChanged();
        }

        public bool HasSkin(int skinId)
        {
            return Skins.Contains((short)skinId);
        }

        public bool HasWeapon(int weaponId)
        {
            return Weapons.Contains((short)weaponId);
        }

        /// <summary>
        /// Does not check that the weapon is owned. It updates the leaderboard data and always
        /// returns true.
        /// </summary>
        public bool SetCurrentWeapon(int weaponId)
        {
            CurrentWeapon = weaponId;
            Core.Leaderboards.UpdatePlayerData();
            CallOnChanged();
            return true;
        }

        public bool IsWeaponEquiped(int weaponId)
        {
            return CurrentWeapon == weaponId;
        }
        #endregion
    }
}
