// Stand-in for the PlayFab client SDK's PlayFab.ClientModels: the request and result models the game uses.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    // ISO 3166-1 alpha-2 country codes.
    public enum CountryCode
    {
        AD, AE, AF, AG, AI, AL, AM, AO, AQ, AR, AS, AT, AU, AW, AX, AZ,
        BA, BB, BD, BE, BF, BG, BH, BI, BJ, BL, BM, BN, BO, BQ, BR, BS, BT, BV, BW, BY, BZ,
        CA, CC, CD, CF, CG, CH, CI, CK, CL, CM, CN, CO, CR, CU, CV, CW, CX, CY, CZ,
        DE, DJ, DK, DM, DO, DZ,
        EC, EE, EG, EH, ER, ES, ET,
        FI, FJ, FK, FM, FO, FR,
        GA, GB, GD, GE, GF, GG, GH, GI, GL, GM, GN, GP, GQ, GR, GS, GT, GU, GW, GY,
        HK, HM, HN, HR, HT, HU,
        ID, IE, IL, IM, IN, IO, IQ, IR, IS, IT,
        JE, JM, JO, JP,
        KE, KG, KH, KI, KM, KN, KP, KR, KW, KY, KZ,
        LA, LB, LC, LI, LK, LR, LS, LT, LU, LV, LY,
        MA, MC, MD, ME, MF, MG, MH, MK, ML, MM, MN, MO, MP, MQ, MR, MS, MT, MU, MV, MW, MX, MY, MZ,
        NA, NC, NE, NF, NG, NI, NL, NO, NP, NR, NU, NZ,
        OM,
        PA, PE, PF, PG, PH, PK, PL, PM, PN, PR, PS, PT, PW, PY,
        QA,
        RE, RO, RS, RU, RW,
        SA, SB, SC, SD, SE, SG, SH, SI, SJ, SK, SL, SM, SN, SO, SR, SS, ST, SV, SX, SY, SZ,
        TC, TD, TF, TG, TH, TJ, TK, TL, TM, TN, TO, TR, TT, TV, TW, TZ,
        UA, UG, UM, US, UY, UZ,
        VA, VC, VE, VG, VI, VN, VU,
        WF, WS,
        YE, YT,
        ZA, ZM, ZW
    }

    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string AndroidDeviceId;
        public bool? CreateAccount;
    }

    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
    }

    public class GetUserDataRequest : PlayFabRequestCommon
    {
        public List<string> Keys;
        public string PlayFabId;
    }

    /// <summary>
    /// PlayFab's record also has LastUpdated and Permission; only Value is carried here, although
    /// the backend's own record keeps LastUpdated.
    /// </summary>
    public class UserDataRecord
    {
        public string Value;
    }

    public class GetUserDataResult : PlayFabResultCommon
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UpdateUserDataRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult : PlayFabResultCommon
    {
    }

    public class GetTitleDataRequest : PlayFabRequestCommon
    {
    }

    public class GetTitleDataResult : PlayFabResultCommon
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon
    {
    }

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
    }

    public class UpdatePlayerStatisticsRequest : PlayFabRequestCommon
    {
        public List<StatisticUpdate> Statistics;
    }

    public class UpdatePlayerStatisticsResult : PlayFabResultCommon
    {
    }

    /// <summary>
    /// PlayFab's value also carries the statistic's Version, which this stub neither has nor
    /// tracks.
    /// </summary>
    public class StatisticValue
    {
        public string StatisticName;
        public int Value;
    }

    public class GetPlayerStatisticsRequest : PlayFabRequestCommon
    {
    }

    public class GetPlayerStatisticsResult : PlayFabResultCommon
    {
        public List<StatisticValue> Statistics;
    }

    public class PlayerProfileViewConstraints
    {
        public bool ShowDisplayName;
        public bool ShowLastLogin;
        public bool ShowLocations;
        public bool ShowStatistics;
    }

    public class LocationModel
    {
        public CountryCode? CountryCode;
    }

    public class StatisticModel
    {
        public string Name;
        public int Value;
    }

    public class PlayerProfileModel
    {
        public string DisplayName;
        public DateTime? LastLogin;
        public List<LocationModel> Locations;
        public string PlayerId;
        public List<StatisticModel> Statistics;
    }

    /// <summary>
    /// PlayFab's entry also has DisplayName and PlayFabId fields; here the player is named only
    /// through Profile.
    /// </summary>
    public class PlayerLeaderboardEntry
    {
        public int Position;
        public PlayerProfileModel Profile;
        public int StatValue;
    }

    /// <summary>
    /// PlayFab's request also has StartPosition; without it, a leaderboard from the top always
    /// begins at position 0 here.
    /// </summary>
    public class GetLeaderboardRequest : PlayFabRequestCommon
    {
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
        public string StatisticName;
    }

    public class GetLeaderboardResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class GetLeaderboardAroundPlayerRequest : PlayFabRequestCommon
    {
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
        public string StatisticName;
    }

    public class GetLeaderboardAroundPlayerResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class WriteClientPlayerEventRequest : PlayFabRequestCommon
    {
        public Dictionary<string, object> Body;
        public string EventName;
    }

    public class WriteEventResponse : PlayFabResultCommon
    {
    }

    public class GetTimeRequest : PlayFabRequestCommon
    {
    }

    public class GetTimeResult : PlayFabResultCommon
    {
        public DateTime Time;
    }
}
