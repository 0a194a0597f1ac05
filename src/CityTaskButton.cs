/*
 * Shows the number of unclaimed player tasks on the tasks button. The static reference points at
 * the enabled button, so any code can call UpdateStatus to refresh the badge. The call does
 * nothing while no button is enabled.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;

public class CityTaskButton : MonoBehaviour {
  public TextMeshProUGUI labelXPLevel;
  private static CityTaskButton cityTaskButton;

  void OnEnable() {
    cityTaskButton = this;
    UpdateTotalTaskQtde();
  }

  private void OnDisable() {
    cityTaskButton = null;
  }

  public void UpdateTotalTaskQtde() {
    var total = Main.main.player.SaveData.Tasks.Count(t => !t.Claimed);
    labelXPLevel.text = String.Format("{0}", total);
    labelXPLevel.transform.parent.gameObject.SetActive(total > 0);
  }

  public static void UpdateStatus() {
    if (cityTaskButton) {
      cityTaskButton.UpdateTotalTaskQtde();
    }
  }
}
