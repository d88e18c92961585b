/*
 * Drives the lobby's side screens through the same path a player uses. Each test boots into the
 * lobby, presses controls by their scene paths with GameRunner.Click or Slide (these assert that
 * the control is on screen and interactable), and steps frames. It then reads UI state, labels,
 * audio sources, opened URLs or the quit flag. The tests that check persistence boot a second time
 * on the same save folder and expect settings, language, GDPR consent or the offer to survive as
 * on a real relaunch. The helpers at the top wrap Escape and Back with enough frames for the
 * screen change to finish.
 */
using System.Collections.Generic;
using System.IO;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ThrowIO.Tests.GameRunner;

namespace ThrowIO.Tests
{
    // The lobby's side screens (settings, profile, how to play, rate us, GDPR, quit) and Back between them.
    public class LobbyScreenTests
    {


        /// <summary>
        /// The key goes in through HostInput like a real key press. Three frames follow, so the
        /// game can read it and the screen can change before the next assert.
        /// </summary>
        private static void PressEscape()
        {
            HostInput.PressKey(KeyCode.Escape);
            GameRunner.Run(3 * GameRunner.Frame);
        }

        /// <summary>
        /// Presses the shared Back button and waits 0.2 s, so the lobby's state and visibility have
        /// settled before they are asserted.
        /// </summary>
        private static void Back()
        {
            GameRunner.Click("UICore/Back/BackButton");
            GameRunner.Run(0.2f);
        }

        // --- Settings ---

        [Fact]
        public void SettingsSwitchFrameRateSoundAndSensitivityAndKeepThemAcrossARestart()
        {
            // Click flips each toggle from its current value. Starting from a fresh profile, the
            // asserts below show that this turns the frame-rate and sound toggles off.
            var save = GameRunner.Boot();
            GameRunner.Click("UICore/Lobby/SettingsButton");
            GameRunner.Click("UICore/Settings/FpsToggle");
            GameRunner.Click("UICore/Settings/SoundToggle");
            GameRunner.Slide("UICore/Settings/SensitivitySlider", 0.8f);

            // With the frame-rate toggle off, the game must target 30 frames per second.
            Assert.Equal(30, Application.targetFrameRate);
            // Sound off must disable every UI and world audio source, not just mute some of them.
            Assert.All(Core.Audio.uiSources, source => Assert.False(source.enabled));
            Assert.All(Core.Audio.worldSources, source => Assert.False(source.enabled));
            Back();
            Assert.Equal(UIState.Lobby, Core.UI.state);

            // Rebooting on the same folder: the frame rate and sound must be applied at start,
            // before the settings screen is opened again.
            GameRunner.Boot(save);
            Assert.Equal(30, Application.targetFrameRate);
            Assert.All(Core.Audio.uiSources, source => Assert.False(source.enabled));
            GameRunner.Click("UICore/Lobby/SettingsButton");
            Assert.False(Engine.Find("UICore/Settings/FpsToggle").GetComponent<Toggle>().isOn);
            Assert.False(Engine.Find("UICore/Settings/SoundToggle").GetComponent<Toggle>().isOn);
            // The slider value is compared to 3 decimal places, so small float rounding on save
            // and load still passes.
            Assert.Equal(0.8f, Engine.Find("UICore/Settings/SensitivitySlider").GetComponent<Slider>().value, 3);
        }

        [Fact]
        public void LanguageButtonTranslatesTheScreensAndIsKeptAcrossARestart()
        {
            var save = GameRunner.Boot();
            // Half a second of lobby frames runs before the test compares the Settings title with
            // the English text.
            GameRunner.Run(0.5f);
            GameRunner.Click("UICore/Lobby/SettingsButton");
            Assert.Equal("Settings", TextAt("UICore/Settings/Title"));

            GameRunner.Click("UICore/Settings/Languages/Russian");

            // A single language click must retranslate labels on the open screen and on the hidden
            // lobby alike.
            Assert.Equal("Настройки", TextAt("UICore/Settings/Title"));
            Assert.Equal("Звук", TextAt("UICore/Settings/SoundToggle/Label"));
            Assert.Equal("Играть", TextAt("UICore/Lobby/PlayButton/Label"));
            // An unknown key comes back unchanged, so a missing translation shows its key instead
            // of an empty label.
            Assert.Equal("no_such_key", Core.Localization.Get("no_such_key"));
            // The button for the current language is disabled and the other one stays enabled.
            Assert.False(Engine.Find("UICore/Settings/Languages/Russian").GetComponent<Button>().interactable);
            Assert.True(Engine.Find("UICore/Settings/Languages/English").GetComponent<Button>().interactable);

            // The chosen language must be saved. After the reboot the lobby is translated before
            // Settings is even opened.
            GameRunner.Boot(save);
            GameRunner.Run(0.5f);
            Assert.Equal("Играть", TextAt("UICore/Lobby/PlayButton/Label"));
            GameRunner.Click("UICore/Lobby/SettingsButton");
            Assert.Equal("Настройки", TextAt("UICore/Settings/Title"));
        }

