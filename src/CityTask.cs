/*
 * Displays one player task card and pays its reward when claimed. Claim starts the animator, and
 * ClaimBonus then marks the task claimed, adds its coins and gems, and saves. ClaimCompleted hides
 * the card and asks the task list to refresh. UpdateStatus picks between the in-progress view, the
 * completed view, and hiding the card, depending on the task's flags.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Spine.Unity;
using TMPro;

public class CityTask : MonoBehaviour {
  public RectTransform TaskCompleted;
  public RectTransform Task;
	
  public TextMeshProUGUI labelReward;
  public Animator Animator;

  public CityTaskItem CityTaskItem1;
  public CityTaskItem CityTaskItem2;
  public CanvasGroup CanvasGroupClickStore;
  [Header("Runtime")] public PlayerTask PlayerTask;

  public void Claim() {
    Animator.enabled = true;
    Animator.SetTrigger("Claim");
  }

  public void ClaimBonus() {
    PlayerTask.Claimed = true;
    Main.main.player.SaveData.Coin += PlayerTask.CoinReward;
    Main.main.player.SaveData.Gem += PlayerTask.GemReward;
    Main.main.Save();
    MasterAudio.PlaySound("sfx_use_coin");
  }

  public void ClaimCompleted() {
    gameObject.SetActive(false);
    CityInterface.instance.CityTasks.UpdateTasks();
  }

  void OnEnable() {
    UpdateStatus();
  }

  public void SetTask(PlayerTask task) {
    PlayerTask = task;
    // The first task item is always shown, so a task needs at least one item. A second is shown
    // when one exists, and later items aren't displayed.
    CityTaskItem1.SetPlayerTaskItem(task.TaskItems[0]);
    if (task.TaskItems.Count > 1) {
      CityTaskItem2.SetPlayerTaskItem(task.TaskItems[1]);
      CityTaskItem2.gameObject.SetActive(true);
    }
    else {
      CityTaskItem2.gameObject.SetActive(false);
    }

    // The label shows coins when CoinReward is positive and otherwise shows the gem reward.
    labelReward.text = task.CoinReward > 0 ? string.Format("<sprite name=coin> x {0}", task.CoinReward) : string.Format("<sprite name=gem> x {0}", task.GemReward);
    UpdateStatus();
  }

  public void UpdateStatus() {

    // A completed but unclaimed task shows its claim view, a claimed task hides the whole card,
    // and an open task shows its progress view.
    if (PlayerTask.Completed) {
      if (!PlayerTask.Claimed) {
        TaskCompleted.gameObject.SetActive(true);
        Task.gameObject.SetActive(false);
      }
      else {
        gameObject.SetActive(false);
      }
    }
    else {
      TaskCompleted.gameObject.SetActive(false);
      Task.gameObject.SetActive(true);
    }
  }
}
