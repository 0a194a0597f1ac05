/*
 * Gathers the store items whose unlock is due, shows them in a dialog with a sliding character
 * panel and up to three bouncing item cards, records each one as unlocked and as new in the active
 * player's save, and then saves. Show fills the list and starts the animation coroutine on
 * Main.main, so the coroutine runs on that object rather than on this one. Close slides the panel
 * out and, once it finishes, closes the dialog and hands the same list to CityInterface.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using DG.Tweening;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class formNewItemUnlocked : MonoBehaviour
{
	public List<StoreItemUnlock>	StoreItemUnlockList		= new List<StoreItemUnlock>();
	public RectTransform 			btContinue 				= null;
	public RectTransform 			ChiefOfStaff			= null;
    public CityStoreItem            DialogUnlock            = null;
    public TextMeshProUGUI          labelTitle              = null;
    public List<CityStoreItem>		CityStoreItemUnlocked	= new List<CityStoreItem>();

    public void Show()
    {
        CityStoreItemUnlocked.Clear();
        CityStoreItemUnlocked.AddRange(Main.main.CityStoreItemList.Where(i => i.NeedUnLockNow));
        if (CityStoreItemUnlocked.Count <= 0)
        {
            return;
        }
        labelTitle.text = LocalizationManager.GetTranslation(CityStoreItemUnlocked.Count > 1 ? "Global/newitems" : "Global/newitem");
        Main.main.StartCoroutine(AnimateNewItemsUnlocked());
        // The coroutine runs up to its first wait before this line is reached, and DialogUnlock is
        // only assigned after two half-second waits, so this reset never erases an item chosen by
        // the coroutine.
        DialogUnlock = null;
    }

	IEnumerator AnimateNewItemsUnlocked()
	{
        while(Main.main.IsUiBlocked)
        {
            yield return new WaitUntil(() => Main.main.IsUiBlocked == false);
        }

        Dialogs.ShowDialog(gameObject);

		ChiefOfStaff.anchoredPosition 		= new Vector2(-1100, 857);
		ChiefOfStaff.gameObject.SetActive(false);

		StoreItemUnlockList[0].gameObject.SetActive(false);
		StoreItemUnlockList[1].gameObject.SetActive(false);
		StoreItemUnlockList[2].gameObject.SetActive(false);
		
		yield return new WaitForSeconds(0.5f);

        DarkTonic.MasterAudio.MasterAudio.PlaySound("City Builder - MFX 3 Level Up");

        ChiefOfStaff.gameObject.SetActive(true);
		ChiefOfStaff.DOAnchorPos(new Vector2(-364, 857), 1).SetEase(Ease.OutSine);

		yield return new WaitForSeconds(0.5f);
		int index	= 0;
        foreach (CityStoreItem item in CityStoreItemUnlocked)
        {
            Main.main.player.SaveData.StoreItemUnlocked.Add(item.ItemName);
            Main.main.player.SaveData.StoreItemUnlockedNew.Add(item.ItemName);

            StoreItemUnlockList[index].ShowStoreItem(index, item);

            if (item.DialogTag != "")
            {
                DialogUnlock = item;
            }
            index++;
		}

		btContinue.gameObject.transform.localScale	= Vector3.zero;
		// Each card's bounce is delayed half a second per index, so the button starts scaling
		// after the last card has begun; with two items it starts after 1 second.
		btContinue.gameObject.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetDelay(index * 0.5f);
		Main.main.Save();
	}

	public void Close()
	{
		ChiefOfStaff.transform.DOLocalMoveX(-1110, 0.5f).SetEase(Ease.InSine).OnComplete(() => 
        {
			ChiefOfStaff.gameObject.SetActive(false);
			Dialogs.CloseDialog(gameObject);
            CityInterface.instance.CheckDialogUnlockItem(CityStoreItemUnlocked);
		});
	}
}
