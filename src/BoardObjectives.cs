/*
 * Holds one BoardObjective per goal kind, each with a fixed per-unit coin value. It sums their
 * coin reward and reports the level's goals as met only when every objective is either completed
 * or absent. The constructor creates all eighteen objectives, so none is null. Start restores the
 * coin values, which BoardObjective marks NonSerialized and therefore are not kept in saved data.
 */
using System;
using UnityEngine;

[Serializable]
public class BoardObjectives {
    public BoardObjective SpecialToken;
    public BoardObjective Brick;
    public BoardObjective RollingRock;
    public BoardObjective Sign;
    public BoardObjective SpecialToken2;
    public BoardObjective Grass;
    public BoardObjective Token1;
    public BoardObjective Token2;
    public BoardObjective Token3;
    public BoardObjective Token4;
    public BoardObjective Token5;
    public BoardObjective Box;
    public BoardObjective Earth;
    public BoardObjective EarthGoldNugget;
    public BoardObjective Chain;
    public BoardObjective Bar;
    public BoardObjective Rock;
    public BoardObjective Smoke;

    public BoardObjectives() {
        // The values passed here are coins per completed unit of each objective.
        Token1 = new BoardObjective(1);
        Token2 = new BoardObjective(1);
        Token3 = new BoardObjective(1);
        Token4 = new BoardObjective(1);
        Token5 = new BoardObjective(1);
        SpecialToken = new BoardObjective(2);
        Brick = new BoardObjective(2);
        RollingRock = new BoardObjective(1);
        Sign = new BoardObjective(1);
        SpecialToken2 = new BoardObjective(2);
        Grass = new BoardObjective(1);
        Box = new BoardObjective(1);
        Earth = new BoardObjective(1);
        EarthGoldNugget = new BoardObjective(1);
        Chain = new BoardObjective(1);
        Bar = new BoardObjective(1);
        Rock = new BoardObjective(1);
        Smoke = new BoardObjective(1);
    }

    /// <summary>
    /// Sums Qtde times CoinValue over the listed objectives: if Token1 needs 10 and SpecialToken
    /// needs 3, the reward is 10 + 6 = 16.
    /// </summary>
    public int TotalCoinReward => Token1.ObjectiveCoinValue() + Token2.ObjectiveCoinValue() + Token3.ObjectiveCoinValue() + Token4.ObjectiveCoinValue() + Token5.ObjectiveCoinValue() +
            SpecialToken.ObjectiveCoinValue() + SpecialToken2.ObjectiveCoinValue() + Brick.ObjectiveCoinValue() + Sign.ObjectiveCoinValue() + RollingRock.ObjectiveCoinValue() +
            Box.ObjectiveCoinValue() + EarthGoldNugget.ObjectiveCoinValue() + Earth.ObjectiveCoinValue() + Chain.ObjectiveCoinValue() +
            Bar.ObjectiveCoinValue() + Rock.ObjectiveCoinValue() + Grass.ObjectiveCoinValue() + Smoke.ObjectiveCoinValue();

    /// <summary>
    /// Reassigns the per-unit coin values that TotalCoinReward multiplies by.
    /// </summary>
    public void Start() {
        Token1.CoinValue = 1;
        Token2.CoinValue = 1;
        Token3.CoinValue = 1;
        Token4.CoinValue = 1;
        Token5.CoinValue = 1;
        SpecialToken.CoinValue = 2;
        SpecialToken2.CoinValue = 2;
        Brick.CoinValue = 2;
        Sign.CoinValue = 1;
        RollingRock.CoinValue = 1;
        Box.CoinValue = 1;
        EarthGoldNugget.CoinValue = 1;
        Earth.CoinValue = 1;
        Chain.CoinValue = 1;
        Bar.CoinValue = 1;
        Rock.CoinValue = 1;
        Grass.CoinValue = 1;
        Smoke.CoinValue = 1;
    }

    public void Clear() { }

    public bool Completed() {
        // Stops at the first objective still open. Absent objectives return true, so a level with
        // no goals set counts as complete.
        return SpecialToken.Completed() && Brick.Completed() && Sign.Completed() && RollingRock.Completed() && SpecialToken2.Completed() && Grass.Completed() &&
                Token1.Completed() && Token2.Completed() && Token3.Completed() && Token4.Completed() && Token5.Completed() && Box.Completed() &&
                Chain.Completed() && Rock.Completed() && Smoke.Completed() && Bar.Completed() && Earth.Completed() && EarthGoldNugget.Completed();
    }
}
