/*
 * Runs the skins shop screen. Init clones one row per skin from a template and wires the purchase,
 * buy-now, offer and row buttons, and all of them act on the shared chosenSkinId. Every click or
 * handled store purchase ends in updateUI, which works out the owned, level-locked and offer state
 * of each row, sets the detail panel for the chosen skin, reorders rows and refreshes the bonus
 * progress text. Init must run before Show, because updateUI walks the items list that Init
 * creates.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
  /// <summary>
  /// One shop row. itemId ties the row back to the data it shows, and the weapons screen reuses
  /// this same row type.
  /// </summary>
  public class UISkinItem : MonoBehaviour
  {
    public int itemId;
    public Button btn;
    public Image bgImage;
    public Image bgChosenImage;
    public Text qualityField;
    public Image iconImage;
    public Image lockImage;
    public Text levelLockField;
    public Text priceField;
    public Image facebookLock;
  }

  public class UISkins : UIBase
  {
    [SerializeField]
    private UISkinItem itemTemplate;

    [SerializeField]
    private ScrollRect sRect;

    [SerializeField]
    private Text progressDescField;

    [SerializeField]
    private Text progressField;

    [SerializeField]
    private Text priceField;

    [SerializeField]
    private Button purchaseButton;

    [SerializeField]
    private GameObject purchaseContainer;

    [SerializeField]
    private GameObject levelLockContainer;

    [SerializeField]
    private Text levelLockField;

    [SerializeField]
    private GameObject facebookContainer;

    [SerializeField]
    private Button facebookButton;

    [SerializeField]
    private GameObject offerContainer;

    [SerializeField]
    private Button offerButton;

    [SerializeField]
    private Button buyNowBtn;

    [SerializeField]
    private Text buyNowPriceField;

    [SerializeField]
    private RawImage img;

    /// <summary>
    /// Every button handler reads this field at click time, so each one acts on the latest
    /// selection.
    /// </summary>
    private int chosenSkinId;
    private List<UISkinItem> items;

    public void Init()
    {
      items = new List<UISkinItem>();
      // A soft-currency purchase goes through only for a skin that isn't owned and isn't
      // level-locked. On success the skin is unlocked and equipped and the rows refresh; if
      // SpendMoney fails, the no-money popup shows instead.
      purchaseButton.onClick.AddListener(() =>
      {
        var skinData = Core.GameData.GetSkin(chosenSkinId);
        var hasSkin = Core.Player.HasSkin(skinData.id);
        var isLevelLock = ((int)Core.Player.Balance.Level < skinData.levelLock);
        if (!hasSkin && !isLevelLock)
        {
          if (Core.Player.SpendMoney(skinData.price))
          {
            Core.Player.UnlockSkin(skinData.id, "skins_store");
            Core.Player.ChooseSkin(skinData.id);
            updateUI(false);
          }
          else Core.UI.noMoney.Show();
        }
      });

      buyNowBtn.onClick.AddListener(() =>
      {
        // Saves the chosen skin id in PlayerPrefs before handing off to the store, then picks the
        // store product by the skin's quality.
        PlayerPrefs.SetInt("wyxdfbt73r6wetbcrn6twebc", chosenSkinId);
        var skinData = Core.GameData.GetSkin(chosenSkinId);
        AppStoreProduct product = null;
        switch (skinData.quality)
        {
          case Quality.Common:
            product = Core.GameData.GetAppStoreProductById("unlock_skin");
            break;
          case Quality.Rare:
            product = Core.GameData.GetAppStoreProductById("unlock_rare_skin");
            break;
          case Quality.Legendary:
            product = Core.GameData.GetAppStoreProductById("unlock_legendary_skin");
            break;
        }
        Core.Store.BuyProductID(product.PlatformStoreId);
      });



      facebookButton.onClick.AddListener(() =>
      {
        var skinData = Core.GameData.GetSkin(chosenSkinId);
        var hasSkin = Core.Player.HasSkin(skinData.id);
        var isLevelLock = ((int)Core.Player.Balance.Level < skinData.levelLock);
        var isFacebookLock = skinData.isFacebookItem();
        if (!hasSkin & !isLevelLock & isFacebookLock)
        {
          var uri = new Uri(Core.GameSettings.AppStoreLink);
        }
      });

      offerButton.onClick.AddListener(() =>
      {
        var skinData = Core.GameData.GetSkin(chosenSkinId);
        var hasSkin = Core.Player.HasSkin(skinData.id);
        if (!hasSkin)
        {
          Core.UI.offer.Show(skinData.price.priceValue);
        }
      });

      // Builds one row per skin, in the order Core.GameData.Skins yields them. The template is
      // hidden afterwards so it doesn't show as an extra row.
      foreach (var skinData in Core.GameData.Skins)
      {
        var item = Instantiate(itemTemplate);
        item.transform.SetParent(itemTemplate.transform.parent);
        item.transform.localScale = Vector3.one;
        item.itemId = skinData.id;
        item.iconImage.sprite = skinData.icon;
        item.qualityField.text = skinData.quality.ToString();
        item.bgImage.sprite = Core.GameSettings.Icons.GetBackgroundByQuality(skinData.quality);
        // Shown as levelLock + 1, so levelLock 4 displays "Level 5" and the lock lifts once
        // Balance.Level reaches 4.
        item.levelLockField.text = string.Format("Level {0}", skinData.levelLock + 1);
        item.priceField.text = Utils.NumberWithSpacec(skinData.price.priceValue);
        // Copies the id into a per-iteration local so that each row's click handler selects its
        // own skin.
        var skinId = (short)skinData.id;
        item.btn.onClick.AddListener(() =>
        {
          chosenSkinId = skinId;
          updateUI(false);
        });
        items.Add(item);
      }
      itemTemplate.gameObject.SetActive(false);

      // Subscribed once, in Init. Purchases that finish while the screen is inactive don't refresh
      // it.
      Core.Store.onPurchased += onProductPurchased;
    }

    public void TriggerInAppUnlock(int unlockedSkinId)
    {
      chosenSkinId = unlockedSkinId;
      updateUI(false);
    }

    private void onProductPurchased(AppStoreProduct p)
    {
      if (Active)
      {
        updateUI(false);
      }
    }

    public override void Show()
    {
      base.Show();
      LobbyCharacterManager.SetActiveSkinsCamera(true);
      chosenSkinId = Core.Player.CurrentSkin;
      updateUI(true);
      // Scrolls back to the start so the rows moved to the front are in view.
      sRect.horizontalNormalizedPosition = 0;
    }

    public override void Hide()
    {
      base.Hide();
      LobbyCharacterManager.SetActiveSkinsCamera(false);
      // Respawns the equipped skin, because updateUI last spawned whichever skin was being
      // browsed, owned or not.
      LobbyCharacterManager.Spawn(Core.Player.CurrentSkin);
    }

    private void updateUI(bool sort)
    {
      var offersItems = new List<UISkinItem>();
      // Walks the rows from last to first. With sort on, each owned row moved to the front lands
      // ahead of those moved before it, so owned rows keep their original relative order: owned A,
      // B, C end up as A, B, C.
      for (int i = items.Count - 1; i >= 0; i--)
      {
        var item = items[i];
        var skinData = Core.GameData.GetSkin(item.itemId);
        var hasSkin = Core.Player.Skins.Contains((short)item.itemId);
        var isLevelLock = ((int)Core.Player.Balance.Level < skinData.levelLock);
        var isFacebookLock = skinData.isFacebookItem();

        isFacebookLock = false;

        var isOffer = skinData.price.priceType == MoneyType.Offer;
        if (isOffer)
        {
          offersItems.Add(item);
        }
        // For owned and offer rows, neither the lock nor the price shows. The icon is dark at 0.4
        // alpha unless the skin is owned or is an offer.
        item.bgChosenImage.gameObject.SetActive(item.itemId == chosenSkinId);
        item.lockImage.gameObject.SetActive(isLevelLock && !hasSkin && !isOffer);
        item.levelLockField.gameObject.SetActive(!hasSkin & isLevelLock && !isOffer);
        item.priceField.gameObject.SetActive(!hasSkin && !isLevelLock && !isFacebookLock && !isOffer);
        item.facebookLock.gameObject.SetActive(!hasSkin & isFacebookLock);

        item.iconImage.color = (hasSkin || isOffer) ? Color.white : new Color(0, 0, 0, 0.4f);
        if (hasSkin & sort)
        {
          item.transform.SetAsFirstSibling();
        }
        // The detail panel reflects only the chosen row. At most one of the purchase, level-lock,
        // facebook and offer containers is active, and all are off for an owned skin.
        if (chosenSkinId == item.itemId)
        {
          purchaseContainer.SetActive(!hasSkin && !isLevelLock && !isFacebookLock && !isOffer);
          levelLockContainer.SetActive(!hasSkin & isLevelLock && !isFacebookLock && !isOffer);
          facebookContainer.SetActive(!hasSkin && !isLevelLock & isFacebookLock && !isOffer);
          offerContainer.SetActive(!hasSkin & isOffer);

          levelLockField.text = string.Format("Level {0}", skinData.levelLock + 1);
          priceField.text = Utils.NumberWithSpacec(skinData.price.priceValue);

          img.color = Color.white;


          // Browsing onto an owned skin equips it at once.
          if (hasSkin)
          {
            Core.Player.ChooseSkin(chosenSkinId);
          }
          // For a level-locked skin, shows the real-money price of the unlock product that matches
          // its quality.
          if (isLevelLock && !hasSkin)
          {
            AppStoreProduct product = null;
            switch (skinData.quality)
            {
              case Quality.Common:
                product = Core.GameData.GetAppStoreProductById("unlock_skin");
                break;
              case Quality.Rare:
                product = Core.GameData.GetAppStoreProductById("unlock_rare_skin");
                break;
              case Quality.Legendary:
                product = Core.GameData.GetAppStoreProductById("unlock_legendary_skin");
                break;
            }
            buyNowPriceField.text = Core.Store.GetPrice(product.PlatformStoreId);
          }
        }
      }
      // Offer rows move to the front after the loop, so they sit ahead of owned rows. Because they
      // were collected last-to-first, they end up in their original order.
      foreach (var item in offersItems)
      {
        item.transform.SetAsFirstSibling();
      }
      var unlockedSkins = Core.Player.Skins.Count;
      var currentBonus = Core.GameData.SkinsBonus.GetCurrentBonus(unlockedSkins);
      var nextSkinsNumber = Core.GameData.SkinsBonus.GetNextSkinsNumber(unlockedSkins);
      var nextBonus = Core.GameData.SkinsBonus.GetCurrentBonus(nextSkinsNumber);
      // When the next threshold equals the current count, the max-bonus text shows instead. Bonus
      // fractions become whole percents, so 0.25 shows as 25.
      if (unlockedSkins != nextSkinsNumber)
      {
        progressDescField.text = string.Format(Core.Localization.Get("skins_bonus_desc"), nextSkinsNumber, (int)(nextBonus * 100));
        progressField.text = string.Format("{0}/{1}", unlockedSkins, nextSkinsNumber);
      }
      else
      {
        progressDescField.text = string.Format(Core.Localization.Get("skins_bonus_max"), (int)(nextBonus * 100));
        progressField.text = string.Format("{0}/{1}", unlockedSkins, nextSkinsNumber);
      }
      // Shows the browsed skin in the lobby, whether it is owned or not.
      LobbyCharacterManager.Spawn(chosenSkinId);
    }
  }
}
