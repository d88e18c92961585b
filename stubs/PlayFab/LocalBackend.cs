// Stand-in for the PlayFab service itself: a small local backend kept in persistentDataPath/playfab_backend.json.
//
// Title configuration, read through Resources.Load<TextAsset> (so under <dataPath>/Resources; missing file = empty):
// - Resources "PlayFab/TitleData": the title data, a plain JSON object of string values, e.g. {"forced_ads_period": "180"}.
// - Resources "PlayFab/Statistics": how each statistic is aggregated and reset, e.g.
//   {"Kills": {"Aggregation": "Sum"}, "KillsDaily": {"Aggregation": "Sum", "Reset": "Day"}, "MaxKills": {"Aggregation": "Max"}}.
//   Aggregation: Last (default), Sum, Max, Min. Reset: Hour, Day, Week (Monday 00:00 UTC), Month, or none (default).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    internal class LocalBackend
    {
        internal const string TitleDataResource = "PlayFab/TitleData";
        internal const string StatisticsResource = "PlayFab/Statistics";

        internal class Failure : Exception
        {
            public readonly string ErrorName;

            public Failure(string errorName, string message) : base(message)
            {
                ErrorName = errorName;
            }
        }

        internal class Player
        {
            public string PlayFabId;
            public string AndroidDeviceId;
            public string DisplayName;
            public DateTime Created;
            public DateTime? LastLogin;
            public string CountryCode;
            public Dictionary<string, DataRecord> Data = new Dictionary<string, DataRecord>();
            public Dictionary<string, Statistic> Statistics = new Dictionary<string, Statistic>();
            public List<PlayerEvent> Events = new List<PlayerEvent>();
        }

        internal class DataRecord
        {
            public string Value;
            public DateTime LastUpdated;
        }

        internal class Statistic
        {
            public int Value;
            public DateTime Period;
        }

        internal class PlayerEvent
        {
            public string EventName;
            public DateTime Timestamp;
            public JObject Body;
        }

        internal class StatisticSettings
        {
            public string Aggregation;
            public string Reset;
        }

        public List<Player> Players = new List<Player>();

        private static string sessionPlayFabId;

        static LocalBackend()
        {
            // A reset of the engine is a restart of the app: the session is gone.
            Engine.OnReset += () => sessionPlayFabId = null;
        }

        internal static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playfab_backend.json"); }
        }

        // The logged-in player, or null.
        internal static string SessionPlayFabId()
        {
            return sessionPlayFabId;
        }

        internal static void StartSession(string playFabId)
        {
            sessionPlayFabId = playFabId;
        }

        internal static LocalBackend Load()
        {
            if (!File.Exists(FilePath))
            {
                return new LocalBackend();
            }

            return JsonConvert.DeserializeObject<LocalBackend>(File.ReadAllText(FilePath)) ?? new LocalBackend();
        }

        internal void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }

        internal static T LoadTitleFile<T>(string resourcePath) where T : new()
        {
            TextAsset asset = Resources.Load<TextAsset>(resourcePath);
            string text = asset != null ? asset.text : null;

            if (string.IsNullOrWhiteSpace(text))
            {
                return new T();
            }

            return JsonConvert.DeserializeObject<T>(text) ?? new T();
        }

        private Player Find(string playFabId)
        {
            Player player = Players.Find(p => p.PlayFabId == playFabId);

            if (player == null)
            {
                throw new Failure("AccountNotFound", "User not found");
            }

            return player;
        }

        internal LoginResult LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request)
        {
            if (string.IsNullOrEmpty(request.AndroidDeviceId))
            {
                throw new Failure("InvalidParams", "AndroidDeviceId is required");
            }

            DateTime now = DateTime.UtcNow;
            Player player = Players.Find(p => p.AndroidDeviceId == request.AndroidDeviceId);

            if (player == null)
            {
                if (request.CreateAccount != true)
                {
                    throw new Failure("AccountNotFound", "User not found");
                }

                player = new Player { PlayFabId = MakePlayFabId(request.AndroidDeviceId), AndroidDeviceId = request.AndroidDeviceId, Created = now };
                Players.Add(player);
            }

            player.LastLogin = now;
            player.CountryCode = CurrentCountryCode();

            return new LoginResult { PlayFabId = player.PlayFabId };
        }

        // A stable id per device id: 16 hex digits of its hash.
        private static string MakePlayFabId(string deviceId)
        {
            // PlayFab hands out ids of its own, but here the first 8 bytes of the SHA-1 become 16
            // uppercase hex digits, so one device id gets the same PlayFabId again even after the
            // backend file is deleted.
            using (SHA1 sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes("AndroidDevice:" + deviceId));
                return BitConverter.ToString(hash, 0, 8).Replace("-", string.Empty);
            }
        }

        // The server locates a player by address; here, by the region the machine is set to.
        private static string CurrentCountryCode()
        {
            try
            {
                CountryCode code;
                string region = RegionInfo.CurrentRegion.TwoLetterISORegionName;
                return Enum.TryParse(region, out code) ? code.ToString() : null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        internal GetUserDataResult GetUserData(string sessionId, GetUserDataRequest request)
        {
            // Another player's data comes back in full, because records here keep no Permission;
            // PlayFab returns only Public records when PlayFabId names someone other than the
            // caller.
            Player player = Find(string.IsNullOrEmpty(request.PlayFabId) ? sessionId : request.PlayFabId);
            var data = new Dictionary<string, UserDataRecord>();

            foreach (var pair in player.Data)
            {
                if (request.Keys == null || request.Keys.Contains(pair.Key))
                {
                    data[pair.Key] = new UserDataRecord { Value = pair.Value.Value };
                }
            }

            return new GetUserDataResult { Data = data };
        }

        internal UpdateUserDataResult UpdateUserData(string sessionId, UpdateUserDataRequest request)
        {
            Player player = Find(sessionId);
            DateTime now = DateTime.UtcNow;

            if (request.Data != null)
            {
                foreach (var pair in request.Data)
                {
                    if (pair.Value == null)
                    {
                        player.Data.Remove(pair.Key);
                    }
                    else
                    {
                        player.Data[pair.Key] = new DataRecord { Value = pair.Value, LastUpdated = now };
                    }
                }
            }

            return new UpdateUserDataResult();
        }

        internal UpdateUserTitleDisplayNameResult UpdateUserTitleDisplayName(string sessionId, UpdateUserTitleDisplayNameRequest request)
        {
            Player player = Find(sessionId);

            // Only the length is checked; PlayFab also refuses a name that another player of the
            // title already has (NameNotAvailable), while here two players can share one name.
            if (request.DisplayName == null || request.DisplayName.Length < 3 || request.DisplayName.Length > 25)
            {
                throw new Failure("InvalidParams", "DisplayName must be between 3 and 25 characters");
            }

            player.DisplayName = request.DisplayName;

            return new UpdateUserTitleDisplayNameResult();
        }

        // Start of the statistic's current reset period (MinValue for a statistic that never resets).
        private static DateTime PeriodStart(StatisticSettings settings, DateTime now)
        {
            switch (settings != null ? settings.Reset : null)
            {
                case "Hour": return new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0, DateTimeKind.Utc);
                case "Day": return new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, DateTimeKind.Utc);
                case "Week": return new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, DateTimeKind.Utc).AddDays(-(((int)now.DayOfWeek + 6) % 7));
                case "Month": return new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc);
                default: return DateTime.MinValue;
            }
        }

        // The player's statistics of the current periods.
        private static Dictionary<string, int> Current(Player player, Dictionary<string, StatisticSettings> settings, DateTime now)
        {
            var values = new Dictionary<string, int>();

            foreach (var pair in player.Statistics)
            {
                StatisticSettings setting;
                settings.TryGetValue(pair.Key, out setting);

                if (pair.Value.Period == PeriodStart(setting, now))
                {
                    values[pair.Key] = pair.Value.Value;
                }
            }

            return values;
        }

        internal UpdatePlayerStatisticsResult UpdatePlayerStatistics(string sessionId, UpdatePlayerStatisticsRequest request)
        {
            Player player = Find(sessionId);

            if (request.Statistics == null || request.Statistics.Count == 0 || request.Statistics.Any(s => s == null || string.IsNullOrEmpty(s.StatisticName)))
            {
                throw new Failure("InvalidParams", "Statistics must be a list of named values");
            }

            var settings = LoadTitleFile<Dictionary<string, StatisticSettings>>(StatisticsResource);
            DateTime now = DateTime.UtcNow;

            foreach (StatisticUpdate update in request.Statistics)
            {
                StatisticSettings setting;
                settings.TryGetValue(update.StatisticName, out setting);
                Dictionary<string, int> current = Current(player, settings, now);
                int old;
                int value = update.Value;

                if (current.TryGetValue(update.StatisticName, out old))
                {
                    switch (setting != null ? setting.Aggregation : null)
                    {
                        case "Sum": value = old + update.Value; break;
                        case "Max": value = Math.Max(old, update.Value); break;
                        case "Min": value = Math.Min(old, update.Value); break;
                    }
                }

                // A value from an earlier period is simply overwritten, not kept as an older
                // version the way PlayFab keeps a reset statistic's earlier leaderboards.
                player.Statistics[update.StatisticName] = new Statistic { Value = value, Period = PeriodStart(setting, now) };
            }

            return new UpdatePlayerStatisticsResult();
        }

        internal GetPlayerStatisticsResult GetPlayerStatistics(string sessionId)
        {
            Player player = Find(sessionId);
            var settings = LoadTitleFile<Dictionary<string, StatisticSettings>>(StatisticsResource);

            return new GetPlayerStatisticsResult
            {
                Statistics = Current(player, settings, DateTime.UtcNow)
                    .Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList()
            };
        }

        // The ranking of one statistic over all players, highest first, from the top or around aroundId.
        internal List<PlayerLeaderboardEntry> GetLeaderboard(string aroundId, string statisticName, int? maxResultsCount, PlayerProfileViewConstraints show)
        {
            int count = maxResultsCount ?? 10;

            if (string.IsNullOrEmpty(statisticName) || count < 1 || count > 100)
            {
                throw new Failure("InvalidParams", "StatisticName is required and MaxResultsCount must be 1 to 100");
            }

            var settings = LoadTitleFile<Dictionary<string, StatisticSettings>>(StatisticsResource);
            DateTime now = DateTime.UtcNow;
            show = show ?? new PlayerProfileViewConstraints();

            var ranking = Players
                .Select(p => new { Player = p, Statistics = Current(p, settings, now) })
                .Where(r => r.Statistics.ContainsKey(statisticName))
                .OrderByDescending(r => r.Statistics[statisticName])
                .ThenBy(r => r.Player.PlayFabId, StringComparer.Ordinal)
                .ToList();

            int start = 0;

            if (aroundId != null)
            {
                int index = ranking.FindIndex(r => r.Player.PlayFabId == aroundId);

                if (index < 0)
                {
                    return new List<PlayerLeaderboardEntry>();
                }

                start = Math.Max(0, Math.Min(index - count / 2, ranking.Count - count));
            }

            var entries = new List<PlayerLeaderboardEntry>();

            for (int i = start; i < ranking.Count && i < start + count; i++)
            {
                Player player = ranking[i].Player;
                CountryCode country;

                entries.Add(new PlayerLeaderboardEntry
                {
                    Position = i,
                    StatValue = ranking[i].Statistics[statisticName],
                    Profile = new PlayerProfileModel
                    {
                        PlayerId = player.PlayFabId,
                        DisplayName = show.ShowDisplayName ? player.DisplayName : null,
                        LastLogin = show.ShowLastLogin ? player.LastLogin : null,
                        Locations = !show.ShowLocations ? null
                            : Enum.TryParse(player.CountryCode ?? string.Empty, out country)
                                ? new List<LocationModel> { new LocationModel { CountryCode = country } }
                                : new List<LocationModel>(),
                        Statistics = !show.ShowStatistics ? null
                            : ranking[i].Statistics.Select(s => new StatisticModel { Name = s.Key, Value = s.Value }).ToList()
                    }
                });
            }

            return entries;
        }

        internal WriteEventResponse WritePlayerEvent(string sessionId, WriteClientPlayerEventRequest request)
        {
            Player player = Find(sessionId);

            if (string.IsNullOrEmpty(request.EventName))
            {
                throw new Failure("InvalidParams", "EventName is required");
            }

            player.Events.Add(new PlayerEvent
            {
                EventName = request.EventName,
                Timestamp = DateTime.UtcNow,
                Body = request.Body != null ? JObject.FromObject(request.Body) : null
            });

            return new WriteEventResponse();
        }
    }
}
