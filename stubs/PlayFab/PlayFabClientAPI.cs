// Stand-in for the PlayFab client SDK's PlayFab.PlayFabClientAPI: calls go to a small local backend (LocalBackend.cs); results come on a later frame.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn()
        {
            return LocalBackend.SessionPlayFabId() != null;
        }

        /// <summary>
        /// The customData and extraHeaders arguments are ignored in this stub, while the PlayFab
        /// SDK hands customData back on the result.
        /// </summary>
        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("LoginWithAndroidDeviceID", request, false, resultCallback, errorCallback,
                (backend, playFabId, req) => backend.LoginWithAndroidDeviceID(req));
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("GetUserData", request, true, resultCallback, errorCallback,
                (backend, playFabId, req) => backend.GetUserData(playFabId, req));
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("UpdateUserData", request, true, resultCallback, errorCallback,
                (backend, playFabId, req) => backend.UpdateUserData(playFabId, req));
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // The request's Keys are ignored in this stub and the whole title file is returned,
            // while PlayFab returns only the keys asked for when any are given.
            Send("GetTitleData", request, true, resultCallback, errorCallback,
                (backend, playFabId, req) => new GetTitleDataResult { Data = LocalBackend.LoadTitleFile<Dictionary<string, string>>(LocalBackend.TitleDataResource) });
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("UpdateUserTitleDisplayName", request, true, resultCallback, errorCallback,
                (backend, playFabId, req) => backend.UpdateUserTitleDisplayName(playFabId, req));
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("UpdatePlayerStatistics", request, true, resultCallback, errorCallback,
                (backend, playFabId, req) => backend.UpdatePlayerStatistics(playFabId, req));
        }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("GetPlayerStatistics", request, true, resultCallback, errorCallback,
                (backend, playFabId, req) => backend.GetPlayerStatistics(playFabId));
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("GetLeaderboard", request, true, resultCallback, errorCallback,
                (backend, playFabId, req) => new GetLeaderboardResult
                {
                    Leaderboard = backend.GetLeaderboard(null, req.StatisticName, req.MaxResultsCount, req.ProfileConstraints)
                });
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("GetLeaderboardAroundPlayer", request, true, resultCallback, errorCallback,
                (backend, playFabId, req) => new GetLeaderboardAroundPlayerResult
                {
                    Leaderboard = backend.GetLeaderboard(playFabId, req.StatisticName, req.MaxResultsCount, req.ProfileConstraints)
                });
        }

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send("WritePlayerEvent", request, true, resultCallback, errorCallback,
                (backend, playFabId, req) => backend.WritePlayerEvent(playFabId, req));
        }

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // The time is this machine's clock in this stub, not the server's as in PlayFab.
            Send("GetTime", request, true, resultCallback, errorCallback,
                (backend, playFabId, req) => new GetTimeResult { Time = DateTime.UtcNow });
        }

        // The request is serialised when sent (so later changes by the caller, e.g. to a reused
        // dictionary, do not reach the server); the server handles it and the answer comes on the next frame.
        private static void Send<TRequest, TResult>(string api, TRequest request, bool needsLogin,
            Action<TResult> resultCallback, Action<PlayFabError> errorCallback,
            Func<LocalBackend, string, TRequest, TResult> handle)
        {
            string endpoint = "/Client/" + api;
            string playFabId = LocalBackend.SessionPlayFabId();
            string body = request == null ? null : JsonConvert.SerializeObject(request);

            Engine.Post(() =>
            {
                TResult result = default(TResult);
                PlayFabError error = null;

                // Calling without a login reports NotAuthenticated through errorCallback on a
                // later frame in this stub, while the PlayFab SDK throws a PlayFabException at
                // once from the call itself.
                if (needsLogin && playFabId == null)
                {
                    error = new PlayFabError(endpoint, "NotAuthenticated", "Must be logged in to call this method");
                }
                else if (body == null)
                {
                    error = new PlayFabError(endpoint, "InvalidParams", "Request is null");
                }
                else
                {
                    try
                    {
                        LocalBackend backend = LocalBackend.Load();
                        result = handle(backend, playFabId, JsonConvert.DeserializeObject<TRequest>(body));
                        backend.Save();

                        if (result is LoginResult login)
                        {
                            LocalBackend.StartSession(login.PlayFabId);
                        }
                    }
                    catch (LocalBackend.Failure e)
                    {
                        error = new PlayFabError(endpoint, e.ErrorName, e.Message);
                    }
                    catch (Exception e) when (e is JsonException || e is System.IO.IOException || e is UnauthorizedAccessException)
                    {
                        error = new PlayFabError(endpoint, "InternalServerError", e.Message);
                    }
                }

                if (error != null)
                {
                    errorCallback?.Invoke(error);
                }
                else
                {
                    resultCallback?.Invoke(result);
                }
            });
        }
    }
}
