/*
 * Fills one unlock card with the grid sprite found by the item sprite's name and the localized
 * term Store/ plus the item name, then scales the card in, delayed half a second per index.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using I2.Loc;

public class StoreItemUnlock : MonoBehaviour
{
	public CityStoreItem		CityStoreItem	= null;
	public Image 				Image			= null;
	public TextMeshProUGUI		labelName		= null;

	public void ShowStoreItem(int index, CityStoreItem cityStoreItem)
	{
        this.CityStoreItem  = cityStoreItem;
		Image.sprite				= CityInterface.instance.CityGrid.GetSprite(this.CityStoreItem.Sprite.name);
		labelName.GetComponent<Localize>().SetTerm("Store/" + this.CityStoreItem.ItemName);

		gameObject.SetActive(true);
		transform.localScale	= Vector3.zero;
		transform.DOScale(Vector3.one, 1).SetEase(Ease.OutBounce).SetDelay(index * 0.5f);
	}

}
