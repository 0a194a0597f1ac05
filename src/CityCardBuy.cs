/*
 * Store card for one CityStoreItem. On enable it fills in the localized name, price, owned count,
 * unlock threshold and "new" badge, then sets the locked state from player XP to drive its
 * animator. Buy either plays a locked-click animation or clears the "new" mark and passes the item
 * to CityInterface.BuyItem. TotalThisItem is changed by CityItem's OnEnable and OnDisable.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CityCardBuy : MonoBehaviour
{
    public CityStoreItem CityStoreItem;
    public TextMeshProUGUI labelItemItame;
    public TextMeshProUGUI labelPrice;
    public TextMeshProUGUI labelYouHave;
    public TextMeshProUGUI labelUnlock;
    public RectTransform New;
    public Image ItemImage;
    public int TotalThisItem = 0;
    public Animator Animator;
    [Header("Runtime")] public bool Locked;

    public void OnEnable()
    {
        if (CityStoreItem)
        {
            New.gameObject.SetActive(false);
            ItemImage.sprite = CityInterface.instance.CityGrid.GetSprite(CityStoreItem.Sprite.name);
            labelItemItame.GetComponent<Localize>().SetTerm("Store/" + CityStoreItem.ItemName);
            name = "Card_" + CityStoreItem.name;
            labelPrice.text = GameUtils.PriceCoinGem(CityStoreItem.PriceCoin, CityStoreItem.PriceGem);
            // The owned count is shown as, for example, "x3", and only refreshes when the card is
            // enabled again.
            labelYouHave.text = $"x{TotalThisItem}";
            // Fills the translated template with XPToUnlock as a float argument.
            labelUnlock.SetText(LocalizationManager.GetTranslation("Store/unlockwith"), (float)CityStoreItem.XPToUnlock);
            New.gameObject.SetActive(Main.main.player.SaveData.StoreItemUnlockedNew.Contains(CityStoreItem.ItemName));
        }

        // Locked when XP is below the threshold, e.g. XP 4 against 5 is locked and XP 5 is not; a
        // card with no store item is locked.
        Locked = !CityStoreItem || Main.main.player.SaveData.XP < CityStoreItem.XPToUnlock;
        if (Locked)
        {
            Animator.SetTrigger("Locked");
            return;
        }

        Animator.SetBool("Unlocked", true);
    }

    public void Buy()
    {
        if (Locked)
        {
            Animator.SetTrigger("LockedClick");
            return;
        }

        // Removing the name from the new list hides the badge the next time the card is enabled.
        Main.main.player.SaveData.StoreItemUnlockedNew.Remove(CityStoreItem.ItemName);
        CityInterface.instance.BuyItem(CityStoreItem, null);
    }
}
