/*
 * Keeps match-wide state in static fields so that other code can reach it without a reference.
 * Awake gathers the scene components, creates a fresh player list and stats table, initialises the
 * spawn points and way points, and adds the game-mode component chosen by TargetGameMode.
 * AddPlayer must run for a character before any per-view-id setter touches its stats. The setters
 * ignore unknown ids, but the kill handler does not. OnApplicationPause leaves the room when a
 * pause lasts longer than three seconds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ThrowIO
{
    public class GameCore : MonoBehaviour
    {
        /// <summary>
        /// SetMe raises this event after it changes Me.
        /// </summary>
        public static event OnMeUpdated onMeUpdated;


        /// <summary>
        /// Awake reads this value, so it only takes effect if it is set before Awake runs.
        /// </summary>
        public static GameMode TargetGameMode;

        private static GameCore instance;
        /// <summary>
        /// Unity's overloaded null check also makes this false once the instance has been
        /// destroyed.
        /// </summary>
        public static bool IsHere { get { return instance != null; } }
        public static Character Me;

        public static SpawnPoints Spawns;
        public static WayPoints Waypoints;
        public static GameStates States;
        public static BotsManager Bots;
        public static BonusesSpawner Bonuses;
        public static BloodEffect Blood;

        /// <summary>
        /// Awake replaces this list and the stats table, so nothing from the previous scene carries
        /// over.
        /// </summary>
        public static List<Character> PlayersInRoom;
        public static CharacterStats MinePlayerStats;
        /// <summary>
        /// Each entry is keyed by the character's Photon view id.
        /// </summary>
        public static Dictionary<int, CharacterStats> PlayersStats;

        public static void SetMe(Character me)
        {
            Me = me;

            if (onMeUpdated != null)
                onMeUpdated.Invoke();
        }

        private void Awake()
        {
            instance = this;
            Bonuses = GetComponent<BonusesSpawner>();

            // Awake calls Init on both of these, so the scene must contain a SpawnPoints and a
            // WayPoints component.
            Spawns = FindObjectOfType<SpawnPoints>();
            Waypoints = FindObjectOfType<WayPoints>();

            States = GetComponent<GameStates>();

            PlayersInRoom = new List<Character>();
            PlayersStats = new Dictionary<int, CharacterStats>();

            Bots = GetComponent<BotsManager>();
            Blood = FindObjectOfType<BloodEffect>();

            Spawns.Init();
            Waypoints.Init();

            // For any other mode value, GameMode keeps whatever value it held before.
            switch (TargetGameMode)
            {
                case ThrowIO.GameMode.IO:
                    {
                        GameMode = gameObject.AddComponent<GameModeIO>();
                        Core.Analytics.GameLoaded("io");
                    }
                    break;

                case ThrowIO.GameMode.BattleRoyale:
                    {
                        GameMode = gameObject.AddComponent<GameModeBattleRoyale>();
                        Core.Analytics.GameLoaded("battleroyale");
                    }
                    break;
            }            
        }

        /// <summary>
        /// The stats copy the name, skin, kills, deaths and ownership at join time, and later
        /// changes arrive through the setters below. Dictionary.Add throws on a duplicate view id,
        /// so each character must be added only once.
        /// </summary>
        public static void AddPlayer(Character player)
        {
            PlayersInRoom.Add(player);

            var characterStats = new CharacterStats();
            characterStats.SkinId = player.skin.SkinId;
            characterStats.PlayerName = player.playerName;
            characterStats.Kills = player.Kills;
            characterStats.Deaths = player.Deaths;
            characterStats.IsMine = player.isMine;
            PlayersStats.Add(player.photonView.viewID, characterStats);

            // MinePlayerStats is the local player's entry, and other code reads it for the local
            // player's kills and game time.
            if (characterStats.IsMine)
            {
                MinePlayerStats = characterStats;
            }

            player.onKill += onKill;
        }

        /// <summary>
        /// This setter and the others that follow do nothing when the view id was not registered by
        /// AddPlayer.
        /// </summary>
        public static void AddMeters(int characterViewId, float meters)
        {
            if (PlayersStats.ContainsKey(characterViewId))
            {
                PlayersStats[characterViewId].MetersRun += meters;
            }
        }

        public static void AddDamage(int characterViewId, int damage)
        {
            if (PlayersStats.ContainsKey(characterViewId))
            {
                PlayersStats[characterViewId].Damage += damage;
            }
        }

        public static void AddBottle(int characterViewId, int bottles)
        {
            if (PlayersStats.ContainsKey(characterViewId))
            {
                PlayersStats[characterViewId].TakenBottles += bottles;
            }
        }

        public static void SetLevel(int characterViewId, int level)
        {
            if (PlayersStats.ContainsKey(characterViewId))
            {
                PlayersStats[characterViewId].Level = level;
            }
        }

        /// <summary>
        /// This assigns the given value to Kills instead of adding it, unlike onKill, which counts
        /// up by one.
        /// </summary>
        public static void AddKills(int characterViewId, int kills)
        {
            if (PlayersStats.ContainsKey(characterViewId))
            {
                PlayersStats[characterViewId].Kills = kills;
            }
        }

        public static void AddHit(int characterViewId)
        {
            if (PlayersStats.ContainsKey(characterViewId))
            {
                PlayersStats[characterViewId].Hits++;
            }
        }

        public static void AddTime(int characterViewId, float time)
        {
            if (PlayersStats.ContainsKey(characterViewId))
            {
                PlayersStats[characterViewId].GameTime += time;
            }
        }

        public static void SetBattleRoyalePlace(int characterViewId, int place)
        {
            if (PlayersStats.ContainsKey(characterViewId))
            {
                PlayersStats[characterViewId].BattleRoyalePlace = place;
            }
        }

        /// <summary>
        /// This handler indexes the table directly, so both the killer and the victim must be
        /// registered, or a KeyNotFoundException is thrown.
        /// </summary>
        private static void onKill(Character killer, Character victim)
        {
            PlayersStats[killer.photonView.viewID].Kills++;
            PlayersStats[victim.photonView.viewID].Deaths++;
            PlayersStats[killer.photonView.viewID].TimeOfLastKill = Time.time;

            if (killer.isMine)
            {
                Core.Quests.Trigger(QuestType.q_make_n_kills, 1);
                // The local player's GameTime is truncated to whole seconds, so 12.8 is passed as
                // 12.
                Core.Quests.Trigger(QuestType.q_kill_in_the_first_n_seconds, (int)MinePlayerStats.GameTime);
                Core.Quests.Trigger(QuestType.q_kill_with_n_different_weapons, 1, killer.weapon.chosenSlot.data.id);
            }

            Core.UI.battle.killsActions.Show(killer.playerName, victim.playerName, killer.weapon.chosenSlot.data.id);
        }

        public static GameModeBase GameMode;

        private System.DateTime pauseStartTime;

        /// <summary>
        /// Unity calls this with true when the app is paused and with false when it resumes.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if(pause)
            {
                pauseStartTime = System.DateTime.UtcNow;
            }
            else
            {
                // Worked example: resuming after 5 seconds leaves the room, while resuming after 2
                // seconds leaves it open.
                if((System.DateTime.UtcNow - pauseStartTime).TotalSeconds > 3.0)
                {
                    PhotonNetwork.LeaveRoom(true);
                }                
            }
        }
    }
}
