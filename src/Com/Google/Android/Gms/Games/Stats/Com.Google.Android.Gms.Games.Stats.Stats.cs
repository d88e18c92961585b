/*
 * Interface whose loadPlayerStats takes an API client and a force-reload flag and returns a
 * pending stats result.
 */
using UnityEngine;

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface Stats
    {
        Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(Com.Google.Android.Gms.Common.Api.GoogleApiClient apiClient, bool forceReload);
    }
}
