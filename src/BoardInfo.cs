/*
 * Holds the serializable layout and limits of one level: its token pool, grid size and offsets,
 * per-item totals, and move and time limits for three tiers. The defaults apply when the level
 * data does not set them.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BoardInfo {
    public List<string> AvailableTokens;
    public int Offsetx;
    public int Offsety;
    public int TabHeight;
    public int TabWidth;
    public int TotalColunas;
    public int TotalLinhas;
    public int TotalMovimentos;
    public int TotalSpecialToken;
    public int TotalBrick;
    public int TotalRollingRock;
    public int TotalSign;
    public int TotalCone;
    public int TotalSpecialToken2;
    public int TotalEarth;
    public int TotalEarthGoldNugget;
    public int TotalBar;
    public int TotalBox;
    public int TotalSmoke;
    public int TotalIce;
    public int TotalSnowFlake;
    public int TotalBigRock;
    public int TotalRock;
    public int TotalObjectivesNoLevelItem;
    public int Background = 1;
    /// <summary>
    /// Stays at -1 until level data sets it.
    /// </summary>
    public int Level = -1;
    public int MovementsLimit = 100;
    /// <summary>
    /// Time limits are in seconds, so the two-minute default is 120.
    /// </summary>
    public int TimeLimit = (int)TimeSpan.FromMinutes(2).TotalSeconds;
    public int MovementsLimitAdvanced = 100;
    public int TimeLimitAdvanced = (int)TimeSpan.FromMinutes(2).TotalSeconds;
    public int MovementsLimitExpert = 100;
    public int TimeLimitExpert = (int)TimeSpan.FromMinutes(2).TotalSeconds;
    public int LevelGold = 250;
    public bool AutoCalculateScore = true;
    public bool AutoCalculateScoreTime = true;
}
