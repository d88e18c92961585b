using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace ThrowIO.Tests
{
    // Achievements: signed in at start through the Social platform, so reports reach it.
    public class AchievementTests
    {
        [Fact]
        public void SignInShowsTheButtonAndReportsReachThePlatform()
        {
            GameRunner.Boot();
            GameRunner.Run(0.5f);

            Assert.True(Core.Achivements.Authenticated);
            Assert.True(Engine.Find("UICore/Lobby/AchievementsButton").activeSelf);

            Core.Achivements.DoubleKill();
            GameRunner.Run(0.2f);
            IAchievement[] achievements = null;
            Social.LoadAchievements(list => achievements = list);
            GameRunner.Run(0.2f);
            Assert.Contains(achievements, a => a.completed);
        }
    }
}
