/*
 * Serializable record of one played level: version, user, level, mode flags, timings, moves and
 * currency counts.
 */
using System;

[Serializable]
public class GameLog
{
    public string gameversion;
    public string username;
    public int level;
    public string gamemode, moveslimited, timed;
    public int time, remainingtime;
    public int movements, movementsleft, coins, gems;
    public string skipped;

    public GameLog() { }
}
