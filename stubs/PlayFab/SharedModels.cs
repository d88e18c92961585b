// Stand-in for the PlayFab client SDK's PlayFab.SharedModels: base classes of the request and result models.
namespace PlayFab.SharedModels
{
    public class PlayFabRequestCommon
    {
    }

    public class PlayFabResultCommon
    {
    }
}
