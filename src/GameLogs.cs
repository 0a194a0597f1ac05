/*
 * Holds the play records parsed from the server and turns them into fixed-width rich-text rows for
 * a TextMeshPro label. ToText walks the list and rates each record with stars against the limits
 * the editor panel shows at that moment. It pads every column so the rows line up under a
 * monospace tag. The string overload of FormatString also turns the flags "True" and "False" into
 * a mark or a blank, and colours two difficulty names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameLogs
{
    /// <summary>
    /// JsonUtility fills this through FromJsonOverwrite, so the field name must match the key that
    /// frameLog wraps around the server's array.
    /// </summary>
    public List<GameLog> GameLogsList = new List<GameLog>();

    public string Titles()
    {
        return string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}\n",
            FormatString("Stars", 10),
            FormatString("Version",10),
            FormatString("User",10), 
            FormatString("Game Mode",10),
            FormatString("Limited Moves",10),
            FormatString("Timed",10), 
            FormatString("Time",10),
            FormatString("Remaining Time",10),
            FormatString("Moves",10), 
            FormatString("Moves Left",10),
            FormatString("Coins",10),
            FormatString("Gems",10));
    }

    public string ToText()
    {
        // The monospace tag gives every character the same width, so padded columns align. The
        // version and user columns switch to a smaller size and narrower spacing, then switch
        // back.
        string log = "<mspace=2.5em>";
        foreach (GameLog gameLog in GameLogsList)
        {
            
            log += string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}\n",
                CalculateStar(gameLog.moveslimited, gameLog.movements, gameLog.time) + "   ",
                "<size=14><mspace=2.2em>"+FormatString(gameLog.gameversion.Replace(" Bet", ""), 8) + "</size><mspace=2.5em>",
                "<size=14><mspace=2.2em>"+FormatString(gameLog.username, 15) + "</size><mspace=2.5em>",
                FormatString(gameLog.gamemode, 10),
                FormatString(gameLog.moveslimited, 10),
                FormatString(gameLog.timed,10),
                "<color=green>"+FormatTime(gameLog.time) + "</color>",
                FormatTime(gameLog.remainingtime > 0 ? gameLog.remainingtime : 0),
                "<color=green>"+FormatString(gameLog.movements, 8)+"</color>",
                FormatString(gameLog.movementsleft,8),
                FormatString(gameLog.coins,10),
                FormatString(gameLog.gems > 0 ? gameLog.gems : 0, 10)
                );
        }

        return log;
    }

    /// <summary>
    /// Reads the limits through frameLog.instance, so the rating depends on which difficulty
    /// toggles are on when ToText runs. Records flagged as move-limited compare moves, and all
    /// others compare seconds. A value at or below the limit times StarPercent3 gives 3, at or
    /// below the limit times StarPercent2 gives 2, and anything else gives 1.
    /// </summary>
    private string CalculateStar(string gameLogMoveslimited, int gameLogMovements, int gameLogTime)
    {
        if (gameLogMoveslimited == "True")
        {
            if (gameLogMovements <= frameLog.instance.MovesLimit * GameUtils.StarPercent3)
            {
                return "<color=green>3</color>";
            }

            if (gameLogMovements <= frameLog.instance.MovesLimit * GameUtils.StarPercent2)
            {
                return "<color=yellow>2</color>";
            }

            return "1";
        }

        if (gameLogTime <= frameLog.instance.TimeLimit * GameUtils.StarPercent3)
        {
            return "<color=green>3</color>";
        }

        if (gameLogTime <= frameLog.instance.TimeLimit * GameUtils.StarPercent2)
        {
            return "<color=yellow>2</color>";
        }

        return "1";
    }

    public string FormatTime(int time)
    {
        return GameUtils.SecondsToTimeTextWithOutLabels(time).PadRight(10);
    }

    public string FormatString(int text, int size = 10)
    {
        string t = text.ToString();
        t = t.PadRight(size);
        // PadRight never shortens a string, so longer numbers are cut here. For example, 12345
        // with size 3 becomes 123.
        if (t.Length > size) t = t.Substring(0, size);
        return t;
    }

    public string FormatString(string text, int size = 10)
    {
        // Boolean flags arrive as the text "True" or "False" and become a seven-character mark or
        // blank, whatever size is passed.
        if (text == "True")
        {
            return "   X   ";
        }

        if (text == "False")
        {
            return "       ";
        }

        if (text == "Advanced")
        {
            // Colour tags take no visible width, so the padding counts only the name.
            return "<color=green>" + text.PadRight(size) + "</color>";
        }
        
        if (text == "Expert")
        {
            return "<color=red>" + text.PadRight(size) + "</color>";
        }
        
        if (text.Length > size)
            text = text.Substring(0, size);

        return text.PadRight(size);
    }
}
