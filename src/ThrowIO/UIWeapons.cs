/*
 * Runs the weapons shop screen in the same way as the skins screen. Init clones one row per weapon
 * and wires the buttons, which all act on chosenWeaponId, and updateUI recomputes every row plus
 * the detail panel for the chosen weapon. The detail panel also shows the bullet type and up to
 * two abilities, and the preview is a pooled weapon model placed on a tagged pivot in the scene.
 * Show must run before updateUI, because Show looks up the pivot that spawnWeapon uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace ThrowIO
{
  /// <summary>
  /// Serializable so the inspector can fill the abilitiesUI array; each slot shows one ability.
  /// </summary>
  [Serializable]
  public class WeaponAbilityUI
  {
    public Text descField;
    public Image iconImage;
    public GameObject container;
  }

  public class UIWeapons : UIBase
  {
    [SerializeField]
    private UISkinItem itemTemplate;

    [SerializeField]
    private ScrollRect sRect;

    [SerializeField]
    private Image weaponTypeImage;

    [SerializeField]
    private Text weaponTypeField;

    /// <summary>
    /// updateUI reads indices 0 and 1, so at least two slots must be assigned.
    /// </summary>
    [SerializeField]
    private WeaponAbilityUI[] abilitiesUI;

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
    private GameObject offerContainer;

    [SerializeField]
    private Button offerButton;

    [SerializeField]
    private Button buyNowBtn;

    [SerializeField]
    private Text buyNowPriceField;

    [SerializeField]
    private RawImage img;

    private List<UISkinItem> items;

    private Transform shopPivot;
    private int chosenWeaponId;

    public void Init()
    {
      items = new List<UISkinItem>();
      // A soft-currency purchase goes through only for a weapon that isn't owned and isn't
      // level-locked. On success the weapon is unlocked and made current, change listeners are
      // notified, and the rows refresh.
      purchaseButton.onClick.AddListener(() =>
      {
        var weaponData = Core.WeaponsData.GetWeapon(chosenWeaponId);
        var hasWeapon = Core.Player.Weapons.Contains((short)weaponData.id);
        var isLevelLock = ((int)Core.Player.Balance.Level < weaponData.levelLock);
        if (!hasWeapon && !isLevelLock)
        {
          if (Core.Player.SpendMoney(weaponData.price))
          {
            Core.Player.UnlockWeapon(weaponData.id, "weapons_store");
            Core.Player.SetCurrentWeapon(weaponData.id);
            Core.Player.CallOnChanged();
            updateUI(false);
          }
          else Core.UI.noMoney.Show();
        }
      });
      buyNowBtn.onClick.AddListener(() =>
      {
        // Saves the chosen weapon id in PlayerPrefs before the store purchase. The product is
        // picked by quality from the weapon unlock products, which are separate from the skin
        // products.
        PlayerPrefs.SetInt("m874c3t74cn832756bx64r5v", chosenWeaponId);
        var weaponData = Core.WeaponsData.GetWeapon(chosenWeaponId);
        AppStoreProduct product = null;
        switch (weaponData.quality)
        {
          case Quality.Common:
            product = Core.GameData.GetAppStoreProductById("unlock_weapon");
            break;
          case Quality.Rare:
            product = Core.GameData.GetAppStoreProductById("unlock_rare_weapon");
            break;
          case Quality.Legendary:
            product = Core.GameData.GetAppStoreProductById("unlock_legendary_weapon");
            break;
        }
        Core.Store.BuyProductID(product.PlatformStoreId);
      });
      offerButton.onClick.AddListener(() =>
      {
        var weaponData = Core.WeaponsData.GetWeapon(chosenWeaponId);
        var hasWeapon = Core.Player.HasWeapon(weaponData.id);
        if (!hasWeapon)
        {
          Core.UI.offer.Show(weaponData.price.priceValue);
        }
      });
      foreach (var weaponData in Core.WeaponsData.Weapons)
      {
        var weaponView = Core.WeaponsData.GetView(weaponData.id);
        var item = Instantiate(itemTemplate);
        item.transform.SetParent(itemTemplate.transform.parent);
        item.transform.localScale = Vector3.one;
        item.itemId = weaponData.id;
        item.iconImage.sprite = weaponView.icon;
        item.qualityField.text = weaponData.quality.ToString();
        item.bgImage.sprite = Core.GameSettings.Icons.GetBackgroundByQuality(weaponData.quality);
        item.levelLockField.text = string.Format("Level {0}", weaponData.levelLock + 1);
        item.priceField.text = Utils.NumberWithSpacec(weaponData.price.priceValue);
        var weaponId = (short)weaponData.id;
        // weaponId is a per-iteration copy, so each row selects its own weapon. A click also
        // refreshes the preview and spawns the lobby weapon clouds.
        item.btn.onClick.AddListener(() =>
        {
          chosenWeaponId = weaponId;
          updateUI(false);
          LobbyCharacterManager.SpawnWeaponClouds();
        });
        items.Add(item);
      }
      itemTemplate.gameObject.SetActive(false);

      Core.Store.onPurchased += onProductPurchased;
    }

    public void TriggerInAppUnlock(int unlockedWeaponId)
    {
      chosenWeaponId = unlockedWeaponId;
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
      LobbyCharacterManager.SetActiveWeaponsCamera(true);
      // Looked up again on every Show. FindGameObjectWithTag returns null when no active object
      // has the tag, and .transform would then throw.
      shopPivot = GameObject.FindGameObjectWithTag("WeaponShopPivot").transform;
      chosenWeaponId = Core.Player.CurrentWeapon;
      updateUI(true);
      sRect.horizontalNormalizedPosition = 0;
    }

    public override void Hide()
    {
      base.Hide();
      // Nothing is respawned on Hide, so the last previewed model stays under the pivot.
      LobbyCharacterManager.SetActiveWeaponsCamera(false);
    }

    private void updateUI(bool sort)
    {
      var offersItems = new List<UISkinItem>();
      // Walks the rows first to last. With sort on, each owned row moved to the front pushes the
      // earlier ones back, so owned A, B, C end up as C, B, A.
      for (int i = 0; i < items.Count; i++)
      {
        var item = items[i];
        var weaponData = Core.WeaponsData.GetWeapon(item.itemId);
        var hasWeapon = Core.Player.Weapons.Contains((short)item.itemId);
        var isLevelLock = ((int)Core.Player.Balance.Level < weaponData.levelLock);
        var isOffer = weaponData.price.priceType == MoneyType.Offer;
        if (isOffer)
        {
          offersItems.Add(item);
        }
        item.bgChosenImage.gameObject.SetActive(item.itemId == chosenWeaponId);
        item.iconImage.color = (hasWeapon || isOffer) ? Color.white : new Color(0, 0, 0, 0.4f);
        item.lockImage.gameObject.SetActive(isLevelLock && !hasWeapon && !isOffer);
        item.levelLockField.gameObject.SetActive(!hasWeapon & isLevelLock && !isOffer);
        item.priceField.gameObject.SetActive(!hasWeapon && !isLevelLock && !isOffer);
        if (hasWeapon & sort)
        {
          item.transform.SetAsFirstSibling();
        }
        if (chosenWeaponId == item.itemId)
        {
          // At most one of the three containers is active, and all are off for an owned weapon.
          purchaseContainer.SetActive(!hasWeapon && !isLevelLock && !isOffer);
          levelLockContainer.SetActive(!hasWeapon & isLevelLock && !isOffer);
          offerContainer.SetActive(!hasWeapon & isOffer);

          levelLockField.text = string.Format("Level {0}", weaponData.levelLock + 1);
          priceField.text = Utils.NumberWithSpacec(weaponData.price.priceValue);

          weaponTypeImage.sprite = Core.GameData.BulletTypes.GetSprite(weaponData.specialBullet);
          weaponTypeField.text = Core.Localization.Get(Core.GameData.BulletTypes.GetLocalization(weaponData.specialBullet));

          img.color = Color.white;

          // Browsing onto an owned weapon makes it the current weapon at once.
          if (hasWeapon)
          {
            Core.Player.SetCurrentWeapon(chosenWeaponId);
          }
          if (isLevelLock && !hasWeapon)
          {
            AppStoreProduct product = null;
            switch (weaponData.quality)
            {
              case Quality.Common:
                product = Core.GameData.GetAppStoreProductById("unlock_weapon");
                break;
              case Quality.Rare:
                product = Core.GameData.GetAppStoreProductById("unlock_rare_weapon");
                break;
              case Quality.Legendary:
                product = Core.GameData.GetAppStoreProductById("unlock_legendary_weapon");
                break;
            }
            buyNowPriceField.text = Core.Store.GetPrice(product.PlatformStoreId);
          }
          // Fills two ability slots and hides a slot when the weapon has fewer abilities; a weapon
          // with one ability shows slot 0 and hides slot 1.
          for (int j = 0; j < 2; ++j)
          {
            var abilityUI = abilitiesUI[j];
            var hasAbility = weaponData.abilities.Length > j;
            abilityUI.container.SetActive(hasAbility);
            if (hasAbility)
            {
              var abilityData = weaponData.abilities[j];
              abilityUI.iconImage.sprite = Core.GameData.WeaponAbilities.GetSprite(abilityData.abilityType);
              switch (abilityData.abilityType)
              {
                // Only the move-speed ability puts a value into its text, as a whole percent:
                // bonusValue 0.1 shows as 10.
                case WeaponAbilityType.MoveSpeedBonus:
                  abilityUI.descField.text = string.Format(Core.Localization.Get(Core.GameData.WeaponAbilities.GetLocalization(abilityData.abilityType)), (int)(abilityData.bonusValue * 100));
                  break;
                default:
                  abilityUI.descField.text = Core.Localization.Get(Core.GameData.WeaponAbilities.GetLocalization(abilityData.abilityType));
                  break;
              }
            }
          }
        }
      }
      // Offer rows go to the front after the loop. Because they were collected first-to-last, they
      // end up in reverse order ahead of all other rows.
      foreach (var offersItem in offersItems)
      {
        offersItem.transform.SetAsFirstSibling();
      }
      spawnWeapon();
    }

    private void spawnWeapon()
    {
      // Returns every current child of the pivot to the pool, walking from the last index so the
      // loop stays valid if returning a child detaches it.
      for (var i = shopPivot.childCount - 1; i >= 0; --i)
      {
        Core.ReturnToPool(shopPivot.GetChild(i).gameObject);
      }

      var chosenWeaponView = Core.WeaponsData.GetView(chosenWeaponId);

      var weaponObj = Core.GetFromPool(chosenWeaponView.prefab.name);
      weaponObj.transform.SetParent(shopPivot);
      weaponObj.transform.localScale = chosenWeaponView.defScale;
      weaponObj.transform.localPosition = Vector3.zero;
      weaponObj.transform.localRotation = Quaternion.identity;
      // The model is first placed at the pivot origin with its default scale. Its renderer's
      // bounds center is then measured in pivot space, and the model is shifted by the negative of
      // that point so the visible center sits on the pivot; a center at local (0.2, 0, 0) moves
      // the model to (-0.2, 0, 0).
      var center = weaponObj.GetComponent<Renderer>().bounds.center;
      var localCenter = shopPivot.InverseTransformPoint(center);
      weaponObj.transform.localPosition = -localCenter;
    }
  }
}
