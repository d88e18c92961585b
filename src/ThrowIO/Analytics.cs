/*
 * Turns gameplay, monetization and rating actions into named custom analytics events with
 * key-value payloads. All of them go through one private sender that skips editor runs and
 * swallows errors. Purchases take a second path: a coroutine waits briefly, fetches an exchange
 * rate from a web service, converts the localized price to USD and writes a player event to
 * PlayFab if the client is logged in. Several payloads read the player's level from
 * Core.Player.Balance at call time, so that state must be readable when they are called. Three
 * small classes at the end mirror the shape of the converter's JSON response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using PlayFab;
using PlayFab.ClientModels;

namespace ThrowIO
{
    /// <summary>
    /// A MonoBehaviour so it can start coroutines; PurchaseEvent's USD report depends on
    /// StartCoroutine, which needs this component on an active GameObject.
    /// </summary>
    public class Analytics : MonoBehaviour
    {
        /// <summary>
        /// Constants in a nested static class, so callers can write
        /// ConnectFailureReason.ConnectionTimeout instead of bare integers.
        /// </summary>
        public static class ConnectFailureReason { public const int ConnectionTimeout = 2, JoinRoundTimeout = 3; }

        /// <summary>
        /// Sends the event with no payload, so sendEvent fills in the player's level as the only
        /// field.
        /// </summary>
        public void PlayerEvent(string name)
        {
            sendEvent(name);
        }

        /// <summary>
        /// Reports the purchase twice. The coroutine later sends a USD-converted record to PlayFab,
        /// while the Unity event below goes out at once with the local price and currency as
        /// strings. The event name embeds the product id, so each product yields a distinct event
        /// name.
        /// </summary>
        public void PurchaseEvent(Product product)
        {
            StartCoroutine(PurchaseEvenCoroutine(product));

            // custom event
            sendEvent("purchase_" + product.definition.id, new Dictionary<string, object> {
                { "product",  product.definition.id },
                { "transaction", product.transactionID },
                { "price", product.metadata.localizedPrice.ToString() },
                { "currency", product.metadata.isoCurrencyCode.ToString() }
            });
        }

        private IEnumerator PurchaseEvenCoroutine(Product product)
        {
            // Half-second delay before the request; the Unity purchase event has already been sent
            // by the time this resumes.
            yield return new WaitForSeconds(0.5f);

            string from = product.metadata.isoCurrencyCode;
            string to = "USD";
            // Builds the pair key, such as "EUR_USD", used both in the query and in the lookup of
            // the response; it must match exactly for converterResults[fromTo] to find the rate.
            string fromTo = string.Format("{0}_{1}", from, to);
            string urlCurrencyConvert = string.Format("http://free.currencyconverterapi.com/api/v5/convert?q={0}", fromTo);
            // The using block disposes the request when the coroutine leaves it, whether parsing
            // succeeded or the catch ran.
            using (UnityWebRequest www = UnityWebRequest.Get(urlCurrencyConvert))
            {
                yield return www.SendWebRequest();

                // Any failure in parsing or lookup lands in the catch and is only logged, so the
                // PlayFab event is simply not written. Such failures include a missing key, a
                // value that isn't a dictionary, or text that isn't a number.
                try
                {
                    // Splits the URL only to log its last segment, the query part, as a short
                    // label.
                    var urlParts = urlCurrencyConvert.Split('/');
                    var lastIndex = urlParts.Length - 1;

                    // Only transport errors take this branch; any response body that arrives is
                    // handed to the parser below.
                    if (www.isNetworkError)
                    {
                        Debug.Log(urlParts[lastIndex] + ": Error: " + www.error);
                    }
                    else
                    {
                        string responseJsonText = www.downloadHandler.text;
                        Debug.Log(urlParts[lastIndex] + ":\nReceived: " + responseJsonText);

                        // Expected shape is results, then the pair key, then val. For example, a
                        // val of 0.9 with a localized price of 10 gives a purchaseUsdPrice of 9.
                        var converterResponse = MiniJson.JsonDecode(responseJsonText) as Dictionary<string, object>;
                        var converterResults = converterResponse["results"] as Dictionary<string, object>;
                        float usdRate = float.Parse((converterResults[fromTo] as Dictionary<string, object>)["val"].ToString());

                        // localizedPrice is a decimal; it is cast to float so it can be multiplied
                        // by the float rate.
                        float purchaseLocalPrice = (float)product.metadata.localizedPrice;
                        float purchaseUsdPrice = usdRate * purchaseLocalPrice;

                        // Without a logged-in PlayFab client the USD price is computed but nothing
                        // is sent.
                        if (PlayFabClientAPI.IsClientLoggedIn())
                        {
                            // OrderTotal and TransactionTotal both carry the same USD amount. The
                            // success and error callbacks are empty, so the outcome of the write
                            // is not observed.
                            PlayFabClientAPI.WritePlayerEvent(new WriteClientPlayerEventRequest()
                        {
                            EventName = "player_realmoney_purchase",
                            Body = new Dictionary<string, object>() {
                            {"TransactionId", product.transactionID},
                            {"OrderTotal", purchaseUsdPrice},
                            {"TransactionTotal", purchaseUsdPrice},
                            {"TransactionCurrency", "USD"},
                            {"Product", product.definition.id},
                            {"PaymentType", "Purchase"}
                        }
                        }, (res) =>
                        {
                            }, (error) =>
                        {
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("PurchaseEvenCoroutine error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Carries the rating with context: which showing this was, the player's level and timing.
        /// time_from_reg is a long, while time_from_launch is an int.
        /// </summary>
        public void RateUsEvent(int rating, int showNumber, int playerLevel, int timeFromLaunch, long timeFromReg)
        {
            sendEvent("rate_us_complete", new Dictionary<string, object> {
                { "rating",  rating },
                { "show_number", showNumber },
                { "level", playerLevel },
                { "time_from_launch", timeFromLaunch },
                { "time_from_reg", timeFromReg }
            });
        }

        public void RateUsHideEvent(int showNumber, int playerLevel, int timeFromLaunch, long timeFromReg)
        {
            sendEvent("rate_us_close", new Dictionary<string, object> {
                { "show_number", showNumber },
                { "level", playerLevel },
                { "time_from_launch", timeFromLaunch },
                { "time_from_reg", timeFromReg }
            });
        }

        public void DailyBonusEvent(int rewardIndex, int dayIndex)
        {
            sendEvent("daily_reward_simple", new Dictionary<string, object> {
                { "reward_index",  rewardIndex },
                { "day_index", dayIndex }
            });
        }

        public void FacebookShareEvent(string postId, string item)
        {
            sendEvent("facebook_share", new Dictionary<string, object> {
                { "post_id",  postId },
                { "item", item }
            });
        }

        public void DailyBonusAdvEvent(int rewardIndex, int dayIndex)
        {
            sendEvent("daily_reward_ads", new Dictionary<string, object> {
                { "reward_index",  rewardIndex },
                { "day_index", dayIndex }
            });
        }

        public void LoginEvent()
        {
            sendEvent("login", new Dictionary<string, object> { { "version", UnityEngine.Application.version } });
        }

        public void GetLevel(int level)
        {
            sendEvent("get_level", new Dictionary<string, object>() { { "level", level } });
        }

        public void GameStarted()
        {
            // The level is read from Core.Player.Balance and cast to int at send time, not passed
            // in by the caller.
            sendEvent("game_started", new Dictionary<string, object> { { "level", (int)Core.Player.Balance.Level } });
        }

        public void GameLoaded(string mode)
        {
            sendEvent("game_loaded", new Dictionary<string, object>() { { "mode", mode } });
        }

        public void GameFailed(int type)
        {
            sendEvent("game_failed", new Dictionary<string, object> { { "level", (int)Core.Player.Balance.Level }, { "type", type } });
        }

        public void UnlockWeapon(int weaponId, string source, int playerLevel, int totalWeaponsNumber)
        {
            sendEvent("unlock_weapon", new Dictionary<string, object>
            {
                { "weapon_id",  weaponId },
                { "source", source },
                { "player_level", playerLevel },
                { "total_weapons_number", totalWeaponsNumber }
            });
        }

        public void UnlockSkin(int skinId, string source, int playerLevel, int totalSkinsNumber)
        {
            sendEvent("unlock_skin", new Dictionary<string, object>
            {
                { "skin_id",  skinId },
                { "source", source },
                { "player_level", playerLevel },
                { "total_skins_number", totalSkinsNumber }
            });
        }

        public void GameRewardIO(string rewardtype, int softReward, int expReward, int kills, int duration, int playerLevel)
        {
            sendEvent("game_reward_io", new Dictionary<string, object>
            {
                { "rewardtype",  rewardtype },
                { "soft_reward", softReward },
                { "exp_reward", expReward },
                { "kills", kills },
                { "game_duration", duration },
                { "player_level", playerLevel }
            });
        }

        public void GameRewardBattleRoyale(string rewardtype, int softReward, int expReward, int place, int kills, int duration, int playerLevel)
        {
            sendEvent("game_reward_battleroyale", new Dictionary<string, object> {
                { "rewardtype",  rewardtype },
                { "soft_reward", softReward },
                { "exp_reward", expReward },
                { "br_place", place },
                { "kills", kills },
                { "game_duration", duration },
                { "player_level", playerLevel }
            });
        }

        /// <summary>
        /// The player level is added here from Core.Player.Balance, unlike UnlockWeapon and
        /// UnlockSkin, which take it as an argument.
        /// </summary>
        public void AddMoney(string type, int number, string source)
        {
            sendEvent("add_money", new Dictionary<string, object> {
                { "type", type },
                { "number", number},
                { "source", source },
                { "player_level", (int)Core.Player.Balance.Level }
            });
        }

        public void WatchAds(string source, string placement, int sessionWatchNumber, int dayWatchNumber)
        {
            sendEvent("watch_ads", new Dictionary<string, object> {
                { "source", source },
                { "placement", placement },
                { "session_watch_number", sessionWatchNumber },
                { "day_watch_number", dayWatchNumber }
            });
        }

        /// <summary>
        /// Every public event goes through here. It returns early in the Windows and macOS editors,
        /// so development runs send nothing. A null payload is replaced by one holding only
        /// playerLevel, while a caller-supplied payload gets no level added. Exceptions are logged
        /// and discarded, including any from reading Core.Player.Balance, so analytics failures
        /// never reach the caller.
        /// </summary>
        private void sendEvent(string name, Dictionary<string, object> data = null)
        {
            try
            {
                if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
                {
                    return;
                }

                if (data == null)
                {
                    data = new Dictionary<string, object> { { "playerLevel", (int)Core.Player.Balance.Level } };
                }

                // Fully qualified because this class is itself named Analytics and would otherwise
                // shadow Unity's.
                UnityEngine.Analytics.Analytics.SendEvent(name, data);
            }
            catch (Exception e)
            {
                Debug.Log("Error while sending custom event " + e.Message);
            }
        }
    }


    /// <summary>
    /// Typed mirror of the converter response: results holds one pair field, whose val is the rate.
    /// The coroutine reads the response through MiniJson dictionaries instead.
    /// </summary>
    public class CurrencyConverterResponse
    {
        public CurrencyConverterResponse2 results;
    }

    public class CurrencyConverterResponse2
    {
        /// <summary>
        /// The field name is the JSON key, so this type only describes the RUB to USD pair.
        /// </summary>
        public CurrencyConverterValue RUB_USD;
    }

    public class CurrencyConverterValue
    {
        public float val;
    }
}
