// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: there is no network here, so every request ends, on a later frame, in a network error.
using System;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        UnityWebRequest()
        {
            downloadHandler = new DownloadHandler();
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest();
        }

        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            Engine.Post(() =>
            {
                isNetworkError = true;
                error = "Cannot resolve destination host";
                operation.Complete();
            });
            return operation;
        }

        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    // Holds what was received: nothing, as no request reaches a server.
    public class DownloadHandler
    {
        public string text { get { return ""; } }
    }
}
