/*
 * Holds per-level play counters, shared through Board.board.Statistics and read and written by the
 * HUD and board code. It also builds a one-line comma-separated export of the level result.
 */
using System;
using UnityEngine;

[Serializable]
public class BoardStatistics {
    public int Box;
    public int Grass;
    public int Ice;
    public int Matchs;
    public int Tokens;
    public int Movements;
    public int Shuffle;
    public float TimePlaying;
    public bool BoughtExtraMoves;
    public bool BoughtExtraTime;
    public bool Skipped;
    public Boolean QuebrouBigRock;
    /// <summary>
    /// Grows by the frame time on each Update call.
    /// </summary>
    private float LastBonusPowerUpTickCount;
    public int Stars;
    public int Gems;
    public int Coins;
    [Header("On Level Completed")]
    public int MovementsLeftOnLevelCompleted;
    public int MovementsOnLevelCompleted;
    public int TimeLeftOnLevelCompleted;
    public int TimeOnLevelCompleted;
    public float BonusMultiplier = 1f;

    public void Update() {
        LastBonusPowerUpTickCount += Time.deltaTime;
    }

    /// <summary>
    /// Joins two format strings into twelve fields. The first ends with a comma so the halves meet,
    /// booleans print as True or False, and TimePlaying is truncated, so 75.9 s writes 75.
    /// </summary>
    public string ToExcel() {
        return string.Format("{0},{1},{2},{3},{4},{5},",
            Main.main.Config.GameVersion.GameVersionAsText,
            Main.main.player.Name,
            Board.board.Info.Level,
            (int)TimePlaying,
            MovementsOnLevelCompleted,
            MovementsLeftOnLevelCompleted)
        + string.Format("{0},{1},{2},{3},{4},{5}", Coins,
            Gems,
            Main.main.player.SaveData.GameType == GameType.MovesLimited,
            Main.main.player.SaveData.GameType == GameType.Timed,
            Board.board.Statistics.TimeLeftOnLevelCompleted,
            Main.main.player.SaveData.GameMode.ToString());
    }

    /// <summary>
    /// Each call raises the multiplier by one (1 to 2 to 3) and restarts the board's multiplier
    /// tick count.
    /// </summary>
    public void AddBonusMultiplier() {
        BonusMultiplier++;
        Board.board.BonusMultiplierTickCount = 0;
    }
}
