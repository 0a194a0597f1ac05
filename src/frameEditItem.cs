/*
 * Panel for a building already in the city. It shows the building's name, price and icon, and lets
 * the player flip it, remove it or buy another copy that starts on the same grid cell. It drives
 * the CityInterface animator's EditingItem flag and EditItem trigger, and clears the flag itself
 * once no item is selected. Closing the panel saves both the city and the game.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class frameEditItem : MonoBehaviour
{
    [Header("Editor")]
    public Image OperationImage;
    public RectTransform btBuyAnother;
    public TextMeshProUGUI labelPrice;
    public TextMeshProUGUI labelItemName;
    [Header("Runtime")]
    private CityStoreItem CityStoreItem;

    public void Show(CityStoreItem cityStoreItem)
    {
        CityInterface.instance.Animator.SetBool("EditingItem", true);
        CityStoreItem = cityStoreItem;
        labelItemName.text = LocalizationManager.GetTermTranslation($"Store/{cityStoreItem.ItemName}");
        GameUtils.CoinGemPrice(labelPrice, CityStoreItem.PriceCoin, CityStoreItem.PriceGem);
        OperationImage.sprite = CityInterface.instance.CityGrid.GetSprite(CityStoreItem.Sprite.name);
        CityInterface.instance.Animator.SetTrigger("EditItem");
        UpdateFlip();
    }

    public void Flip()
    {
        if (CityInterface.instance.CityGrid.SelectedCityItem)
        {
            CityInterface.instance.CityGrid.SelectedCityItem.Flip();
            UpdateFlip();
        }
    }

    private void UpdateFlip()
    {
        OperationImage.transform.localScale = CityInterface.instance.CityGrid.SelectedCityItem.Flipped ? new Vector3(-1, 1, 1) : Vector3.one;
    }

    public void BuyAnother()
    {
        // The cell is read before DeSelect and then passed to BuyItem, so the new copy starts on
        // the same cell.
        var selectedCityGridCell = CityInterface.instance.CityGrid.SelectedCityItem.GridSnap.GridCell;
        CityInterface.instance.CityGrid.SelectedCityItem.DeSelect(true);
        CityInterface.instance.BuyItem(CityStoreItem, null, false, false, selectedCityGridCell);
    }

    public void RemoveFromCity()
    {
        var CityItem = CityInterface.instance.CityGrid.SelectedCityItem;
        // Clears the cell's BuiltItem record before the object is deselected and destroyed.
        CityInterface.instance.CityGrid.SelectedCityItem.GridSnap.GridCell.Info.BuiltItem = "";
        CityInterface.instance.CityGrid.SelectedCityItem.DeSelect(true);
        Destroy(CityItem.gameObject);
    }

    public void Close()
    {
        CityInterface.instance.Animator.SetBool("EditingItem", false);
        CityInterface.instance.CityGrid.SelectedCityItem?.DeSelect(true);
        CityInterface.instance.ShowInterface();
    }

    private void Update()
    {
        if (CityStoreItem)
        {
            // Buying another is allowed only once the player's XP reaches the item's unlock value.
            // For example, XP 300 with XPToUnlock 250 enables the button.
            btBuyAnother.GetComponent<Button>().interactable = (CityStoreItem.XPToUnlock <= Main.main.player.SaveData.XP);
            // Resetting the trigger every frame keeps the EditItem trigger set in Show from
            // staying pending.
            CityInterface.instance.Animator.ResetTrigger("EditItem");
            if (!CityInterface.instance.CityGrid.SelectedCityItem)
            {
                CityInterface.instance.Animator.SetBool("EditingItem", false);
            }
        }
    }

    private void OnDisable()
    {
        CityInterface.instance.CityGrid.SaveCity();
        Main.main.Save();
    }
}
