/*
 * Confirms placement of a newly chosen store item. It shows the item's name, price and icon,
 * mirrors the icon to match the item on the grid, and enables Buy only while the grid's selected
 * item sits on a valid position. Buy charges the player, plays a construction effect, counts the
 * item toward tasks and its store card, fixes it to its grid cell and saves. Cancel destroys the
 * unbought item, and closing the frame saves the city.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class frameBuyItem : MonoBehaviour
{
    [Header("Editor")]
    public Image OperationImage;
    public RectTransform btBuyItem;
    public TextMeshProUGUI labelPrice;
    public TextMeshProUGUI labelItemName;
    [Header("Runtime")]
    private CityStoreItem CityStoreItem;
    public void Show(CityStoreItem cityStoreItem)
    {
        CityStoreItem = cityStoreItem;
        labelItemName.text = LocalizationManager.GetTermTranslation($"Store/{cityStoreItem.ItemName}");
        GameUtils.CoinGemPrice(labelPrice, CityStoreItem.PriceCoin, CityStoreItem.PriceGem);
        OperationImage.sprite = CityInterface.instance.CityGrid.GetSprite(CityStoreItem.Sprite.name);
        UpdateFlip();
        CityInterface.instance.Animator.SetTrigger("BuyItem");
    }

    public void Cancel()
    {
        // BuyItem took the unbought item off its card; its OnDisable takes it off again.
        if (CityInterface.instance.CityGrid.SelectedCityItem) CityInterface.instance.CityGrid.SelectedCityItem.StoreCard.TotalThisItem++;
        if (CityInterface.instance.CityGrid.SelectedCityItem) Destroy(CityInterface.instance.CityGrid.SelectedCityItem.gameObject);
        CityInterface.instance.CityGrid.SelectedCityItem = null;
        CityInterface.instance.ShowInterface();
    }

    private void Update()
    {
        // Polled every frame. With no selected item, the null-coalescing leaves the button
        // disabled.
        btBuyItem.GetComponent<Button>().interactable = CityInterface.instance.CityGrid.SelectedCityItem?.IsOnValidPosition() ?? false;
    }

    public void Flip()
    {
        CityInterface.instance.CityGrid.SelectedCityItem.Flip();
        UpdateFlip();
    }

    private void UpdateFlip()
    {
        // A negative x scale mirrors the icon so it matches a flipped building.
        OperationImage.transform.localScale = CityInterface.instance.CityGrid.SelectedCityItem.Flipped ? new Vector3(-1, 1, 1) : Vector3.one;
    }

    public void Buy()
    {
        var cityItem = CityInterface.instance.CityGrid.SelectedCityItem;

        // If the purchase fails, nothing else runs, so the item stays selected and unplaced.
        if (!Main.main.player.Buy(btBuyItem, CityInterface.instance.CityGrid.SelectedCityItem.transform.position, cityItem.CityStoreItem.PriceCoin, cityItem.CityStoreItem.PriceGem, true))
            return;

        CityInterface.instance.ShowInterface();
        // The effect's offset and scale come from the store item's flipped or normal construction
        // settings.
        if (CityInterface.instance.CityGrid.SelectedCityItem.Flipped)
            ConstructionEffect.Spawn(cityItem, cityItem.SpriteRenderer, GameUtils.Translate(cityItem.transform.position, cityItem.CityStoreItem.ConstructFlippedPos), cityItem.CityStoreItem.ConstructFlippedScale);
        else
            ConstructionEffect.Spawn(cityItem, cityItem.SpriteRenderer, GameUtils.Translate(cityItem.transform.position, cityItem.CityStoreItem.ConstructNormalPos), cityItem.CityStoreItem.ConstructNormalScale);

        Main.main.player.SaveData.CheckTask(cityItem.CityStoreItem.ItemName, 1);
        cityItem.StoreCard.TotalThisItem += 1;

        // Links the cell to the bought item before the item is placed and its grid position is
        // saved.
        cityItem.GridSnap.GridCell.BoughtCityItem = cityItem;
        cityItem.GridSnap.Place();
        cityItem.GridSnap.SavePosOnGrid();
        cityItem.DeSelect(true);
        Main.main.Save();
    }

    private void OnDisable()
    {
        CityInterface.instance.CityGrid.SaveCity();
        Main.main.Save();
    }
}
