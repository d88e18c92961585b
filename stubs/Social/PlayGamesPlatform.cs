// Stand-in for Google Play Games' GooglePlayGames.PlayGamesPlatform: incremental achievement steps are counted in memory, answered on a later frame.
using System;
using System.Collections.Generic;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

        readonly Dictionary<string, int> steps = new Dictionary<string, int>();

        static PlayGamesPlatform()
        {
            UnityEngine.Engine.OnReset += () => instance.steps.Clear();
        }

        PlayGamesPlatform()
        {
        }

        public static PlayGamesPlatform Instance { get { return instance; } }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            int old;
            this.steps.TryGetValue(achievementID, out old);
            this.steps[achievementID] = old + steps;
            UnityEngine.Engine.Post(() => callback?.Invoke(true));
        }
    }
}
