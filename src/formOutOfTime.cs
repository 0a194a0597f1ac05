/*
 * Offers the player 30 extra seconds for 5000 coins when time runs out. With enough coins, Buy
 * takes the coins, closes the dialog and starts a coroutine that adds the seconds one at a time.
 * Without enough, it plays a pop-up showing how many coins are missing. The static AnimatingTime
 * flag stays true while the seconds are being added, so other code can check it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using I2.Loc;

public class formOutOfTime: MonoBehaviour {

	// Use this for initialization
	void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Set true by Plus30Seconds before its first wait and false after its last increment, so it
    /// covers about 1.25 seconds (0.5 s pause plus 30 × 0.025 s).
    /// </summary>
    public static bool AnimatingTime = false;

    public RectTransform btBuy;
    public RectTransform Coin;
    public RectTransform NeedMoreCoins;
    public TextMeshProUGUI labelNeedMoreCoins;

    public void Buy()
    {
        if (Main.main.player.SaveData.Coin >= 5000)
        {
            CoinGemUse.Spawn(5000, 0, btBuy.transform.position);
            MasterAudio.PlaySound("sfx_use_coin");
            MasterAudio.PlaySound("sfx-coins");
            // The coroutine runs on Main.main instead of this object, so closing this dialog on
            // the next line does not stop it.
            Main.main.StartCoroutine(this.Plus30Seconds());
            Dialogs.CloseDialog(this.gameObject);
            Board.board.Statistics.BoughtExtraTime = true;
        }
        else
        {
            // The button is disabled for the whole pop-up sequence and only turned back on in the
            // OnComplete callback below, which blocks repeated taps while the tweens run.
            GetComponentInChildren<Button>().interactable = false;
            Coin.transform.DOScale(new Vector3(0, 0, 1f), 0.2f);
            MasterAudio.PlaySound("sfx-needmorecoins");

            // The missing amount is 5000 minus the current coins, for example 5000 − 3200 = 1800.
            labelNeedMoreCoins.SetText(LocalizationManager.GetTranslation("Global/needmorecoins"), 5000 - Main.main.player.SaveData.Coin);

            NeedMoreCoins.transform.localScale = new Vector3(0, 0, 1f);
            NeedMoreCoins.gameObject.SetActive(true);

            NeedMoreCoins.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);

            // This tween is created at the same moment as the scale-in, but its 1.0 s delay makes
            // it wait. The pop-up grows for 0.5 s, holds for 0.5 s, then shrinks until about 1.5
            // s.
            NeedMoreCoins.transform.DOScale(new Vector3(0, 0, 1f), 0.5f).SetEase(Ease.InBack).SetDelay(1.0f).OnComplete(() =>
            {
                NeedMoreCoins.gameObject.SetActive(false);
                Coin.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
                GetComponentInChildren<Button>().interactable = true;
            });
        }

    }

    IEnumerator Plus30Seconds()
    {
        AnimatingTime = true;
        yield return new WaitForSeconds(0.5f);
        LevelInterface.instance.Playing = true;
        for (int n = 1; n <= 30; n++)
        {
            Board.board.TimeLimit++;
            MasterAudio.PlaySound("sfx-results-number-increase");
            yield return new WaitForSeconds(0.025f);
        }
        
        AnimatingTime = false;
    }
}
