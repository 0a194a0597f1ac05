/*
 * A short pop-up at the spot of a purchase that failed, telling how many coins or gems are
 * missing. It hides itself two seconds later.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;

public class frameNeedMoreCoins : MonoBehaviour
{
    public TextMeshProUGUI labelMessage;

    public void Show(int coins, int gems, Vector3 worldPosition)
    {
        // Called only on a shortfall, with either a coin or a gem price; the term's {0} gets the gap.
        int missing = coins > 0 ? coins - Main.main.player.SaveData.Coin : gems - Main.main.player.SaveData.Gem;
        labelMessage.text = string.Format(LocalizationManager.GetTranslation(coins > 0 ? "Global/needmorecoins" : "Global/needmoregems"), missing);
        transform.position = worldPosition;
        gameObject.SetActive(true);
        MasterAudio.PlaySound("sfx-needmorecoins");

        transform.DOKill();
        transform.localScale = Vector3.one;
        transform.DOScale(Vector3.zero, 0.2f).SetDelay(2).OnComplete(() => gameObject.SetActive(false));
    }
}
