/*
 * A Unity component that wraps PlayFab client calls: it pushes the local player's statistics and
 * reads leaderboards. Each request path first checks PlayFabClientAPI.IsClientLoggedIn. The
 * writers then return silently when logged out, while the readers invoke errorCallback with a null
 * error, so callers must expect a null PlayFabError. The many Load…Top and Load…Myself methods
 * only pass a fixed statistic name to loadLeaderboardTop or loadMyself. Those helpers return up to
 * 20 top entries or the player's own single entry, and they hand back the caller's loadId so that
 * asynchronous replies can be matched to their requests.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace ThrowIO
{
  public class LeaderboardsManager : MonoBehaviour
  {
    /// <summary>
    /// Sends newRank as the "Rank" statistic; the result only logs, and errors are reported through
    /// GenerateErrorReport.
    /// </summary>
    public void UpdateUserRank(int newRank)
    {
      if(!PlayFabClientAPI.IsClientLoggedIn())
      {
        return;
      }

      PlayFabClientAPI.UpdatePlayerStatistics(
        new UpdatePlayerStatisticsRequest()
        {
          Statistics = new List<StatisticUpdate>()
          {
            new StatisticUpdate()
            {
              StatisticName = "Rank", Value = newRank
            }
          }
        },
        result =>
        {
          Debug.Log("User statistics updated");
        },
        error =>
        {
          Debug.LogError(error.GenerateErrorReport());
        });
    }
    
    /// <summary>
    /// Pushes level, equipped weapon and skin, then the display name, as two separate requests
    /// issued back to back; either one can fail while the other succeeds.
    /// </summary>
    public void UpdatePlayerData()
    {
      if(!PlayFabClientAPI.IsClientLoggedIn())
      {
        return;
      }
      
      List<StatisticUpdate> statistics = new List<StatisticUpdate>();

      // Reports the level plus one, so an internal level of 0 is shown as PlayerLevel 1.
      statistics.Add(new StatisticUpdate()
      {
        StatisticName = "PlayerLevel",
        Value = Core.Player.Balance.Level + 1
      });

      // Claw and Spicy are never reported, so while one of them is equipped the stored Weapon
      // statistic keeps its previous value.
      if(Core.Player.CurrentWeapon != WeaponId.Claw && Core.Player.CurrentWeapon != WeaponId.Spicy)
      {
        statistics.Add(new StatisticUpdate()
        {
          StatisticName = "Weapon",
          Value = (int) Core.Player.CurrentWeapon
        });
      }

      // In the same way, Scorch is never reported, which leaves the stored Skin statistic
      // unchanged.
      if(Core.Player.CurrentSkin != SkinId.Scorch)
      {
        statistics.Add(new StatisticUpdate()
        {
          StatisticName = "Skin",
          Value = (int) Core.Player.CurrentSkin
        });
      }

      PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest()
        {
          Statistics = statistics
        },
        result =>
        {
          Debug.Log("User data updated");
        },
        error =>
        {
          Debug.LogError(error.GenerateErrorReport());
        });
      
      PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest()
        {
          DisplayName = Core.Player.PlayerName
        },
        result =>
        {
          Debug.Log("User name updated");
        },
        error =>
        {
          Debug.LogError(error.GenerateErrorReport());
        });
    }

    /// <summary>
    /// Loads up to 20 "Kills" entries around the player.
    /// </summary>
    public void LoadLeaderboardAroundPlayer(Action<GetLeaderboardAroundPlayerResult> successCallback,
      Action<PlayFabError> errorCallback)
    {
      if(!PlayFabClientAPI.IsClientLoggedIn())
      {
        // Reports the logged-out state as a null error rather than an exception.
        errorCallback?.Invoke(null);
        return;
      }
      
      PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest()
        {
          MaxResultsCount = 20,
          StatisticName = "Kills",
          ProfileConstraints = new PlayerProfileViewConstraints()
          {
            ShowStatistics = true,
            ShowDisplayName = true,
            ShowLastLogin = true,
            ShowLocations = true
          }
        },
        successCallback, errorCallback);
    }

    /// <summary>
    /// Loads the top 20 for "Kills"; this matches LoadKillsTotalTop but has no loadId.
    /// </summary>
    public void LoadLeaderboardTop(Action<GetLeaderboardResult> successCallback, Action<PlayFabError> errorCallback)
    {
      if(!PlayFabClientAPI.IsClientLoggedIn())
      {
        errorCallback?.Invoke(null);
        return;
      }
      
      PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest()
        {
          StatisticName = "Kills",
          MaxResultsCount = 20,
          ProfileConstraints = new PlayerProfileViewConstraints()
          {
            ShowStatistics = true,
            ShowDisplayName = true,
            ShowLastLogin = true,
            ShowLocations = true
          }
        }, 
        successCallback, errorCallback);
    }
    /// <summary>
    /// Each of these wrappers only chooses the statistic name; request shape, login check and
    /// loadId handling all live in loadLeaderboardTop.
    /// </summary>
    public void LoadKillsDailyTop(Action<GetLeaderboardResult, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadLeaderboardTop("KillsDaily", successCallback, errorCallback, loadId);
    }
    
    public void LoadKillsWeeklyTop(Action<GetLeaderboardResult, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadLeaderboardTop("KillsWeekly", successCallback, errorCallback, loadId);
    }
    
    public void LoadKillsTotalTop(Action<GetLeaderboardResult, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadLeaderboardTop("Kills", successCallback, errorCallback, loadId);
    }
    
    public void LoadMaxKillsDailyTop(Action<GetLeaderboardResult, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadLeaderboardTop("MaxKillsDaily", successCallback, errorCallback, loadId);
    }
    
    public void LoadMaxKillsWeeklyTop(Action<GetLeaderboardResult, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadLeaderboardTop("MaxKillsWeekly", successCallback, errorCallback, loadId);
    }
    
    public void LoadMaxKillsTotalTop(Action<GetLeaderboardResult, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadLeaderboardTop("MaxKills", successCallback, errorCallback, loadId);
    }
    
    public void LoadScoreDailyTop(Action<GetLeaderboardResult, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadLeaderboardTop("BestScoreDaily", successCallback, errorCallback, loadId);
    }
    
    public void LoadScoreWeeklyTop(Action<GetLeaderboardResult, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadLeaderboardTop("BestScoreWeekly", successCallback, errorCallback, loadId);
    }
    
    public void LoadScoreTotalTop(Action<GetLeaderboardResult, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadLeaderboardTop("BestScore", successCallback, errorCallback, loadId);
    }
    
    public void LoadPlayerLevelTotalTop(Action<GetLeaderboardResult, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadLeaderboardTop("PlayerLevel", successCallback, errorCallback, loadId);
    }

    /// <summary>
    /// A shared reader for the top 20 of a named statistic, with the same profile fields as the
    /// other reads.
    /// </summary>
    private void loadLeaderboardTop(string name, Action<GetLeaderboardResult, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      if(!PlayFabClientAPI.IsClientLoggedIn())
      {
        errorCallback?.Invoke(null, loadId);
        return;
      }
      
      PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest()
        {
          StatisticName = name,
          MaxResultsCount = 20,
          ProfileConstraints = new PlayerProfileViewConstraints()
          {
            ShowStatistics = true,
            ShowDisplayName = true,
            ShowLastLogin = true,
            ShowLocations = true
          }
        }, 
        (res) =>
        {
          // loadId is handed back unchanged, so a caller with several loads in flight, such as
          // switching tabs quickly, can tell which reply belongs to which request.
          successCallback(res, loadId);
        }, 
        (err) =>
        {
          errorCallback(err, loadId);
        });
    }
    
    /// <summary>
    /// These wrappers pass a statistic name to loadMyself and do nothing else.
    /// </summary>
    public void LoadKillsDailyMyself(Action<List<PlayerLeaderboardEntry>, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadMyself("KillsDaily", successCallback, errorCallback, loadId);
    }
    
    public void LoadKillsWeeklyMyself(Action<List<PlayerLeaderboardEntry>, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadMyself("KillsWeekly", successCallback, errorCallback, loadId);
    }
    
    public void LoadKillsTotalMyself(Action<List<PlayerLeaderboardEntry>, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadMyself("Kills", successCallback, errorCallback, loadId);
    }
    
    public void LoadMaxKillsDailyMyself(Action<List<PlayerLeaderboardEntry>, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadMyself("MaxKillsDaily", successCallback, errorCallback, loadId);
    }
    
    public void LoadMaxKillsWeeklyMyself(Action<List<PlayerLeaderboardEntry>, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadMyself("MaxKillsWeekly", successCallback, errorCallback, loadId);
    }
    
    public void LoadMaxKillsTotalMyself(Action<List<PlayerLeaderboardEntry>, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadMyself("MaxKills", successCallback, errorCallback, loadId);
    }
    
    public void LoadScoreDailyMyself(Action<List<PlayerLeaderboardEntry>, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadMyself("BestScoreDaily", successCallback, errorCallback, loadId);
    }
    
    public void LoadScoreWeeklyMyself(Action<List<PlayerLeaderboardEntry>, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadMyself("BestScoreWeekly", successCallback, errorCallback, loadId);
    }
    
    public void LoadScoreTotalMyself(Action<List<PlayerLeaderboardEntry>, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadMyself("BestScore", successCallback, errorCallback, loadId);
    }
    
    public void LoadPlayerLevelTotalMyself(Action<List<PlayerLeaderboardEntry>, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      loadMyself("PlayerLevel", successCallback, errorCallback, loadId);
    }

    /// <summary>
    /// With MaxResultsCount 1, the around-player query returns only the player's own entry for the
    /// named statistic.
    /// </summary>
    private void loadMyself(string name, Action<List<PlayerLeaderboardEntry>, int> successCallback, Action<PlayFabError, int> errorCallback, int loadId)
    {
      if(!PlayFabClientAPI.IsClientLoggedIn())
      {
        errorCallback?.Invoke(null, loadId);
        return;
      }
      
      PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest()
        {
          StatisticName = name,
          MaxResultsCount = 1,
          ProfileConstraints = new PlayerProfileViewConstraints()
          {
            ShowStatistics = true,
            ShowDisplayName = true,
            ShowLastLogin = true,
            ShowLocations = true
          }
        }, 
        (result) =>
        {
          // A non-null result passes only its Leaderboard list on, together with loadId.
          if (result != null)
          {
            successCallback(result.Leaderboard, loadId);
          }
        }, 
        (err) =>
        {
          errorCallback(err, loadId);
        });
    }

    /// <summary>
    /// The "Kills" version of loadMyself without a loadId; errorCallback is handed straight to
    /// PlayFab.
    /// </summary>
    public void LoadMyself(Action<List<PlayerLeaderboardEntry>> successCallback, Action<PlayFabError> errorCallback)
    {
      if(!PlayFabClientAPI.IsClientLoggedIn())
      {
        errorCallback?.Invoke(null);
        return;
      }

      PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest()
        {
          StatisticName = "Kills",
          MaxResultsCount = 1,
          ProfileConstraints = new PlayerProfileViewConstraints()
          {
            ShowStatistics = true,
            ShowDisplayName = true,
            ShowLastLogin = true,
            ShowLocations = true
          }
        },
        (result) =>
        {
          if(result != null)
          {
            successCallback(result.Leaderboard);
          }
        },
        errorCallback);
    }

    /// <summary>
    /// Sends all ten statistics in one request: the kills value goes to six names, the score to
    /// three, and GamePlayed gets 1 for each call. How each value combines with the stored one
    /// (summed, kept as a maximum, or reset daily or weekly) depends on each statistic's setup in
    /// PlayFab, not on this code.
    /// </summary>
    public void UpdateBattleStatistics(int kills, int score)
    {
      if(!PlayFabClientAPI.IsClientLoggedIn())
      {
        return;
      }

      PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest()
        {
          Statistics = new List<StatisticUpdate>()
          {
             new StatisticUpdate()
             {
               StatisticName = "Kills",
               Value = kills
             },
             new StatisticUpdate()
             {
               StatisticName = "KillsDaily",
               Value = kills
             },
             new StatisticUpdate()
             {
               StatisticName = "KillsWeekly",
               Value = kills
             },
             new StatisticUpdate()
             {
               StatisticName = "MaxKills",
               Value = kills
             },
             new StatisticUpdate()
             {
               StatisticName = "MaxKillsDaily",
               Value = kills
             },
             new StatisticUpdate()
             {
               StatisticName = "MaxKillsWeekly",
               Value = kills
             },
             new StatisticUpdate()
             {
               StatisticName = "BestScore",
               Value = score
             },
             new StatisticUpdate()
             {
               StatisticName = "BestScoreDaily",
               Value = score
             },
             new StatisticUpdate()
             {
               StatisticName = "BestScoreWeekly",
               Value = score
             },
             new StatisticUpdate()
             {
               StatisticName = "GamePlayed",
               Value = 1
             }
          }
        },
        (result) =>
        {
        },
        (error) =>
        {
          // Success is ignored and only failures are logged.
          Debug.LogError(error.ErrorMessage);
        });
    }

    /// <summary>
    /// Sums ulvl over the player's weapon upgrades. AbilitiesUpgrades and ArmorUpgrades are sent as
    /// 0, because nothing here changes those counters.
    /// </summary>
    public void UpdateUpgradesStatistics()
    {
      if(!PlayFabClientAPI.IsClientLoggedIn())
      {
        return;
      }

      int weapons = 0;
      int armor = 0;
      int abilities = 0;

      foreach(PlayerWeaponUpgrade upgrade in Core.Player.WeaponUpgrades.upgrades)
      {
        // For example, upgrades at ulvl 2, 3 and 1 give WeaponsUpgrades = 6.
        weapons += upgrade.ulvl;
      }

      PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest()
        {
          Statistics = new List<StatisticUpdate>()
          {
            new StatisticUpdate()
            {
              StatisticName = "WeaponsUpgrades",
              Value = weapons
            },
            new StatisticUpdate()
            {
              StatisticName = "AbilitiesUpgrades",
              Value = abilities
            },
            new StatisticUpdate()
            {
              StatisticName = "ArmorUpgrades",
              Value = armor
            }
          }
        },
        (result) =>
        {
          Debug.Log("updated");
        },
        (error) =>
        {
          Debug.LogError(error.ErrorMessage);
        });
    }
  }
}
