/*
 * A pop-up for one completed objective. It scales in from zero after a given delay, and when it is
 * fully shown it sends a coin bonus toward the level-completed coin total and plays a coin sound.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class ObjectiveCompleted : MonoBehaviour
{

    public Image spriteObjective;
    public TextMeshProUGUI labelQtde;
    public int Total;

    public void Show(Sprite sprite, float delay, int total, int coin, string sfx = "")
    {
        spriteObjective.sprite = sprite;
        gameObject.transform.localScale = new Vector3(0, 0, 1);
        gameObject.SetActive(true);
        // The coin effect and sound wait for the tween's OnComplete, so they start only after the
        // delay plus 0.2 s. Total and the label are set right away.
        transform.DOScale(Vector3.one, 0.2f).SetDelay(delay).SetEase(Ease.InOutBack).OnComplete(() =>
        {
            CoinGemBonus.Spawn(coin, 0, transform.position, LevelInterface.instance.formLevelCompleted.GetComponent<formLevelCompleted>().lbTotalCoins.transform.position, false, true);
            MasterAudio.PlaySound("sfx-coins");

        });
        Total = total;
        labelQtde.text = string.Format(" x{0}", Total);
    }

    public void Hide()
    {
        // Only the scale is reset; the object stays active, so Show can scale it back in.
        gameObject.transform.localScale = new Vector3(0, 0, 1);        
    }
}
