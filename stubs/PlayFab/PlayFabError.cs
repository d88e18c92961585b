// Stand-in for the PlayFab client SDK's PlayFab.PlayFabError: the error a failed call of the local backend reports.
namespace PlayFab
{
    public class PlayFabError
    {
        public string ErrorMessage;

        // The API the error came from and the server's error name (only shown in the report).
        internal string ApiEndpoint;
        internal string ErrorName;

        internal PlayFabError(string apiEndpoint, string errorName, string errorMessage)
        {
            ApiEndpoint = apiEndpoint;
            ErrorName = errorName;
            ErrorMessage = errorMessage;
        }

        public string GenerateErrorReport()
        {
            return ApiEndpoint + ": " + ErrorName + ": " + ErrorMessage;
        }
    }
}
