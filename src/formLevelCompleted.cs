/*
 * Runs the results sequence when the form for a won level is enabled. OnEnable resets the labels
 * and starts two coroutines. DoTheMagic drives the timed reveal, while AnimateLevelCoinsGens runs
 * beside it and counts the total coin and gem labels up to CurrentCoins and CurrentGems once
 * DoTheMagic sets the _canAnimate flags. Early in DoTheMagic, UpdateLevelInfo snapshots the earned
 * totals, works out the move, time and game-mode bonuses, credits the save data, advances to the
 * next level and saves, so progress is stored before the animation ends. Turbo scales every
 * count-up and many of the waits.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections;
using TMPro;
using DarkTonic.MasterAudio;
using I2.Loc;
using UnityEngine.SceneManagement;

public class formLevelCompleted : MonoBehaviour {
    /// <summary>
    /// Editor
    /// </summary>
    [Header("Editor")]
    public GameObject btContinue;
	public TextMeshProUGUI labelTitle;
    public TextMeshProUGUI lbMovements, lbRemainingMovements, lbRemainingTime, lbTime, lbLevelCoins, lbLevelGems, lbTotalCoins, lbTotalGems, lbXPBonus;
	public RectTransform ChiefOfStaff;
	public RectTransform Star1, Star2, Star3;

    /// <summary>
    /// Runtime
    /// </summary>
    [Header("Runtime")]
    public ObjectiveCompleted[] Objectives;
    /// <summary>
    /// Snapshot of CurrentCoins taken before UpdateLevelInfo adds any bonuses. The level-coins
    /// label counts up to it, and UpdateLevelInfo credits the save only with what Statistics.Coins
    /// gains beyond it.
    /// </summary>
    public float CoinsOnLevelCompleted = 0;
	public float GemsOnLevelCompleted = 0;
	/// <summary>
	/// Target for the total-coins label; AnimateLevelCoinsGens starts a new count-up whenever this
	/// rises above the value it last reached.
	/// </summary>
	public float CurrentCoins = 0;
	public float CurrentGems = 0;
    /// <summary>
    /// True when the level was already completed before this win. It is read in OnEnable, before
    /// UpdateLevelInfo marks the level done, and it hides the XP bonus.
    /// </summary>
    public bool ReplayingLevel = false;

    /// <summary>
    /// Results
    /// </summary>
    [Header("Results")]
	public LevelInfo LevelInfo;
    /// <summary>
    /// Bonuses filled by UpdateLevelInfo for a MovesLimited or Timed level. DoTheMagic plays the
    /// leftover-moves or leftover-time step only when one of its pair is above zero.
    /// </summary>
    public int RemainingMovesCoinReward = 0;
    public int RemainingMovesGemReward = 0;
    public int RemainingTimeCoinReward = 0;
    public int RemainingTimeGemReward = 0;

    /// <summary>
    /// Speed multiplier for the count-ups. Each one advances Time.deltaTime * Turbo per frame, so
    /// it lasts 1/Turbo seconds: about 0.71 s at 1.4 and 0.2 s at 5 after a key press.
    /// </summary>
    public float Turbo = 1.4F;
    /// <summary>
    /// Extra coins and gems for a GameMode other than Normal, set in UpdateLevelInfo and flown to
    /// the totals near the end of DoTheMagic.
    /// </summary>
    public int RewardCoinGameMode = 0;
    public int RewardGemGameMode = 0;

    void Start()
    {
        Turbo = 1.4f;
    }

    void OnDisable()
    {
        StopCoroutine("AnimateLevelCoinsGens");
    }

    void OnEnable()
    {
		// LevelInfo is read before UpdateLevelInfo calls SetCompleted, so Completed still tells
		// whether this win is a replay.
		Board.board.WasCompleted = true;
		LevelInfo = Main.main.player.SaveData.LevelInfo(Main.main.player.SaveData.Level);
		ReplayingLevel = LevelInfo.Completed;
		LevelInterface.instance.Hide();

		labelTitle.SetText(LocalizationManager.GetTranslation("Global/levelcompleted"), Main.main.player.SaveData.Level);
		StartCoroutine("AnimateLevelCoinsGens");
		// Started by name; DoTheMagic waits two seconds before it computes any results.
		StartCoroutine("DoTheMagic");

		lbRemainingMovements.text = "0";
		lbRemainingTime.text = "0:00";
		// The remaining-moves row is shown only for MovesLimited levels and the remaining-time row
		// only for Timed levels.
		lbRemainingMovements.transform.parent.gameObject.SetActive(Main.main.player.SaveData.GameType == GameType.MovesLimited);
		lbRemainingTime.transform.parent.gameObject.SetActive(Main.main.player.SaveData.GameType == GameType.Timed);

		lbXPBonus.transform.parent.gameObject.SetActive(!ReplayingLevel);
		// Scaled to zero so that DoTheMagic can bounce it in at the end of a first completion.
		lbXPBonus.transform.localScale = Vector3.zero;

		lbMovements.text = "0";
        lbTime.text = "0:00";
		lbLevelCoins.text = "0 <sprite=1>";
		lbLevelGems.text = "0 <sprite=0>";
		lbTotalCoins.text = "0 <sprite=1>";
        lbTotalGems.text = "0 <sprite=0>";

        // Parks the panel off to the left; DoTheMagic later slides it to x -314.
        ChiefOfStaff.anchoredPosition = new Vector2(-1100, -78);
        ChiefOfStaff.gameObject.SetActive(false);
    }

	/// <summary>
	/// Never ends on its own. Each frame it compares the shown value with the current target and,
	/// when behind, interpolates from the old target to the new one.
	/// </summary>
	IEnumerator AnimateLevelCoinsGens()
	{
		float coinsnow = 0, gemnow = 0, gemsLerp = 0, coinsLerp = 0;
		bool animatinggem = false, animatingcoin = false;

		while (true)
		{
			// Nothing starts until DoTheMagic finishes the level-coins count-up, so the totals
			// stay still while the per-level figures are counting.
			if (_canAnimateLevelCoins && !animatingcoin && (coinsnow < CurrentCoins))
			{
				animatingcoin = true;
			}

			if (_canAnimateLevelGems && !animatinggem && (gemnow < CurrentGems))
			{
				animatinggem = true;
			}

			if (animatinggem)
			{
				gemsLerp = Mathf.Clamp(gemsLerp + Time.deltaTime * Turbo, 0, 1f);
				// Reads CurrentGems every frame, so a target raised mid-run stretches the same
				// count-up. For example, from 0 to 12 at Turbo 1.4 the label reaches 12 after
				// about 0.71 s.
				lbTotalGems.text = string.Format("{0} <sprite=0>", Mathf.RoundToInt(gemnow + (CurrentGems - gemnow) * gemsLerp));
				MasterAudio.PlaySound("sfx-results-number-increase");
				if (gemsLerp >= 1)
				{
					// Once finished, the reached target becomes the new start, so the next
					// increase counts only the difference.
					gemnow = CurrentGems;
					gemsLerp = 0;
					animatinggem = false;
				}
			}
			if (animatingcoin)
			{
				coinsLerp = Mathf.Clamp(coinsLerp + Time.deltaTime * Turbo, 0, 1f);
				lbTotalCoins.text = string.Format("{0} <sprite=1>", Mathf.RoundToInt(coinsnow + (CurrentCoins - coinsnow) * coinsLerp));
				MasterAudio.PlaySound("sfx-results-number-increase");
				if (coinsLerp >= 1)
				{
					coinsnow = CurrentCoins;
					coinsLerp = 0;
					animatingcoin = false;
				}
			}
			yield return null;
		}
	}

    public IEnumerator DoTheMagic()
	{
        MasterAudio.PlaySound("sfx-frame-show");

		btContinue.GetComponent<CanvasGroup>().alpha = 0;
		btContinue.GetComponent<Button>().interactable = false;

		yield return new WaitForSeconds(2);

		// Adds CoinGemBonus.CoinsAnimating to the board's count to get the level's coin total
		// before any bonuses are added.
		CurrentCoins = Board.board.Statistics.Coins + CoinGemBonus.CoinsAnimating;
		CurrentGems = Board.board.Statistics.Gems + CoinGemBonus.GemsAnimating;
		CoinsOnLevelCompleted = CurrentCoins;
		GemsOnLevelCompleted = CurrentGems;

		// Runs before any reward animation, so the save data already holds the bonuses that are
		// flown in below.
		UpdateLevelInfo();

        ChiefOfStaff.gameObject.SetActive(true);
        ChiefOfStaff.DOAnchorPos(new Vector2(-314, -78), 1).SetEase(Ease.OutSine);
        // Waits 1/Turbo instead of the full one-second slide, so the stars can begin before the
        // panel stops.
        yield return new WaitForSeconds(1 / Turbo);
        
		// Stars appear one after another, 0.3 s apart, up to Statistics.Stars.
		if (Board.board.Statistics.Stars >= 1)
        {
            ShowStar(Star1, 0f, "1Star");
            yield return new WaitForSeconds(0.3f);
        }
        if (Board.board.Statistics.Stars >= 2)
        {
            ShowStar(Star2, 0f, "2Star");
            yield return new WaitForSeconds(0.3f);
        }
        if(Board.board.Statistics.Stars >= 3)
        {
            ShowStar(Star3, 0f, "3Star");
            yield return new WaitForSeconds(0.3f);
        }
        
        // Counts the level coins up from zero to CoinsOnLevelCompleted, rounding on each frame.
        float coinsLerp = 0;
		while (coinsLerp < 1)
		{
			coinsLerp = Mathf.Clamp(coinsLerp + Time.deltaTime * Turbo, 0, 1f);
			lbLevelCoins.text = string.Format("{0} <sprite=1>", Mathf.RoundToInt(CoinsOnLevelCompleted * coinsLerp));
            MasterAudio.PlaySound("sfx-results-number-increase");
			yield return null;
		}

		// Lets AnimateLevelCoinsGens start counting the total-coins label.
		_canAnimateLevelCoins = true;
		
        float gemsLerp = 0;
		while (gemsLerp < 1)
		{
			gemsLerp = Mathf.Clamp(gemsLerp + Time.deltaTime * Turbo, 0, 1f);
			lbLevelGems.text = string.Format("{0} <sprite=0>", Mathf.RoundToInt(GemsOnLevelCompleted * gemsLerp));
            MasterAudio.PlaySound("sfx-results-number-increase");
            yield return null;
        }
		
        _canAnimateLevelGems = true;

		float timeLerp = 0f;
        while (timeLerp < 1)
        {
            timeLerp = Mathf.Clamp(timeLerp + Time.deltaTime * Turbo, 0f, 1f);
            // Scales the seconds played; for example, 125 s shows as 2:05 when the lerp reaches 1.
            var t = TimeSpan.FromSeconds(Board.board.Statistics.TimePlaying * timeLerp);
			lbTime.text = string.Format("{0}:{1:D2}", t.Minutes, t.Seconds);
            MasterAudio.PlaySound("sfx-results-number-increase");
            yield return null;
        }

        yield return new WaitForSeconds(.3f / Turbo);

        float movementsLerp = 0;
		while (movementsLerp < 1)
		{
            movementsLerp = Mathf.Clamp(movementsLerp + Time.deltaTime * Turbo, 0, 1f);
			// On the final frame the exact count is shown instead of a rounded product.
			lbMovements.text = movementsLerp < 1 ? Mathf.RoundToInt(Board.board.Statistics.MovementsOnLevelCompleted * movementsLerp).ToString() : Board.board.Statistics.MovementsOnLevelCompleted.ToString();
            MasterAudio.PlaySound("sfx-results-number-increase");
            yield return null;
		}
        
		// Skipped when the level was not MovesLimited or when extra moves were bought, because
		// both rewards stay zero in those cases.
		if (RemainingMovesCoinReward > 0 || RemainingMovesGemReward > 0)
		{
			movementsLerp = 0;
			while (movementsLerp < 1)
			{
				movementsLerp = Mathf.Clamp(movementsLerp + Time.deltaTime * Turbo, 0, 1f);
				lbRemainingMovements.text = movementsLerp < 1 ? Mathf.RoundToInt(Board.board.Statistics.MovementsLeftOnLevelCompleted * movementsLerp).ToString() : Board.board.Statistics.MovementsLeftOnLevelCompleted.ToString();
                MasterAudio.PlaySound("sfx-results-number-increase");
                yield return null;
			}

			if (RemainingMovesCoinReward > 0)
			{
                MasterAudio.PlaySound("sfx-coins");
				// Coins fly from 100 units to the right of the remaining-moves label to the
				// total-coins label.
				CoinGemBonus.Spawn(RemainingMovesCoinReward, 0, GameUtils.Translate(lbRemainingMovements.transform.position, 100, 0, 0), lbTotalCoins.transform.position, true, true);
			}

			yield return new WaitForSeconds(0.5f);

			if (RemainingMovesGemReward > 0)
			{
                MasterAudio.PlaySound("sfx-gems");
                CoinGemBonus.Spawn(0, RemainingMovesGemReward, GameUtils.Translate(lbRemainingMovements.transform.position, 100, 0, 0), lbTotalGems.transform.position, true, true);
			}

			yield return new WaitForSeconds(1.5f);
		}

		if (RemainingTimeCoinReward > 0 || RemainingTimeGemReward > 0)
		{
			timeLerp = 0;
			while (timeLerp < 1)
			{
				timeLerp = Mathf.Clamp(timeLerp + Time.deltaTime * Turbo, 0, 1f);
				var t = TimeSpan.FromSeconds(Board.board.Statistics.TimeLeftOnLevelCompleted * timeLerp);
				lbRemainingTime.text = string.Format("{0}:{1:D2}", t.Minutes, t.Seconds);
                MasterAudio.PlaySound("sfx-results-number-increase");
                yield return null;
			}

			if (RemainingTimeCoinReward > 0)
			{
                MasterAudio.PlaySound("sfx-coins");
				CoinGemBonus.Spawn(RemainingTimeCoinReward, 0, GameUtils.Translate(lbRemainingTime.transform.position, 100, 0, 0), lbTotalCoins.transform.position, true, true);
			}

			yield return new WaitForSeconds(0.5f);

			if (RemainingTimeGemReward > 0)
			{
                MasterAudio.PlaySound("sfx-gems");
                CoinGemBonus.Spawn(0, RemainingTimeGemReward, GameUtils.Translate(lbRemainingTime.transform.position, 100, 0, 0), lbTotalGems.transform.position, true, true);
			}

            yield return new WaitForSeconds(1.5f);
		}

		float delay = .5f / Turbo;
		int objectiveIndex = 0;

		// Each objective with a positive Qtde fills the next slot with a growing delay. At Turbo
		// 1.4, three objectives appear at about 0.36, 0.57 and 0.79 s, leaving delay at 1.0 s.
		CheckObjective(ref objectiveIndex, ref delay, Board.board.Objectives.Token1);
		CheckObjective(ref objectiveIndex, ref delay, Board.board.Objectives.Token2);
		CheckObjective(ref objectiveIndex, ref delay, Board.board.Objectives.Token3);
		CheckObjective(ref objectiveIndex, ref delay, Board.board.Objectives.Token4);
		CheckObjective(ref objectiveIndex, ref delay, Board.board.Objectives.Token5);
		CheckObjective(ref objectiveIndex, ref delay, Board.board.Objectives.SpecialToken);
		CheckObjective(ref objectiveIndex, ref delay, Board.board.Objectives.SpecialToken2);
		CheckObjective(ref objectiveIndex, ref delay, Board.board.Objectives.Rock);
		CheckObjective(ref objectiveIndex, ref delay, Board.board.Objectives.Chain);
		CheckObjective(ref objectiveIndex, ref delay, Board.board.Objectives.Box);
		CheckObjective(ref objectiveIndex, ref delay, Board.board.Objectives.Bar);
		CheckObjective(ref objectiveIndex, ref delay, Board.board.Objectives.EarthGoldNugget);
		CheckObjective(ref objectiveIndex, ref delay, Board.board.Objectives.RollingRock);

		// Hide the remaining objectives
		for (; objectiveIndex < 4; objectiveIndex++) {
			// Slots past the last filled one are hidden, counting up to four slots.
			Objectives[objectiveIndex].Hide();
		}

		// Waits until the last objective has had time to start.
		yield return new WaitForSeconds(delay);

        if (RewardCoinGameMode > 0 || RewardGemGameMode > 0)
        {
            if (RewardCoinGameMode > 0)
            {
                MasterAudio.PlaySound("sfx-coins");
                CoinGemBonus.Spawn(RewardCoinGameMode, 0, GameUtils.Translate(lbTotalCoins.transform.position, 0, 50, 0), lbTotalCoins.transform.position, true, true);
                yield return new WaitForSeconds(0.5f);
            }

            if (RewardGemGameMode > 0)
            {
                MasterAudio.PlaySound("sfx-gems");
                CoinGemBonus.Spawn(0, RewardGemGameMode, GameUtils.Translate(lbTotalGems.transform.position, 0, 50, 0), lbTotalGems.transform.position, true, true);
                yield return new WaitForSeconds(0.5f);
            }
            yield return new WaitForSeconds(1.5f);
        }

        MasterAudio.PlaySound("sfx-levelcompleted-goals");
        yield return new WaitForSeconds(1.5f / Turbo);
		    
		// The XP bonus pops up only on a first completion, matching the XPToReceive increment in
		// UpdateLevelInfo.
		if (!ReplayingLevel)
        {
            MasterAudio.PlaySound("City Builder - MFX 3 Level Up");
			lbXPBonus.transform.DOScale(Vector3.one, 0.5f / Turbo).SetEase(Ease.OutBounce);
			yield return new WaitForSeconds(0.5f / Turbo);
		}

		// The continue button becomes usable only after the whole sequence has played.
		btContinue.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
		btContinue.GetComponent<Button>().interactable = true;
    }

	/// <summary>
	/// Works only on Board.board.Statistics and the save data. The order matters, because each
	/// bonus builds on Statistics.Coins and Statistics.Gems as raised by the step before it.
	/// </summary>
	void UpdateLevelInfo()
	{
		// Update level stars

		LevelInfo.SetStars(Board.board.Statistics.Stars, Main.main.player.SaveData.GameMode);

        // Update level statistics

        if ((LevelInfo.Movements <= 0) || (LevelInfo.Movements > Board.board.Statistics.MovementsOnLevelCompleted))
			LevelInfo.Movements = Board.board.Statistics.MovementsOnLevelCompleted;

		// Both stored bests keep the lower of the stored and new values, and a stored value of
		// zero or less counts as unset. For example, a stored 30 moves and a new 24 saves 24.
		if ((LevelInfo.Time <= 0) || (LevelInfo.Time > Board.board.Statistics.TimeOnLevelCompleted))
			LevelInfo.Time = Board.board.Statistics.TimeOnLevelCompleted;
                
		// Calculate corrections

		switch (Main.main.player.SaveData.GameType)
		{
            case GameType.MovesLimited:
                if (!Board.board.Statistics.BoughtExtraMoves)
                {
                    // Gives ten coins and one gem for each move left; for example, 7 moves left
                    // gives 70 coins and 7 gems. Buying extra moves cancels both.
                    RemainingMovesCoinReward = Board.board.Statistics.MovementsLeftOnLevelCompleted * 10;
                    RemainingMovesGemReward = Board.board.Statistics.MovementsLeftOnLevelCompleted;
                }
                break;

            case GameType.Timed:
                if (!Board.board.Statistics.BoughtExtraTime)
                {
                    // Gives one coin per second left and one gem per full ten seconds; for
                    // example, 45 s gives 45 coins and 4 gems.
                    RemainingTimeCoinReward = Board.board.Statistics.TimeLeftOnLevelCompleted;
                    RemainingTimeGemReward = Mathf.FloorToInt(Board.board.Statistics.TimeLeftOnLevelCompleted * .1f);
                }
                break;
		}


        // Coins and gems during the gameplay

        Board.board.Statistics.Coins += RemainingMovesCoinReward + RemainingTimeCoinReward + Board.board.Objectives.TotalCoinReward;
        // Objective coin rewards join the move or time coins here; objectives add no gems.
        Board.board.Statistics.Gems += RemainingMovesGemReward + RemainingTimeGemReward;

        // Game mode

        if (Main.main.player.SaveData.GameMode != GameMode.Normal)
        {
            // The mode bonus is a share of the totals already raised above. For example, 200 coins
            // and a BonusMultiplier of 0.5 give 100 more.
            RewardCoinGameMode = Mathf.RoundToInt(Board.board.Statistics.Coins * Main.main.player.SaveData.BonusMultiplier);
            RewardGemGameMode = Mathf.RoundToInt(Board.board.Statistics.Gems * Main.main.player.SaveData.BonusMultiplier);
        }

        Board.board.Statistics.Coins += RewardCoinGameMode;
        Board.board.Statistics.Gems += RewardGemGameMode;

        // Apply bonus

        Main.main.player.SaveData.Coin += Mathf.RoundToInt(Board.board.Statistics.Coins - CoinsOnLevelCompleted);
        // Only the growth since the snapshot in DoTheMagic is added to the saved balance; for
        // example, a snapshot of 150 and a final total of 320 credit 170.
        Main.main.player.SaveData.Gem += Mathf.RoundToInt(Board.board.Statistics.Gems - GemsOnLevelCompleted);

        // Improve XP bonus

        if (!LevelInfo.Completed)
            Main.main.player.SaveData.XPToReceive++;

        // Update level info and save data

        LevelInfo.SetCompleted(Board.board.Statistics.Stars, Board.board.Statistics.MovementsOnLevelCompleted, Board.board.Statistics.TimeOnLevelCompleted, Board.board.Statistics.Coins, Board.board.Statistics.Gems, Main.main.player.SaveData.GameMode);
        // SetCompleted records this level's stats before NextLevel runs, and Main.main.Save then
        // persists both.
        Main.main.player.NextLevel();

        // Persist

        Main.main.Save();
    }

    /// <summary>
    /// Bounces the star in, then loops a slight squash and a 3-unit bob up and down without end.
    /// </summary>
    public void ShowStar(RectTransform star, float delay, string sfx)
    {
        star.gameObject.SetActive(true);
        star.transform.localScale = Vector3.zero;
        star.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce).SetDelay(delay).OnStart(()=> {
            MasterAudio.PlaySound(sfx);
        }).OnComplete(()=>{
            star.transform.DOScale(new Vector3(1, .9f, 1), .5f).SetEase(Ease.InBack).SetLoops(-1, LoopType.Yoyo);
            star.transform.DOLocalMoveY(3, .5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).SetRelative(true);
        });
        MasterAudio.PlaySound(sfx);
    }

    /// <summary>
    /// Advances objectiveIndex and delay through ref, so each shown objective takes the next slot
    /// and starts later. The first one shown uses a different sound.
    /// </summary>
    private void CheckObjective(ref int objectiveIndex, ref float delay, BoardObjective objective)
    {
		if (objective.Qtde <= 0)
			return;
		
        Objectives[objectiveIndex].Show(objective.LevelObjective.ObjectiveSprite.sprite, delay, objective.Qtde, objective.ObjectiveCoinValue(), objectiveIndex == 0 ? "sfx-leveldefeated-goals" : "sfx-goal_reached");

        delay += 0.3f / Turbo;
        objectiveIndex++;
    }

    /// <summary>
    /// Any held key sets Turbo to 5. Count-ups and Turbo-scaled waits read the new value from then
    /// on.
    /// </summary>
    void Update()
    {
        if (Input.anyKey)
            Turbo = 5;
    }

    /// <summary>
    /// Set by DoTheMagic to release the total gem and coin count-ups in AnimateLevelCoinsGens.
    /// </summary>
    bool _canAnimateLevelGems = false;
    bool _canAnimateLevelCoins = false;
}
