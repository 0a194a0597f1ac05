/*
 * Shows one task requirement as a card with the store item's icon, its localized name and a
 * done/required counter, and dims the card once the requirement is completed. A second tap within
 * half a second closes the task dialog and opens the road tool or that item in the store. Hovering
 * shows the parent CityTask's fading hint. All pointer handling does nothing until "dialogtasks"
 * is recorded in the save's dialog list.
 */
using System.Linq;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CityTaskItem : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public PlayerTaskItem PlayerTaskItem;
    public TextMeshProUGUI ItemName;
    public Image TaskImage;
    public Image Completed;
    public TextMeshProUGUI labelTask1Qtde;
    public CityTask CityTask;

    [Header("Runtime")]
    public float ClickTickCount;
    public bool Clicked;

    public void SetPlayerTaskItem(PlayerTaskItem taskTaskItem)
    {
        PlayerTaskItem = taskTaskItem;
        // The icon comes from the store entry whose item name matches the task's. If no entry
        // matches, the null-conditional passes a null sprite name to GetSprite.
        TaskImage.sprite = CityInterface.instance.CityGrid.GetSprite(Main.main.CityStoreItemList.FirstOrDefault(i => i.ItemName == PlayerTaskItem.Itemname)?.Sprite.name);

        UpdateStatus();
    }

    private void Update()
    {
        if (Clicked)
        {
            ClickTickCount -= Time.deltaTime;
            // Clicked is a double-tap window: it is armed for 0.5 s by each tap that does not
            // complete a double tap, and Update clears it once the countdown drops below zero.
            if (ClickTickCount < 0) Clicked = false;
        }
    }

    private void OnEnable()
    {
        UpdateStatus();
    }

    private void UpdateStatus()
    {
        Completed.gameObject.SetActive(PlayerTaskItem.Completed);
        TaskImage.color = PlayerTaskItem.Completed ? new Color(1, 1, 1, 0.4f) : Color.white;
        labelTask1Qtde.text = $"{PlayerTaskItem.QtdeCompleted}/{PlayerTaskItem.Qtde}";
        // The counter is hidden for completed items and for items with a zero requirement. For
        // example, 2/5 is shown, while a completed 5/5 is hidden.
        labelTask1Qtde.transform.parent.gameObject.SetActive(PlayerTaskItem.Qtde > 0 && !PlayerTaskItem.Completed);
        ItemName.text = LocalizationManager.GetTranslation($"Store/{PlayerTaskItem.Itemname}");
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!Main.main.player.SaveData.CityDialogs.Dialogs.Contains("dialogtasks")) return;

        if (Clicked)
        {
            Dialogs.CloseDialog(CityInterface.instance.CityTasks.gameObject);
            if (PlayerTaskItem.Itemname == "road")
            {
                CityInterface.instance.Road();
            }
            else
            {
                CityInterface.instance.CityStore.ShowItem(PlayerTaskItem.Itemname);
            }

            Clicked = false;
            ClickTickCount = 0f;
            return;
        }

        ClickTickCount = 0.5f;
        Clicked = true;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!Main.main.player.SaveData.CityDialogs.Dialogs.Contains("dialogtasks")) return;
        // Places the hint 140 units to the right of this card, at a fixed height of -84.
        CityTask.CanvasGroupClickStore.GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().anchoredPosition.x + 140, -84);
        CityTask.CanvasGroupClickStore.gameObject.SetActive(true);
        CityTask.CanvasGroupClickStore.alpha = 0;
        CityTask.CanvasGroupClickStore.DOFade(1, 0.3f);
        // This second tween fades the hint out after 4 s, even if the pointer stays on the card.
        CityTask.CanvasGroupClickStore.DOFade(0, 0.3f).SetDelay(4f);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!Main.main.player.SaveData.CityDialogs.Dialogs.Contains("dialogtasks")) return;
        // Killing the tweens first stops the delayed fade-out from running on a hidden object.
        CityTask.CanvasGroupClickStore.DOKill();
        CityTask.CanvasGroupClickStore.gameObject.SetActive(false);
    }
}
