// Stand-in for Google Play Games' Android binding types in Com.Google.Android.Gms.Games.Stats (named by src/Com only; nothing calls them).
namespace Com.Google.Android.Gms.Games.Stats
{
    public interface PlayerStats
    {
    }

    // In the plugin this wraps a Java result and implements Stats_LoadPlayerStatsResult; that interface is declared
    // by the game in src/Com, which this assembly cannot see, so here it is only the type named by Stats.loadPlayerStats.
    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