        // --- The player profile ---

        private static void SetStatistics(Dictionary<string, int> values)
        {
            // Writes statistics through the PlayFab client, the same backend the profile screen
            // reads. It then steps frames until the callback fires, failing on any error or after
            // 2 s.
            var request = new UpdatePlayerStatisticsRequest { Statistics = new List<StatisticUpdate>() };
            foreach (var pair in values) request.Statistics.Add(new StatisticUpdate { StatisticName = pair.Key, Value = pair.Value });
            bool done = false;
            PlayFabClientAPI.UpdatePlayerStatistics(request, r => done = true, e => Assert.Fail(e.ErrorMessage));
            Assert.True(GameRunner.RunUntil(() => done, 2f));
        }

        [Fact]
        public void PlayerButtonShowsTheBackendStatisticsAndBackLeavesIt()
        {
            GameRunner.Boot();
            // TimePlayed 135 must show as 2h 15m, so the screen reads the value as minutes. Kills
            // 9 over Deaths 4 gives the 2.25 ratio.
            SetStatistics(new Dictionary<string, int> { { "Kills", 9 }, { "Deaths", 4 }, { "GamePlayed", 3 }, { "TimePlayed", 135 } });

            GameRunner.Click("UICore/Lobby/PlayerButton");
            Assert.True(GameRunner.RunUntil(() => Shown("UICore/Player/Stats"), 2f));

            Assert.Equal(Core.Player.PlayerName, TextAt("UICore/Player/Stats/Name"));
            Assert.Equal("9", TextAt("UICore/Player/Stats/Kills"));
            Assert.Equal("3", TextAt("UICore/Player/Stats/GamesPlayed"));
            Assert.Equal("2h 15m", TextAt("UICore/Player/Stats/TimePlayed"));
            Assert.Equal("2.25", TextAt("UICore/Player/Stats/KillsPerDeath"));
            // Once the statistics have arrived, the loading indicator must be hidden.
            Assert.False(Shown("UICore/Player/Loading"));

            Back();
            Assert.Equal(UIState.Lobby, Core.UI.state);
            Assert.True(Shown("UICore/Lobby"));
            Assert.False(Shown("UICore/Player"));
        }

        [Fact]
        public void ProfileOnABackendErrorOffersARetryThatLoadsIt()
        {
            var save = GameRunner.Boot();
            SetStatistics(new Dictionary<string, int> { { "Kills", 7 } });
            // The backend's data lives as JSON in the save folder. Overwriting it with broken JSON
            // makes the next request fail, and the original text is kept so it can be put back.
            var backend = Path.Combine(save, "playfab_backend.json");
            var intact = File.ReadAllText(backend);
            File.WriteAllText(backend, "{ not json");

            // The level button opens the same profile screen as the player button.
            GameRunner.Click("UICore/PlayerLevel/PlayerLevelButton");
            Assert.True(GameRunner.RunUntil(() => Shown("UICore/Player/RetryButton"), 2f));
            Assert.True(Shown("UICore/Player/Error"));
            Assert.False(Shown("UICore/Player/Stats"));

            // Once the file is restored, Retry must load the profile again and hide itself.
            File.WriteAllText(backend, intact);
            GameRunner.Click("UICore/Player/RetryButton");
            Assert.True(GameRunner.RunUntil(() => Shown("UICore/Player/Stats"), 2f));
            Assert.False(Shown("UICore/Player/RetryButton"));
            Assert.Equal("7", TextAt("UICore/Player/Stats/Kills"));

            // Escape must leave the profile for the lobby just as Back does.
            PressEscape();
            Assert.Equal(UIState.Lobby, Core.UI.state);
        }

        // --- How to play, rate us ---

        [Fact]
        public void InfoButtonShowsHowToPlayAndBackReturnsToTheLobby()
        {
            GameRunner.Boot();

            GameRunner.Click("UICore/Lobby/InfoButton");
            Assert.True(Shown("UICore/Info"));
            Assert.False(Shown("UICore/Lobby"));

            Back();
            Assert.Equal(UIState.Lobby, Core.UI.state);
            Assert.False(Shown("UICore/Info"));
        }

        // Plays two minutes, then comes back to the lobby, where the game may ask for a rating.
        private static void ReturnToTheLobbyAfterTwoMinutes()
        {
            // Time.time counts from the engine reset, so this steps until about 121 s have passed
            // in total. For example, if the boot took 3 s, this runs 118 s. Opening Info and
            // pressing Back then brings the player back to the lobby.
            GameRunner.Run(121f - Time.time);
            GameRunner.Click("UICore/Lobby/InfoButton");
            Back();
            // 2.5 s of frames give the rating popup time to appear.
            GameRunner.Run(2.5f);
        }

