/*
 * Serializable minimum, maximum and average values for time, moves, coins and gems.
 */
using System;

[Serializable]
public class Average
{
    public float MinTime, MaxTime, AvgTime, MinMoves, MaxMoves, AvgMoves, MinCoins, MaxCoins, AvgCoins, MinGems, MaxGems, AvgGems;
    public Average() { }

}
