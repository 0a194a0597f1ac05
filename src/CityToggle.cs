/*
 * A toggle that, when clicked, copies its own sprite to the current-operation icon and sets the
 * city grid's operation and store item to its configured values. Road creation shows the edit hint
 * and the quantity label. Every other operation shows the remove-road hint and hides the quantity.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CityToggle : Toggle
{
    public Image CurrentOperationImage;
    public GridMode CityGridOperation;
    public CityStoreItem CityStoreItem;

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        CurrentOperationImage.sprite = GetComponent<Image>().sprite;
        CityInterface.instance.CityGrid.CurrentGridOperation = CityGridOperation;
        CityInterface.instance.CityGrid.CurrentCityStoreItem = CityStoreItem;

        if (CityGridOperation == GridMode.CreatingRoad)
        {
            CityInterface.instance.frameRoads.labelClickArea.text = LocalizationManager.GetTermTranslation("Global/clickordragtoedit");
            CityInterface.instance.frameRoads.labelQtde.gameObject.SetActive(true);
        }
        else
        {
            CityInterface.instance.frameRoads.labelClickArea.text = LocalizationManager.GetTermTranslation("Global/removeroad");
            CityInterface.instance.frameRoads.labelQtde.gameObject.SetActive(false);
        }
    }
}
