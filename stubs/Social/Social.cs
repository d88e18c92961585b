// Stand-in for Unity's UnityEngine.Social: a local platform, which Play Games is; sign-in succeeds, achievement progress (also Play Games' increments) is kept in memory in one list, answers come on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static LocalUser user = new LocalUser();
        static readonly Dictionary<string, double> progress = new Dictionary<string, double>();

        static Social()
        {
            Engine.OnReset += () =>
            {
                user = new LocalUser();
                progress.Clear();
            };
        }

        public static ILocalUser localUser { get { return user; } }

        // Keeps the highest progress reported for each achievement (100 = completed).
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            double old;
            if (!Social.progress.TryGetValue(achievementID, out old) || progress > old)
                Social.progress[achievementID] = progress;
            Engine.Post(() => callback?.Invoke(true));
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            IAchievement[] achievements = progress
                .Select(p => (IAchievement)new Achievement { id = p.Key, percentCompleted = p.Value })
                .ToArray();
            Engine.Post(() => callback?.Invoke(achievements));
        }

        // There is no achievements screen here.
        public static void ShowAchievementsUI()
        {
        }

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                Engine.Post(() =>
                {
                    authenticated = true;
                    callback?.Invoke(true);
                });
            }
        }

        class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed { get { return percentCompleted >= 100.0; } }
        }
    }
}
