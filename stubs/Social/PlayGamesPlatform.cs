// Stand-in for Google Play Games' GooglePlayGames.PlayGamesPlatform: the Social platform itself, so its achievements are the ones Social keeps; answered on a later frame.
using System;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

        PlayGamesPlatform()
        {
        }

        public static PlayGamesPlatform Instance { get { return instance; } }

        // The steps that unlock an incremental achievement are set in the Play Games console, which
        // can't be had here: an increment enters the achievement in Social's list as begun, and only
        // a report of 100 completes it.
        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            UnityEngine.Social.ReportProgress(achievementID, 0.0, callback);
        }
    }
}
