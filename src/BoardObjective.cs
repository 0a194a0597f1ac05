/*
 * Describes one level goal: a saved target count and sprite id, plus runtime progress and a
 * per-unit coin value that are not serialized.
 */
using System;
using UnityEngine;

[Serializable]
public class BoardObjective {
    [Header("Save")]
    public int Qtde;
    public string spriteId = "";

    [NonSerialized, Header("Runtime")]
    public LevelObjective LevelObjective;
    [NonSerialized]
    public int QtdeCompleted;
    [NonSerialized]
    public int CoinValue;
    [NonSerialized]
    public Sprite CurrentSprite;

    public BoardObjective(int objectiveCoin) {
        CoinValue = objectiveCoin;
    }

    public Sprite GetSprite() {
        // Fetches the sprite again when nothing is cached or when the sprite id has changed since
        // the last lookup.
        if (CurrentSprite == null || CurrentSprite.name != spriteId) {
            CurrentSprite = Board.board.getTokenSprite(spriteId);
        }

        return CurrentSprite;
    }

    public void Clear() {
        spriteId = "";
        Qtde = 0;
        QtdeCompleted = 0;
    }

    public bool ExistsAndNotCompleted() {
        // An objective with no LevelObjective or with a target of zero counts as absent.
        return LevelObjective && Qtde > 0 && QtdeCompleted < Qtde;
    }

    public bool Completed() {
        // Absent objectives count as completed, so they never block the level.
        return !LevelObjective || QtdeCompleted >= Qtde;
    }

    public int ObjectiveCoinValue() {
        // Example: 5 required at 2 coins each gives 10.
        return Qtde * CoinValue;
    }
}
