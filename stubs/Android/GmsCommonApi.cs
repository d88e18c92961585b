// Stand-in for Google Play Games' Android binding types in Com.Google.Android.Gms.Common.Api (named by src/Com only; nothing calls them).
namespace Com.Google.Android.Gms.Common.Api
{
    public class GoogleApiClient
    {
    }

    public interface PendingResult<R>
    {
    }

    public class Status
    {
    }
}
