/*
 * Manages the building store dialog. It resets the category pages when opened, shows coin and gem
 * totals, and maps Escape to whichever of close or back is showing. Its enable handler and
 * CheckFirtItemToBuy run the store part of the tutorial. Each adds its own seen tag (dialog6, then
 * dialog7) before showing, so it runs once, and CityInterface waits for those tags to move the
 * tutorial on. ShowItem opens the store on the category that holds a named item.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CityStore : MonoBehaviour {
  public List<RectTransform> Categories = new List<RectTransform>();
  public AnimatedValue Coins;
  public AnimatedValue Gems;
  public RectTransform btResidential;
  public RectTransform btHouse1;
  public Button btClose;
  public Button btBack;
  
  public void Show() {
    Coins.SetValue(Main.main.player.SaveData.Coin);
    Gems.SetValue(Main.main.player.SaveData.Gem);
    // Category 0 is the page that is shown by default. Every other category is hidden and has its
    // scroll content set to half its width, so a 2000-wide content gets x = 1000.
    for (int i = 1; i < Categories.Count; i++) {
      Categories[i].gameObject.SetActive(false);
      Categories[i].GetComponent<UnityEngine.UI.Extensions.ScrollRectEx>().content.anchoredPosition =
        new Vector2(Categories[i].GetComponent<UnityEngine.UI.Extensions.ScrollRectEx>().content.sizeDelta.x / 2, 0);
    }

    Categories[0].gameObject.SetActive(true);

    Dialogs.ShowDialog(gameObject);
  }

  internal void Hide() {
    Dialogs.CloseDialog(gameObject);
  }

  void Update() {
    // If both buttons are active, both are triggered, close first.
    if (Input.GetKeyDown(KeyCode.Escape)) {
      if (btClose.gameObject.activeSelf) {
        btClose.onClick.Invoke();
      }

      if (btBack.gameObject.activeSelf) {
        btBack.onClick.Invoke();
      }
    }

  }

  void OnEnable() {
    // Opening the store completes the tutorial arrow that pointed at the store button.
    CityInterface.instance.ArrowHelpStore.Hide();
    // Runs only in the window after dialog4 and before dialog6, and points the player to the
    // residential category.
    if (Main.main.player.SaveData.CityDialogs.Dialogs.Contains("dialog4") && 
      !Main.main.player.SaveData.CityDialogs.Dialogs.Contains("dialog6")) {
      Main.main.player.SaveData.CityDialogs.Dialogs.Add("dialog6");
      CityInterface.instance.formCityDialog.Show("dialog6", "dialog6", new List<CityDialogInfo> {
        new CityDialogInfo("dialog6", CityDialogPos.Right, CityCharacters.ChiefOfStaff, delegate {
          CityInterface.instance.formCityDialog.ShowMask(new Vector2(400, 600),
            btResidential.transform.position.Translate(40, 0, 0));
        }, delegate {
          CityInterface.instance.ArrowResidential.Show();
          CityInterface.instance.formCityDialog.HideMask();
        })
      });
    }
  }

  private void OnDisable() {
    CityInterface.instance.ArrowResidential.gameObject.SetActive(false);
    CityInterface.instance.ArrowHouse1.gameObject.SetActive(false);
  }

  /// <summary>
  /// Runs only between dialog6 and dialog7. Recording dialog7 lets CityInterface continue with
  /// dialog8.
  /// </summary>
  public void CheckFirtItemToBuy() {
    
    if (!Main.main.player.SaveData.CityDialogs.Dialogs.Contains("dialog6") || 
        Main.main.player.SaveData.CityDialogs.Dialogs.Contains("dialog7")) {
      return;
    }

    Main.main.player.SaveData.CityDialogs.Dialogs.Add("dialog7");
    CityInterface.instance.formCityDialog.Show("dialog7", "dialog7", new List<CityDialogInfo> {
      new CityDialogInfo("dialog7", CityDialogPos.Right, CityCharacters.ChiefOfStaff, delegate {
        CityInterface.instance.formCityDialog.ShowMaskFollow(new Vector2(480, 650), CityInterface.instance.House1Store.gameObject);
      }, delegate {
        CityInterface.instance.ArrowHouse1.Show();
        CityInterface.instance.formCityDialog.HideMask();
      })
    });
  }

  /// <summary>
  /// Only categories from index 1 onward are searched, and the first one that holds a card for
  /// itemName is opened.
  /// </summary>
  public void ShowItem(string itemName) {
    Show();
    Categories[0].gameObject.SetActive(false);
    for (int i = 1; i < Categories.Count; i++) {
      Categories[i].gameObject.SetActive(false);
    }

    for (int i = 1; i < Categories.Count; i++) {
      var category = Categories[i];
      var cardBuy = category.GetComponentsInChildren<CityCardBuy>(true).FirstOrDefault(s => s.CityStoreItem.ItemName == itemName);
      if (cardBuy) {
        category.gameObject.SetActive(true);
        category.GetComponent<UnityEngine.UI.Extensions.ScrollRectEx>().content.anchoredPosition = Vector2.zero;
        var camera = CityInterface.instance.GetComponent<Canvas>().worldCamera;
        // The card's parent moves in 100-unit steps until the card sits between 40% and 60% of the
        // viewport width.
        while (camera.WorldToViewportPoint(cardBuy.transform.position).x > .6f) {
          cardBuy.transform.parent.Translate(-100, 0, 0);
        }
        while (camera.WorldToViewportPoint(cardBuy.transform.position).x < .4f) {
          cardBuy.transform.parent.Translate(100, 0, 0);
        }

        btBack.gameObject.SetActive(true);
        btClose.gameObject.SetActive(false);
        break;
      }
    }
  }
}
