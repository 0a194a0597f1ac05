/*
 * Road-laying panel. With no grid operation it shows the roads store. Once a CityToggle picks an
 * operation, it switches to a confirmation view whose Confirm button appears only after at least
 * one cell is selected. Each frame the cost is recomputed as the current store item's coin and gem
 * price times the number of selected cells. Confirming charges that total and commits each
 * selected cell, while cancelling rolls each cell back, refreshes the road tracks and empties the
 * selection. The city is saved when the panel closes.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;

public class frameRoads : MonoBehaviour
{
    public CityToggle DefaultCityToggle;
    public RectTransform RoadsStore;
    public RectTransform RoadsConfirmation;
    public RectTransform Confirm;
    public TextMeshProUGUI labelClickArea;
    public TextMeshProUGUI labelPrice;
    public TextMeshProUGUI labelQtde;

    [Header("Runtime")]
    public int Coins;
    public int Gems;
    public List<CityToggle> CityToggles = new List<CityToggle>();

    public void OnEnable()
    {
        // Returns early so that nothing below runs without a CityInterface instance.
        if (!CityInterface.instance) return;
        CityInterface.instance.CancelShow();
        // Every road toggle is switched off when the panel opens, and the running totals are reset
        // to zero.
        foreach (var t in CityToggles)
            t.isOn = false;

        UpdateVisibleInterface();
        Coins = 0;
        Gems = 0;
        CityInterface.instance.ArrowHelpRoad.gameObject.SetActive(false);
    }

    public void Update()
    {
        if (CityInterface.instance.CityGrid.CurrentCityStoreItem)
        {
            // For example, a road priced at 10 coins with 4 selected cells gives Coins 40. With no
            // current store item, the totals keep their last values.
            Coins = CityInterface.instance.CityGrid.CurrentCityStoreItem.PriceCoin * CityInterface.instance.CityGrid.MultipleSelection.Count;
            Gems = CityInterface.instance.CityGrid.CurrentCityStoreItem.PriceGem * CityInterface.instance.CityGrid.MultipleSelection.Count;
        }

        UpdateVisibleInterface();
    }

    void UpdateVisibleInterface()
    {
        if (CityInterface.instance.CityGrid.CurrentGridOperation == GridMode.None)
        {
            RoadsStore.gameObject.SetActive(true);
            RoadsConfirmation.gameObject.SetActive(false);
        }
        else
        {
            RoadsStore.gameObject.SetActive(false);
            RoadsConfirmation.gameObject.SetActive(true);
            if (CityInterface.instance.CityGrid.MultipleSelection.Count == 0)
            {
                RoadsStore.gameObject.SetActive(false);
                Confirm.gameObject.SetActive(false);
                labelClickArea.gameObject.SetActive(true);
            }

            if (CityInterface.instance.CityGrid.MultipleSelection.Count > 0)
            {
                RoadsStore.gameObject.SetActive(false);
                Confirm.gameObject.SetActive(true);
                labelClickArea.gameObject.SetActive(false);
            }
        }

        UpdatePrice();
    }

    public void UpdatePrice()
    {
        GameUtils.CoinGemPrice(labelPrice, Coins, Gems);
        labelQtde.text = $"x{CityInterface.instance.CityGrid.MultipleSelection.Count}";
    }

    public void ConfirmBuy()
    {
        var selectedCountRoad = CityInterface.instance.CityGrid.MultipleSelection.Count;

        // The selection count is checked before Buy, and the && short-circuits, so an empty
        // selection is never charged.
        if (CityInterface.instance.CityGrid.MultipleSelection.Count > 0 && Main.main.player.Buy(Confirm.rectTransform(), Confirm.transform.position, Coins, Gems, false))
        {
            foreach (var cell in CityInterface.instance.CityGrid.MultipleSelection)
                cell.ConfirmBuy();

            // Clearing the selection after committing keeps those cells out of any later
            // CancelBuy.
            CityInterface.instance.CityGrid.MultipleSelection.Clear();
            CityInterface.instance.ShowInterface();
            Main.main.player.SaveData.CheckTask("road", selectedCountRoad);
            MasterAudio.PlaySound("sfx_roadbuy");
        }

        Main.main.Save();
    }

    public void CancelBuy()
    {
        foreach (var cell in CityInterface.instance.CityGrid.MultipleSelection)
            cell.CancelBuy();

        CityInterface.instance.CityGrid.UpdateRoadTracks();
        CityInterface.instance.CityGrid.MultipleSelection.Clear();
    }

    private void OnDisable()
    {
        CityInterface.instance.CityGrid.SaveCity();
        Main.main.Save();
    }
}
