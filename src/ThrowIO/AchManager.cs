/*
 * Reports player achievements to the social platform and passes the unlocked count to the lobby
 * UI. Auth sets Authenticated from an asynchronous callback, and each report method checks that
 * flag first, so calls made before sign-in succeeds are dropped rather than queued. One-off
 * achievements are reported as 100 percent progress. Counters such as kills, throws, games, coins,
 * weapons and heroes go through triggerAchIncrement, which raises three tiered achievements at
 * once.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

namespace ThrowIO
{
	public class AchManager : MonoBehaviour {
		/// <summary>
		/// Stays false until the authentication callback reports success, and a failed sign-in sets
		/// it back to false.
		/// </summary>
		public bool Authenticated;
		
		
		const string ACH_TUTORIAL = "<ACH_TUTORIAL_ID>";
		const string ACH_10_KILLS = "<ACH_10_KILLS_ID>";
		const string ACH_100_KILLS = "<ACH_100_KILLS_ID>";
		const string ACH_1_000_KILLS = "<ACH_1_000_KILLS_ID>";
		const string ACH_50_THROWS = "<ACH_50_THROWS_ID>";
		const string ACH_1_000_THROWS = "<ACH_1_000_THROWS_ID>";
		const string ACH_10_000_THROWS = "<ACH_10_000_THROWS_ID>";
		const string ACH_1_000_COINS = "<ACH_1_000_COINS_ID>";
		const string ACH_50K_COINS = "<ACH_50K_COINS_ID>";
		const string ACH_1_000K_COINS = "<ACH_1_000K_COINS_ID>";
		const string ACH_3_GAMES = "<ACH_3_GAMES_ID>";
		const string ACH_50_GAMES = "<ACH_50_GAMES_ID>";
		const string ACH_1_000_GAMES = "<ACH_1_000_GAMES_ID>";
		const string ACH_2_WEAPONS = "<ACH_2_WEAPONS_ID>";
		const string ACH_5_WEAPONS = "<ACH_5_WEAPONS_ID>";
		const string ACH_15_WEAPONS = "<ACH_15_WEAPONS_ID>";
		const string ACH_2_HEROES = "<ACH_2_HEROES_ID>";
		const string ACH_5_HEROES = "<ACH_5_HEROES_ID>";
		const string ACH_15_HEROES = "<ACH_15_HEROES_ID>";
		const string ACH_DOUBLE_KILL = "<ACH_DOUBLE_KILL_ID>";
		const string ACH_TRIPLE_KILL = "<ACH_TRIPLE_KILL_ID>";
		const string ACH_BUTCHER = "<ACH_BUTCHER_ID>";

		public bool TimerExit
		{
			get
			{
				// Time.time counts seconds since startup, so this is false at 8.0 and true at
				// 8.01.
				return Time.time>8;
			}
		}
		public void Init () 
		{
			Auth();
		}

		public void Auth()
		{
			// The lambda may run later than this call returns, so Authenticated can still be false
			// right after Auth.
			Social.localUser.Authenticate(success => Authenticated = success);
		}


        public void LoadAchProgress()
        {
			
			
			// The total counts only the achievements returned by the platform, not the constants
			// above. For example, 3 completed out of 10 loaded gives SetAchisProgress(3, 10).
			if(Authenticated)
            Social.LoadAchievements(achs=>
            {
                int total = 0;
                int complete = 0;
                foreach (var ach in achs)
                {
                    Debug.Log(ach.id+" "+ach.completed);
                    total++;
                    if(ach.completed)complete++;
                }
                Debug.Log("achs progress: "+complete+"/"+total);
                Core.UI.lobby.SetAchisProgress(complete,total);
            });
        }
        public void ShowAchsUI()
        {
			if(Authenticated)
            Social.ShowAchievementsUI();
        }
        public void CompleteTutorial()
        {
			if(Authenticated)
            Social.ReportProgress(ACH_TUTORIAL,100.0,success=>
            {
                    Debug.Log("achivement unlock status "+success);
            });
        }
        public void DoubleKill()
        {
            if(Authenticated)
            Social.ReportProgress(ACH_DOUBLE_KILL,100.0,success=>
            {
                    Debug.Log("achivement unlock status "+success);
            });
        }
        public void TripleKill()
        {
            if(Authenticated)
            Social.ReportProgress(ACH_TRIPLE_KILL,100.0,success=>
            {
                    Debug.Log("achivement unlock status "+success);
            });
        }
        public void MegaKill()
        {
        }
        public void Butcher()
        {
			if(Authenticated)
            Social.ReportProgress(ACH_BUTCHER,100.0,success=>
            {
                    Debug.Log("achivement unlock status "+success);
            });
        }
        public void AddKill()
        {
			// Every kill raises all three tiers together, so each tier's count on the platform
			// tracks the same total.
			triggerAchIncrement(ACH_10_KILLS,1);
			triggerAchIncrement(ACH_100_KILLS,1);
			triggerAchIncrement(ACH_1_000_KILLS,1);
        }
        public void AddMoney(int number)
        {
			triggerAchIncrement(ACH_1_000_COINS,number);
			// Integer division turns coins into thousands. AddMoney(2500) adds 2500 to the first
			// tier and 2 to the others, and any call below 1000 adds 0 to the others.
			triggerAchIncrement(ACH_50K_COINS,number/1000);
			triggerAchIncrement(ACH_1_000K_COINS,number/1000);
        }
        public void AddGame()
        {
			triggerAchIncrement(ACH_3_GAMES,1);
			triggerAchIncrement(ACH_50_GAMES,1);
			triggerAchIncrement(ACH_1_000_GAMES,1);
        }
        public void AddThrow()
        {
			triggerAchIncrement(ACH_50_THROWS,1);
			triggerAchIncrement(ACH_1_000_THROWS,1);
			triggerAchIncrement(ACH_10_000_THROWS,1);
        }
        public void AddWeapon()
        {
            triggerAchIncrement(ACH_2_WEAPONS,1);
			triggerAchIncrement(ACH_5_WEAPONS,1);
			triggerAchIncrement(ACH_15_WEAPONS,1);
        }
        public void AddHero()
        {
            triggerAchIncrement(ACH_2_HEROES,1);
			triggerAchIncrement(ACH_5_HEROES,1);
			triggerAchIncrement(ACH_15_HEROES,1);

        }
		void setAchivementProgress(string ach, int progress)
		{
			Social.ReportProgress(ach,100.0,success=>
            {
                    Debug.Log("achivement unlock status "+success);
            });
		}
		
		/// <summary>
		/// Incremental achievements go straight through PlayGamesPlatform rather than Social, and
		/// number is the count of steps to add.
		/// </summary>
		void triggerAchIncrement(string ach, int number)
		{
			if(Authenticated)
			PlayGamesPlatform.Instance.IncrementAchievement(ach,number,success=>
			{
					Debug.Log("achivement unlock status "+success);
			});
		}
	}
}
