/*
 * Ad-manager contract: readiness flags for each ad kind, plus Show methods that take an
 * Action<bool> completion callback and also return a bool.
 */
using System;
using UnityEngine;

public interface IAdsManager
{
    GameObject Instance { get; }
    bool IsRewardedReady { get; }
    bool IsSimpleReady { get; }
    bool IsDoubleChestReady { get; }
    bool FreeCoinsVideoReady { get; }
    bool DoubleRewardVideoReady { get; }

    bool ShowDoubleRewardVideo(Action<bool> successCallback, string type);
    bool ShowDoubleChestVideo(Action<bool> successCallback, string type);
    bool ShowDailyRewardVideo(Action<bool> successCallback);
    bool ShowFreeCoinsVideo(Action<bool> successCallback, string type);
    void ShowSimpleAd();
}