        private static void RateWith(int stars)
        {
            // An owned skin besides the starting items makes the player eligible. The test further
            // down shows the popup stays away without it.
            Core.Player.Skins.Add(2);
            ReturnToTheLobbyAfterTwoMinutes();
            Assert.True(Shown("UICore/RateUs"));
            GameRunner.Click("UICore/RateUs/Stars/Star" + stars);
            GameRunner.Click("UICore/RateUs/OkButton");
            Assert.False(Shown("UICore/RateUs"));
        }

        [Fact]
        public void FiveStarsOpenTheStorePage()
        {
            GameRunner.Boot();

            RateWith(5);

            // Five stars must open exactly one URL, the store link from the game settings.
            Assert.Equal(new[] { Core.GameSettings.AppStoreLink }, Engine.OpenedUrls);
        }

        [Fact]
        public void RatingIsNotAskedOfAPlayerWithOnlyTheStartingItems()
        {
            GameRunner.Boot();

            ReturnToTheLobbyAfterTwoMinutes();

            Assert.False(Shown("UICore/RateUs"));
        }

        // --- GDPR consent ---

        [Fact]
        public void GdprIsShownOnFirstStartAndNotAgainOnceAccepted()
        {
            var save = GameRunner.Boot();
            Assert.True(Shown("UICore/GDPR"));
            GameRunner.Click("UICore/GDPR/PrivacyButton");
            GameRunner.Click("UICore/GDPR/TermsButton");
            // The URLs must open in the order of the clicks; the list checks both the order and
            // the count.
            Assert.Equal(new[] { "https://policies.example/privacy", "https://policies.example/terms" }, Engine.OpenedUrls);

            // Accepting hides the popup and must be saved, since the reboot below expects it gone.
            GameRunner.Click("UICore/GDPR/AcceptButton");
            Assert.False(Shown("UICore/GDPR"));

            GameRunner.Boot(save);
            Assert.False(Shown("UICore/GDPR"));
        }

        [Fact]
        public void GdprNotAcceptedIsShownAgainAfterARestart()
        {
            var save = GameRunner.Boot();
            Assert.True(Shown("UICore/GDPR"));

            // Booting again without accepting must bring the popup back.
            GameRunner.Boot(save);

            Assert.True(Shown("UICore/GDPR"));
        }

        // --- Quit and Back ---

        [Fact]
        public void EscapeInTheLobbyAsksToQuitAndYesQuits()
        {
            GameRunner.Boot();

            PressEscape();
            Assert.True(Shown("UICore/Quit"));

            GameRunner.Click("UICore/Quit/YesButton");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void EscapeInTheLobbyClosesTheOfferFirstThenTogglesTheQuitPopup()
        {
            // The offer is expected on the second launch only, hence two boots on one folder.
            var save = GameRunner.Boot();
            GameRunner.Boot(save);
            Assert.True(Shown("UICore/Offer"));

            // With the offer open, the first Escape closes only the offer and must not open the
            // quit popup.
            PressEscape();
            Assert.False(Shown("UICore/Offer"));
            Assert.False(Shown("UICore/Quit"));

            // From the bare lobby, Escape opens the quit popup, and a second Escape closes it.
            PressEscape();
            Assert.True(Shown("UICore/Quit"));
            PressEscape();
            Assert.False(Shown("UICore/Quit"));

            // Escape opens the popup again so the No button can be tested. No must close it
            // without quitting and leave the lobby state unchanged.
            PressEscape();
            GameRunner.Click("UICore/Quit/NoButton");
            Assert.False(Shown("UICore/Quit"));
            Assert.False(Engine.QuitRequested);
            Assert.Equal(UIState.Lobby, Core.UI.state);
        }

        [Fact]
        public void EscapeOnAScreenGoesBackToTheLobbyWithoutAskingToQuit()
        {
            GameRunner.Boot();
            GameRunner.Click("UICore/Lobby/SettingsButton");

            // From a side screen, Escape goes back like Back does, so the quit popup is only
            // offered from the lobby itself.
            PressEscape();

            Assert.Equal(UIState.Lobby, Core.UI.state);
            Assert.False(Shown("UICore/Settings"));
            Assert.False(Shown("UICore/Quit"));
        }

        [Fact]
        public void DoubleTapOnBackGoesUpOneLevelOnly()
        {
            GameRunner.Boot();
            GameRunner.Click("UICore/Lobby/InfoButton");

            // The second press comes one frame after the first. Click asserts that the button is
            // still on screen and interactable, so it really is pressed during the transition. It
            // must not count as a second Back from the lobby, which would leave the quit popup
            // showing.
            GameRunner.Click("UICore/Back/BackButton");
            GameRunner.Click("UICore/Back/BackButton");
            GameRunner.Run(0.5f);

            Assert.Equal(UIState.Lobby, Core.UI.state);
            Assert.False(Shown("UICore/Quit"));
        }
    }
}
