/*
 * Dialog that trades coins for ten more moves. Buy either takes the coins, closes the dialog and
 * adds the moves over time, or plays a short not-enough-coins message while the buy button is
 * locked.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using System.Collections;
using DarkTonic.MasterAudio;
using I2.Loc;

public class formOutOfMoves : MonoBehaviour {
    public RectTransform btBuy;
    public RectTransform Coin;
    public RectTransform NeedMoreCoins;
    public TextMeshProUGUI labelNeedMoreCoins;
    // Use this for initialization
    void Start () {
		
	}
    // Update is called once per frame
    void Update () {
		
	}

    public void Buy()
    {
        // On success, BoughtExtraMoves is set, which makes UpdateLevelInfo skip the
        // remaining-moves bonus when the level is won.
        if (Main.main.player.SaveData.Coin >= 5000)        
        {
            CoinGemUse.Spawn(5000, 0, btBuy.transform.position);
            MasterAudio.PlaySound("sfx_use_coin");
            MasterAudio.PlaySound("sfx-coins");
            // The move counter runs on Main.main rather than on this dialog, so it does not depend
            // on the dialog staying active after CloseDialog.
            Main.main.StartCoroutine(Plus10Moves());
            Dialogs.CloseDialog(gameObject);
            Board.board.Statistics.BoughtExtraMoves = true;
        }
        else
        {
            // The button stays disabled until the message has scaled out, which blocks repeat
            // presses during the animation.
            GetComponentInChildren<UnityEngine.UI.Button>().interactable = false;
            Coin.transform.DOScale(new Vector3(0,0,1), .2f);
            MasterAudio.PlaySound("sfx-needmorecoins");
            // Shows the shortfall below 5000; for example, a balance of 3200 shows 1800.
            labelNeedMoreCoins.SetText(LocalizationManager.GetTranslation("Global/needmorecoins"), 5000 - Main.main.player.SaveData.Coin);
            NeedMoreCoins.transform.localScale = new Vector3(0, 0, 1);
            NeedMoreCoins.gameObject.SetActive(true);
            NeedMoreCoins.transform.DOScale(Vector3.one, .5f).SetEase(Ease.OutBack);
            NeedMoreCoins.transform.DOScale(new Vector3(0, 0, 1), .5f).SetEase(Ease.InBack).SetDelay(1).OnComplete(()=> {
                NeedMoreCoins.gameObject.SetActive(false);
                Coin.transform.DOScale(Vector3.one, .3f).SetEase(Ease.OutBack);
                GetComponentInChildren<UnityEngine.UI.Button>().interactable = true;
            });
        }
    }

    /// <summary>
    /// After half a second, it resumes play and adds one move every 0.1 s, ten in all, so the
    /// counter ticks up over about a second.
    /// </summary>
    IEnumerator Plus10Moves()
    {
        yield return new WaitForSeconds(.5f);
        LevelInterface.instance.Playing = true;
        for (var i = 1; i <= 10; i++)
        {
            Board.board.MovesLimit += 1;
            MasterAudio.PlaySound("sfx-results-number-increase");
            yield return new WaitForSeconds(.1f);
        }
    }
}
