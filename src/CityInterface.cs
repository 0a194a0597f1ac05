/*
 * Runs the city screen: it opens tutorial dialog chains in a fixed order, places bought buildings
 * on the grid, plays the pending-XP reward, and turns newly unlocked store items into a player
 * task. Update polls CheckDialogs every frame while no UI is blocked. Each chain goes through
 * CheckDialog, which returns true once a dialog opens so that only one chain starts per frame.
 * Progress lives in the saved list of seen dialog tags, which CityStore also writes to unlock
 * later steps. Other scripts reach this object through the static instance, which is set in Awake
 * and cleared in OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class CityInterface : MonoBehaviour {
  [Header("Editor")] public CityGrid CityGrid;
  public CityTasks CityTasks;
  public Animator Animator;
  public TextMeshProUGUI LabelLevel;
  public Material SelectedMaterial;
  public formNewItemUnlocked formNewItemUnlocked;
  public TextMeshProUGUI labelStoreNew;
  public RectTransform btPlay;
  public RectTransform btStore;
  public RectTransform btRoad;
  public RectTransform btTasks;
  public Dialog formDemoEnded;
  public CityCardBuy House1Store;
  [Header("XPBonus")] public GameObject XPBonus;
  public RectTransform XpStar;
  [Header("Help")] public Dialog formGameHelp;
  public ArrowHelp ArrowHelpPlay;
  public ArrowHelp ArrowHelpStore;
  public ArrowHelp ArrowHelpRoad;
  public ArrowHelp ArrowResidential;
  public ArrowHelp ArrowHouse1;
  public ArrowHelp ArrowBuy;
  public ArrowHelp ArrowTasks;
  [Header("Interface")] public frameRoads frameRoads;
  public frameBuyItem frameBuyItem;
  public frameEditItem frameEditItem;
  public formCityLevels FormCityLevels;
  public Dialog formCityMenu;
  public formCityDialog formCityDialog;
  public CityStore CityStore;

  [Header("Runtime")] public float CheckDialogTickCount;
  public static CityInterface instance;
  public float distance;
  /// <summary>
  /// Reads through to the grid, so the grid's mode and this property always agree.
  /// </summary>
  public GridMode CurrentOperation {
    get { return CityGrid.CurrentGridOperation; }
  }

  public List<CityCardBuy> CityCardBuyList = new List<CityCardBuy>();
  public CityGridCell CenterCityGridCell;
  /// <summary>
  /// Cached in Start and read by CheckDialogs to decide when the completion dialog is due.
  /// </summary>
  public LevelInfo Level130;

  public void Awake() {
    instance = this;
  }

  public void Start() {
    FormCityLevels.CreateLevelButtons();
    // Pending XP from earlier play is awarded on entering the city. ReceiveXP adds it and then
    // zeroes it, so it is granted only once.
    if (Main.main.player.SaveData.XPToReceive > 0) {
      StartCoroutine(ReceiveXP());
    }

    Level130 = Main.main.player.SaveData.LevelInfo(130);
  }

  public void Update() {
    // Tutorial checks run only while input is free and no dialog is visible, so a new chain never
    // opens over another one.
    if (!Main.main.IsUiBlocked && !Dialogs.IsThereAnyVisible) {
      CheckDialogs();
    }

    // Editor-only shortcut that saves the city layout on S.
    if (Application.isEditor && Input.GetKeyDown(KeyCode.S)) {
      CityGrid.SaveCity();
    }

    // When cheats are enabled, U sets the player's XP to 200.
    if (Main.main.IsCheatEnabled && Input.GetKeyDown(KeyCode.U)) {
      Main.main.player.SaveData.XP = 200;
    }
  }

  public void HideInterface() {
    Animator.SetTrigger("Hide");
  }

  public void Isolate() {
    Animator.SetTrigger("Isolate");
  }

  public void CancelShow() {
    Animator.ResetTrigger("Show");
  }

  public void ShowInterface() {
    Animator.SetTrigger("Show");
    // Returning the grid to Normal drops any pending road or placement mode when the interface
    // comes back.
    CityGrid.CurrentGridOperation = GridMode.Normal;
  }

  public void Menu() {
    Dialogs.ShowDialog(formCityMenu);
  }

  public void Store() {
    if (CityGrid.SelectedCityItem) {
      CityGrid.SelectedCityItem.DeSelect();
    }
    
    CityStore.Show();
  }

  void OnEnable() {
    LabelLevel.text = string.Format(LocalizationManager.GetTermTranslation("Global/level"),
      Main.main.player.SaveData.Level);
    // The store badge is refreshed whenever all dialogs close, because buying or viewing items can
    // change the new-item count. OnDisable removes this handler.
    Dialogs.OnCloseAllDialogs += UpdateQtdeButtonStore;
    UpdateQtdeButtonStore();
  }

  public void OnDisable() {
    instance = null;
    Dialogs.OnCloseAllDialogs -= UpdateQtdeButtonStore;
    // Removing this object's Dialog from the modal list keeps the dialog system from tracking it
    // after the screen is gone.
    Dialogs.Modals.Remove(GetComponent<Dialog>());
  }

  /// <summary>
  /// Shows the count of newly unlocked store items and hides the badge's parent when the count is
  /// zero.
  /// </summary>
  public void UpdateQtdeButtonStore() {

    var newItemsCount = Main.main.player.SaveData.StoreItemUnlockedNew.Count;
    labelStoreNew.text = String.Format("{0}", newItemsCount);
    labelStoreNew.transform.parent.gameObject.SetActive(newItemsCount > 0);
  }

  public void Road() {
    if (CityGrid.SelectedCityItem) {
      CityGrid.SelectedCityItem.DeSelect();
    }

    Animator.SetTrigger("BuyRoad");
  }

  /// <summary>
  /// With instantly false, the item is charged against its store card and the player must confirm
  /// its placement. With instantly true, it is placed and saved at once, using the cell's stored
  /// flip. If cell is null, the free cell nearest to closerOf is used, or else the cell nearest the
  /// screen centre. Returns null, after showing a not-enough-space dialog, when no cell fits.
  /// </summary>
  public CityItem BuyItem(CityStoreItem cityStoreItem, CityGridCell cell, bool instantly = false, bool select = false,
    CityGridCell closerOf = null) {
    var item = Instantiate(cityStoreItem.Prefab, Vector3.zero, Quaternion.identity, CityGrid.RectGrid.transform)
      .GetComponent<CityItem>();
    if (!instantly) {
      item.StoreCard.TotalThisItem--;
    }

    if (cell == null) {
      cell = CityGrid.FirstCellCloserOf(item, closerOf ? closerOf : CurrentCenterScreenCityGridCell());
    }

    if (!cell) {
      formCityDialog.Show("notenoughspace", "notenoughspace",
        new List<CityDialogInfo> {
          new CityDialogInfo("notenoughspace", CityDialogPos.Left, CityCharacters.Engineer)
        });
      // The item was taken off its card above; its OnDisable takes it off again.
      item.StoreCard.TotalThisItem++;
      Destroy(item.gameObject);
      return null;
    }

    item.transform.position = cell.transform.position;
    item.UpdateReferences();
    // The item's references are refreshed before snapping so that the grid snap works on the new
    // instance.
    item.GridSnap.SnapFromWorld();

    if (!instantly) {
      CityGrid.SelectedCityItem = item;
      CityGrid.CurrentGridOperation = GridMode.BuyingStoreItem;
      frameBuyItem.Show(cityStoreItem);
      item.Select();
      // Closing the store reveals the grid while the buy frame waits for the player to confirm.
      CityStore.Hide();
    }
    else {
      item.SavePosToGrid(cell);
      item.FlipTo(cell.Info.BuildItemFlipped);
      item.GridSnap.Place();
      item.GridSnap.SavePosOnGrid();
    }

    return item;
  }

  public void Play() {
    // In demo builds, play stops being offered once UnlockedLevel passes 15.
    if (Main.main.Config.Demo && Main.main.player.SaveData.UnlockedLevel > 15) {
      Dialogs.ShowDialog(formDemoEnded);
    }
    else {
      // The city is saved before the level list opens, so the layout persists when a level is
      // loaded.
      CityGrid.SaveCity();
      Dialogs.ShowDialog(FormCityLevels.gameObject);
    }
  }

  public void MainMenu() {
    CityGrid.SaveCity();
    LoadingScreen.LoadLevel("mainmenu");
  }

  public void Options() {
    Dialogs.ShowDialog(Main.main.formOptions);
  }

  public void QuitGame() {
    CityGrid.SaveCity();
    Dialogs.ShowDialog(Main.main.formQuitGame);
  }

  public void SetOperation(CityToggle cityToggle) {
    CityGrid.CurrentGridOperation = cityToggle.CityGridOperation;
  }

  /// <summary>
  /// Does a linear search by item name, returns the first matching card, and returns null when none
  /// matches.
  /// </summary>
  public CityCardBuy GetStoreCard(string builtItem) {
    foreach (CityCardBuy cityCardBuy in CityCardBuyList) {
      if (cityCardBuy.CityStoreItem.ItemName == builtItem) {
        return cityCardBuy;
      }
    }

    return null;
  }

  /// <summary>
  /// Does a linear scan for the cell with the smallest DistanceFromCenter. Ties keep the earlier
  /// cell. An empty grid returns null. The result and its distance are also kept in the public
  /// fields.
  /// </summary>
  public CityGridCell CurrentCenterScreenCityGridCell() {
    distance = 0;
    CenterCityGridCell = null;

    foreach (CityGridCell cityGridCell in CityGrid.GridCells) {
      if (CenterCityGridCell == null) {
        CenterCityGridCell = cityGridCell;
        distance = cityGridCell.DistanceFromCenter;
      }
      else if (cityGridCell.DistanceFromCenter < distance) {
        CenterCityGridCell = cityGridCell;
        distance = cityGridCell.DistanceFromCenter;
      }
    }

    return CenterCityGridCell;
  }

  void CheckDialogs() {
    // Checks start only after at least 0.1 s of unblocked, dialog-free frames have built up.
    CheckDialogTickCount += Time.deltaTime;
    if (CheckDialogTickCount < 0.1f) {
      return;
    }

    // The intro chain runs first. Its last step masks the Play button, then adds the starter task
    // (one house01 and six roads, 100 coins) and removes the mask.
    if (CheckDialog("IntroDialog", new[] {
      new CityDialogInfo("dialog1", CityDialogPos.Left, CityCharacters.ChiefOfStaff),
      new CityDialogInfo("dialog2", CityDialogPos.Left, CityCharacters.ChiefOfStaff),
      new CityDialogInfo("dialog3", CityDialogPos.Left, CityCharacters.ChiefOfStaff, delegate {
        formCityDialog.ShowMask(new Vector2(400, 400), btPlay.transform.position);
        ArrowHelpPlay.Show();
      }, delegate {
        Main.main.player.SaveData.AddTask(new PlayerTask() {
          TaskItems = new List<PlayerTaskItem>() {

            new PlayerTaskItem() {
              Itemname = "house01"
            },
            new PlayerTaskItem() {
              Itemname = "road",
              Qtde = 6
            }
          },
          CoinReward = 100
        });
        formCityDialog.HideMask();
      })
    })) {
      return;
    }

    // The level-2 tutorial is a chain. Each step waits for the tag of the step before it: dialog4
    // points at the store. CityStore adds dialog6 and dialog7. dialog8 points at the buy button.
    // dialogtasks needs a house in stock. dialog9 waits until the tasks arrow is hidden.
    if (Main.main.player.SaveData.Level == 2) {
      if (CheckDialog("dialog4", new[] {
        new CityDialogInfo("dialog4", CityDialogPos.Right, CityCharacters.ChiefOfStaff),
        new CityDialogInfo("dialog5", CityDialogPos.Right, CityCharacters.ChiefOfStaff, delegate {
          formCityDialog.ShowMask(new Vector2(400, 400), btStore.transform.position);
          ArrowHelpStore.Show();
          ShowInterface();
        }, delegate { formCityDialog.HideMask(); })
      })) {
        return;
      }

      if (Main.main.player.SaveData.CityDialogs.Dialogs.Contains("dialog7") && CheckDialog("dialog8", new[] {
        new CityDialogInfo("dialog8", CityDialogPos.Right, CityCharacters.ChiefOfStaff, delegate {
          ArrowBuy.Show();
          formCityDialog.ShowMask(new Vector2(100, 150), ArrowBuy.transform.position.Translate(0, -100, 0));
        }, delegate { formCityDialog.HideMask(); })
      })) {
        return;
      }
      if (Main.main.player.SaveData.CityDialogs.Dialogs.Contains("dialog8") && 
          House1Store.TotalThisItem > 0 && 
          CheckDialog("dialogtasks", new[] {
        new CityDialogInfo("dialogtasks", CityDialogPos.Right, CityCharacters.Achitect, delegate {
          formCityDialog.ShowMask(new Vector2(400, 400), btTasks.transform.position.Translate(100, 0, 0));
          ArrowTasks.Show();
          ShowInterface();
        }, delegate { formCityDialog.HideMask(); })
      })) {
        return;
      }

      if (Main.main.player.SaveData.CityDialogs.Dialogs.Contains("dialogtasks") &&
          !ArrowTasks.gameObject.activeSelf &&  CheckDialog("dialog9",
                 new[] {
                   new CityDialogInfo("dialog9", CityDialogPos.Right, CityCharacters.Achitect, delegate {
                     formCityDialog.ShowMask(new Vector2(400, 400), btRoad.transform.position);
                   },null),
                   new CityDialogInfo("dialog10", CityDialogPos.Right, CityCharacters.Achitect, delegate {
                     formCityDialog.ShowMask(new Vector2(400, 400), btRoad.transform.position, true);
                     ArrowHelpRoad.Show();
                     ShowInterface();
                   }, delegate { formCityDialog.HideMask(); })
                 })) {
        return;
      }
    }


    // Shown once after level 130 is completed, whatever the player's city level.
    if (!Main.main.player.SaveData.CityDialogs.Dialogs.Contains("dialogcompleted") &&
        Level130.Completed) {
      CheckDialog("dialogcompleted",
        new[] {
                   new CityDialogInfo("dialogcompleted", CityDialogPos.Right, CityCharacters.ChiefOfStaff)
                 });
    }
    

  }

  /// <summary>
  /// Returns false without showing anything when the tag is already among the seen dialogs.
  /// Otherwise it opens the chain under that tag and returns true, which callers use to stop
  /// checking for this frame.
  /// </summary>
  bool CheckDialog(string dialogtag, CityDialogInfo[] cityDialogInfos) {
    if (Main.main.player.SaveData.CityDialogs.Dialogs.Contains(dialogtag)) {
      return false;
    }

    formCityDialog.Show(dialogtag, dialogtag, cityDialogInfos.ToList());
    return true;
  }

  /// <summary>
  /// Animation timeline: the bonus pops in at the Play button over 1 s. For the next 2 s it flies
  /// to the XP star while spinning -720° (two turns), and it shrinks during the last 0.5 s (1.5 s
  /// delay + 0.5 s). Only after that is the XP moved from pending into XP, and the game saved.
  /// </summary>
  public IEnumerator ReceiveXP() {
    Main.main.SetBlockedUITickCount(3);
    MasterAudio.PlaySound("City Builder - MFX 4 Item");
    XPBonus.transform.position = btPlay.transform.position;
    XPBonus.transform.localScale = Vector3.zero;
    XPBonus.gameObject.SetActive(true);
    XPBonus.transform.DOScale(1, 1).SetEase(Ease.OutBounce);
    yield return new WaitForSeconds(1);
    XPBonus.transform.DOMove(XpStar.transform.position, 2).SetEase(Ease.InOutSine);
    XPBonus.transform.DOLocalRotate(new Vector3(0, 0, -720), 2).SetEase(Ease.InOutSine);
    XPBonus.transform.DOScale(0, 0.5f).SetEase(Ease.InBack).SetDelay(1.5f);
    yield return new WaitForSeconds(2);
    MasterAudio.PlaySound("City Builder - MFX 3 Level Up");
    Main.main.player.SaveData.XP += Main.main.player.SaveData.XPToReceive;
    Main.main.player.SaveData.XPToReceive = 0;
    // The bonus goes back to the Play button for the next reward.
    XPBonus.transform.position = btPlay.transform.position;
    CheckNewUnlockedItems();

    Main.main.Save();
  }

  void CheckNewUnlockedItems() {
    formNewItemUnlocked.Show();
  }

  public void ShowTasks() {
    CityTasks.Show();
  }

  /// <summary>
  /// Shows the dialog for the first unlocked item that has a tag the player hasn't seen, and
  /// creates the tasks from that dialog's callback. If no dialog opens, the tasks are created at
  /// once, so each call reaches CheckNewTasks once.
  /// </summary>
  public void CheckDialogUnlockItem(List<CityStoreItem> unlockedItems) {
    foreach (CityStoreItem cityStoreItem in unlockedItems) {
      if (cityStoreItem.DialogTag == "") {
        continue;
      }

      if (CheckDialog(cityStoreItem.DialogTag, new[] {
        new CityDialogInfo(cityStoreItem.DialogTag, CityDialogPos.Left, cityStoreItem.Character, null, delegate {
          CheckNewTasks(unlockedItems);
        })
      })) {
        return;
      }
    }

    CheckNewTasks(unlockedItems);
  }

  void CheckNewTasks(List<CityStoreItem> unlockedItems) {
    // The reward is based on the first item in the list, so the list must not be empty. For
    // example, an XPToUnlock of 3 gives 600 coins.
    var task = new PlayerTask {CoinReward = 200 * unlockedItems[0].XPToUnlock, TaskItems = new List<PlayerTaskItem>()};
    foreach (CityStoreItem cityStoreItem in unlockedItems) {
      if (cityStoreItem.TaskQtde > 0) {
        task.TaskItems.Add(new PlayerTaskItem() {
          Itemname = cityStoreItem.ItemName,
          Qtde = cityStoreItem.TaskQtde
        });
      }
    }

    // No task is added when none of the unlocked items asks for a quantity.
    if (task.TaskItems.Count > 0) {
      Main.main.player.SaveData.AddTask(task);
    }
  }

  public void GameHelp() {
    Dialogs.ShowDialog(formGameHelp);
  }

  public void DemoEnded() {
    Application.OpenURL("http://www.studio.example");
    Dialogs.CloseModals();
  }
}
