using UnityEngine.Purchasing;
using Xunit;

namespace ThrowIO.Tests
{
    // Real-money packs: the purchase goes to the store, and only a paid one is rewarded.
    public class PurchaseTests
    {
        // Test-only store that takes payment; the stand-in's own store never does.
        internal class PaidStore : StandInStore
        {
            protected override void Answer(Product product)
            {
                IssueReceipt(product);
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
        }

        private static long BuyGemsPack()
        {
            GameRunner.Run(1f);
            GameRunner.Click("UICore/Lobby/BankButton");
            GameRunner.Click("UICore/Bank/GemsPack1");
            GameRunner.Run(1f);
            return Core.Player.Balance.HardMoney;
        }

        [Fact]
        public void UnpaidPurchaseGrantsNothing()
        {
            GameRunner.Boot();

            Assert.Equal(0L, BuyGemsPack());
            Assert.Equal(UIState.BankFreeItems, Core.UI.state);
        }

        [Fact]
        public void PaidPurchaseGrantsThePackRewards()
        {
            GameRunner.Boot(beforeStart: () => UnityPurchasing.StoreFactory = () => new PaidStore());

            Assert.Equal(100L, BuyGemsPack());
        }
    }
}
