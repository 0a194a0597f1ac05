/*
 * Shows, when a store category page is enabled, how many items in that category are newly
 * unlocked, and hides the badge when there are none.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class CityStoreCategory : MonoBehaviour {
  public TextMeshProUGUI labelNew;
  public CityStoreItemCategory Category;
  [Header("Runtime")] public int Qtde;

  void OnEnable() {
    Qtde = Main.main.CityStoreItemList.Count(c => c.Category == Category && Main.main.player.SaveData.StoreItemUnlockedNew.Contains(c.ItemName));
    labelNew.text = string.Format("{0}", Qtde);
    labelNew.transform.parent.gameObject.SetActive(Qtde > 0);
  }
}
