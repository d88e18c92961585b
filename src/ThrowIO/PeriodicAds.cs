/*
 * Counts Trigger calls and plays a periodic video ad on every period-th call, skipping players
 * with no-ads, VIP or level 0. The counter keeps rising while ads are suppressed, so the first
 * eligible call after that shows an ad.
 */
using UnityEngine;

namespace ThrowIO
{
    public class PeriodicAds : MonoBehaviour
    {
        private int period = 4;
        private int triggerCounter = 0;

        public void Trigger()
        {
            triggerCounter++;

            if (Core.Player.Balance.NoAds || Core.Store.VipActive)
                return;

            if (Core.Player.Balance.Level == 0)
                return;

            if (triggerCounter >= period)
            {
                Core.Ads.ShowVideo(AdsPlacement.periodic);
                triggerCounter = 0;
            }
        }

        public void SetPeriod(int newPeriod)
        {
            period = newPeriod;
        }
    }
}
