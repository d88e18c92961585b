/*
 * Exercises renaming, the weapon and skin shops, and real-money purchases by pressing their UI and
 * then checking the player's inventory, equipment, balance and the display name held on the
 * server. ClickItem picks shop rows by item id, the Previewed helpers read what the lobby model
 * shows, and PressHidden confirms that a hidden buy button has no effect. Real-money tests install
 * Pay as StandInStore.Answer before boot, so every purchase completes with a fresh transaction;
 * without Pay, the same presses must grant nothing.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static ThrowIO.Tests.GameRunner;

namespace ThrowIO.Tests
{
    // The lobby's jobs from its buttons: the player's name, the weapon and skin shops, and real-money purchases.
    public class ShopTests
    {
        // Answers every purchase paid, as a real store would: a new transaction with the receipt the validator
        // accepts. The stand-in's own store never pays.
        private static void Pay(IStoreListener listener, Product product)
        {
            // The "N" format gives 32 hex digits with no hyphens, and a new id on each call, so
            // two purchases never share a transaction.
            product.transactionID = Guid.NewGuid().ToString("N");
            // The payload holds the product id, the time in round-trip "o" format, and the app's
            // bundle id.
            var payload = new JObject
            {
                ["productId"] = product.definition.id,
                ["purchaseDate"] = DateTime.UtcNow.ToString("o"),
                ["bundleId"] = Application.identifier
            };
            // The payload goes into the receipt as a JSON string rather than as an object, next to
            // Store and TransactionID.
            product.receipt = new JObject
            {
                ["Store"] = "StandInStore",
                ["TransactionID"] = product.transactionID,
                ["Payload"] = payload.ToString(Formatting.None)
            }.ToString(Formatting.None);
            // Passing the filled-in product to ProcessPurchase completes the purchase the way a
            // store callback would.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        private const string WeaponList = "UICore/Weapons/List";
        private const string SkinList = "UICore/Skins/List";


        private static void PressHidden(string path)
        {
            // A press that reaches a hidden button anyway must still buy nothing.
            Engine.Find(path).GetComponent<Button>().onClick.Invoke();
            // One frame lets any purchase logic run before the caller checks that nothing was
            // bought.
            Engine.Step(GameRunner.Frame);
        }


        private static void Type(string path, string text)
        {
            var field = Engine.Find(path).GetComponent<InputField>();
            // Fields that are disabled or off screen are refused.
            Assert.True(field.isActiveAndEnabled, path + " is not on screen");
            field.text = text;
            // Setting text does not raise onEndEdit, so the event is fired by hand with the new
            // text, as when the player finishes typing.
            field.onEndEdit.Invoke(field.text);
            Engine.Step(GameRunner.Frame);
        }

        // List rows are clones of one name, so a row is found by the id it shows.
        private static void ClickItem(string list, int id)
        {
            // Inactive rows are searched too, so a hidden row fails the assertion below with its
            // id; Single throws when no row, or more than one row, has the id.
            var item = Engine.Find(list).GetComponentsInChildren<UISkinItem>(true).Single(i => i.itemId == id);
            Assert.True(item.gameObject.activeInHierarchy, "row " + id + " is not on screen");
            item.btn.onClick.Invoke();
            Engine.Step(GameRunner.Frame);
        }

        private static void Open(string lobbyButton)
        {
            GameRunner.Click("UICore/Lobby/" + lobbyButton);
            GameRunner.Run(0.5f);
        }

        private static void Back()
        {
            GameRunner.Click("UICore/Back/BackButton");
            GameRunner.Run(0.5f);
        }

        /// <summary>
        /// The weapon model on show is the first child of WeaponShopPivot, named like Weapon24.
        /// </summary>
        private static string PreviewedWeapon() => Engine.Find("WeaponShopPivot").transform.GetChild(0).name;

        private static int PreviewedSkin() => Engine.Find("LobbyCharacterManager/PlayerSpawn").GetComponent<CharSkin>().SkinId;

        private static string DisplayNameOnServer()
        {
            string name = null;
            bool done = false;
            // The PlayerLevel board around the player, cut to one entry that includes display
            // names, gives the player's own row; Single fails on any other count.
            PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest
            {
                StatisticName = "PlayerLevel",
                MaxResultsCount = 1,
                ProfileConstraints = new PlayerProfileViewConstraints { ShowDisplayName = true }
            }, r => { name = r.Leaderboard.Single().Profile.DisplayName; done = true; }, e => Assert.Fail(e.ErrorMessage));
            Assert.True(GameRunner.RunUntil(() => done, 2f));
            return name;
        }

        [Fact]
        public void RenamedPlayerIsKeptAndSentAsDisplayName()
        {
            GameRunner.Boot();
            GameRunner.Run(1f);

            Type("UICore/Lobby/PlayerNameField", "Zed the Great");
            GameRunner.Run(1f);
            Assert.Equal("Zed the Great", Core.Player.PlayerName);
            // An accepted name is stored on the player and becomes the display name on the server.
            Assert.Equal("Zed the Great", DisplayNameOnServer());

            Type("UICore/Lobby/PlayerNameField", "Zo");
            GameRunner.Run(1f);
            // A two-letter name is rejected: the field reverts, and neither the local copy nor the
            // server copy changes.
            Assert.Equal("Zed the Great", Engine.Find("UICore/Lobby/PlayerNameField").GetComponent<InputField>().text);
            Assert.Equal("Zed the Great", Core.Player.PlayerName);
            Assert.Equal("Zed the Great", DisplayNameOnServer());
        }

        [Fact]
        public void WeaponsShopPreviewsBuysWithCoinsAndEquips()
        {
            GameRunner.Boot();
            // 1000 coins are enough for one purchase in either shop.
            Core.Player.AddMoney(MoneyType.Soft, 1000, "test");
            Open("WeaponsButton");
            Assert.Equal(UIState.Weapons, Core.UI.state);
            // The equipped weapon, 24, is previewed when the shop opens.
            Assert.Equal("Weapon24", PreviewedWeapon());

            ClickItem(WeaponList, 1);
            Assert.Equal("Weapon1", PreviewedWeapon());
            Assert.Equal("300", TextAt("UICore/Weapons/Purchase/Price"));
            // Selecting weapon 1 previews it and shows its price of 300, but weapon 24 stays
            // equipped.
            Assert.Equal(24, (int)Core.Player.CurrentWeapon);
            GameRunner.Click("UICore/Weapons/Purchase/BuyButton");

            Assert.True(Core.Player.HasWeapon(1));
            Assert.Equal(1, (int)Core.Player.CurrentWeapon);
            // Buying spends 300 (1000 down to 700), equips the weapon and hides the purchase
            // panel.
            Assert.Equal(700L, (long)Core.Player.Balance.SoftMoney);
            Assert.False(Shown("UICore/Weapons/Purchase"));

            // An owned weapon is equipped by a click, with no purchase.
            ClickItem(WeaponList, 24);
            Assert.Equal(24, (int)Core.Player.CurrentWeapon);
            Assert.Equal("Weapon24", PreviewedWeapon());
        }

        [Fact]
        public void WeaponShortOfCoinsOrLevelLockedIsNotBought()
        {
            GameRunner.Boot();
            Open("WeaponsButton");

            ClickItem(WeaponList, 2);
            GameRunner.Click("UICore/Weapons/Purchase/BuyButton");
            // A new player has no coins, so the buy opens the no-money popup instead.
            Assert.True(Shown("UICore/NoMoney"));
            Assert.False(Core.Player.HasWeapon(2));
            GameRunner.Click("UICore/NoMoney/CloseButton");
            Assert.False(Shown("UICore/NoMoney"));

            Core.Player.AddMoney(MoneyType.Soft, 5000, "test");
            ClickItem(WeaponList, 3);
            Assert.False(Shown("UICore/Weapons/Purchase"));
            // Weapon 3 is locked to level 4, so only the lock panel shows.
            Assert.Equal("Level 4", TextAt("UICore/Weapons/LevelLocked/LevelLock"));
            PressHidden("UICore/Weapons/Purchase/BuyButton");
            Assert.False(Core.Player.HasWeapon(3));
            // Even a forced press leaves all 5000 coins in place.
            Assert.Equal(5000L, (long)Core.Player.Balance.SoftMoney);
        }

        [Fact]
        public void SkinsShopPreviewsBuysWithCoinsAndEquips()
        {
            GameRunner.Boot();
            Core.Player.AddMoney(MoneyType.Soft, 1000, "test");
            Open("SkinsButton");
            Assert.Equal(UIState.Skins, Core.UI.state);

            ClickItem(SkinList, 2);
            Assert.Equal(2, PreviewedSkin());
            Assert.Equal(1, (int)Core.Player.CurrentSkin);
            GameRunner.Click("UICore/Skins/Purchase/BuyButton");
            Assert.True(Core.Player.HasSkin(2));
            Assert.Equal(2, (int)Core.Player.CurrentSkin);
            // Skin 2 costs 500, so 1000 coins leave 500.
            Assert.Equal(500L, (long)Core.Player.Balance.SoftMoney);

            // Clicking an owned skin equips it at once.
            ClickItem(SkinList, 1);
            Assert.Equal(1, (int)Core.Player.CurrentSkin);
            ClickItem(SkinList, 4);
            Assert.Equal(4, PreviewedSkin());
            Back();
            Assert.Equal(UIState.Lobby, Core.UI.state);
            // Skin 4 was only previewed, so leaving the shop puts the equipped skin 1 back on the
            // lobby character.
            Assert.Equal(1, PreviewedSkin());
        }

        [Fact]
        public void SkinShortOfCoinsOrLevelLockedIsNotBought()
        {
            GameRunner.Boot();
            Open("SkinsButton");

            ClickItem(SkinList, 2);
            GameRunner.Click("UICore/Skins/Purchase/BuyButton");
            Assert.True(Shown("UICore/NoMoney"));
            Assert.False(Core.Player.HasSkin(2));

            Core.Player.AddMoney(MoneyType.Soft, 5000, "test");
            ClickItem(SkinList, 4);
            Assert.False(Shown("UICore/Skins/Purchase"));
            // Skin 4 is locked to level 3, so no purchase panel appears.
            Assert.Equal("Level 3", TextAt("UICore/Skins/LevelLocked/LevelLock"));
            PressHidden("UICore/Skins/Purchase/BuyButton");
            Assert.False(Core.Player.HasSkin(4));
            Assert.Equal(5000L, (long)Core.Player.Balance.SoftMoney);
        }

        // A returning player (second launch) is offered the winter pack on the lobby and sees the no-ads button.
        private static string BootReturning(bool paid)
        {
            // The first boot creates the save, and the second boot from that save is the returning
            // launch.
            var save = GameRunner.Boot();
            // The cast gives the conditional a delegate type for its null branch; with null, no
            // answer is installed.
            GameRunner.Boot(save, paid ? () => StandInStore.Answer = Pay : (System.Action)null);
            GameRunner.Run(1f);
            Assert.True(Shown("UICore/Offer"));
            Assert.True(Shown("UICore/Lobby/NoAdsButton"));
            return save;
        }

        private static void BuyLobbyProducts()
        {
            GameRunner.Click("UICore/Offer/BuyButton");
            GameRunner.Run(1f);
            // An offer that was not paid stays on screen, so it is closed before the no-ads button
            // is pressed.
            if (Shown("UICore/Offer")) GameRunner.Click("UICore/Offer/CloseButton");
            GameRunner.Click("UICore/Lobby/NoAdsButton");
            GameRunner.Run(1f);
            Open("BankButton");
            GameRunner.Click("UICore/Bank/StarterPack/BuyButton");
            GameRunner.Run(1f);
        }

        private static void BuyNow(string screen, string list, int id)
        {
            ClickItem(list, id);
            // Level-locked items offer a buy-now for real money, priced at $0.99.
            Assert.Equal("$0.99", TextAt("UICore/" + screen + "/LevelLocked/BuyNowButton/Price"));
            GameRunner.Click("UICore/" + screen + "/LevelLocked/BuyNowButton");
            GameRunner.Run(1f);
        }

        [Fact]
        public void UnpaidRealMoneyPurchasesGrantNothing()
        {
            BootReturning(paid: false);

            // Each lobby product is tried once, then the buy-now for weapon 3 and for skin 4.
            BuyLobbyProducts();
            Back();
            Open("WeaponsButton");
            BuyNow("Weapons", WeaponList, 3);
            Back();
            Open("SkinsButton");
            BuyNow("Skins", SkinList, 4);

            Assert.False(Core.Player.HasSkin(10) || Core.Player.HasWeapon(30) || Core.Player.HasWeapon(3) || Core.Player.HasSkin(4));
            Assert.False(Core.Player.Balance.NoAds);
            Assert.Equal(0L, (long)Core.Player.Balance.HardMoney);
            Assert.Equal(0L, (long)Core.Player.Balance.SoftMoney);
            // activeSelf is read because the bank and lobby may be hidden at this point; both
            // products are still offered.
            Assert.True(Engine.Find("UICore/Bank/StarterPack").activeSelf);
            Assert.True(Engine.Find("UICore/Lobby/NoAdsButton").activeSelf);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void PaidLobbyProductsGrantTheirRewardsAndTheOfferIsNotShownAgain()
        {
            var save = BootReturning(paid: true);

            BuyLobbyProducts();

            Assert.True(Core.Player.HasSkin(10) && Core.Player.HasWeapon(30));
            Assert.True(Core.Player.Balance.NoAds);
            Assert.False(Engine.Find("UICore/Lobby/NoAdsButton").activeSelf);
            Assert.False(Shown("UICore/Bank/StarterPack"));
            // The three lobby products together pay 250 gems and 2000 coins, plus skin 10 and
            // weapon 30.
            Assert.Equal(100L + 50 + 100, (long)Core.Player.Balance.HardMoney);
            Assert.Equal(2000L, (long)Core.Player.Balance.SoftMoney);
            Assert.Empty(Engine.Errors);

            GameRunner.Boot(save);
            GameRunner.Run(1f);
            // After a restart, the bought offer does not come back.
            Assert.False(Shown("UICore/Offer"));
        }

        [Fact]
        public void PaidBuyNowUnlocksTheLevelLockedItem()
        {
            // Pay is installed before the first start, so no returning launch is needed.
            GameRunner.Boot(beforeStart: () => StandInStore.Answer = Pay);
            GameRunner.Run(1f);

            Open("WeaponsButton");
            BuyNow("Weapons", WeaponList, 3);
            Assert.True(Core.Player.HasWeapon(3));
            Assert.Equal(3, (int)Core.Player.CurrentWeapon);
            // A paid buy-now grants and equips the item and removes its level lock.
            Assert.False(Shown("UICore/Weapons/LevelLocked"));

            Back();
            Open("SkinsButton");
            BuyNow("Skins", SkinList, 4);
            Assert.True(Core.Player.HasSkin(4));
            Assert.Equal(4, (int)Core.Player.CurrentSkin);
        }
    }
}
