/*
 * Sends one finished level's results to the remote log as a form post and reports the outcome in
 * the console. Instance creates the single logger lazily on first access. Log is a coroutine, so
 * the caller must start it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class MySqlLog
{
    public static MySqlLog _instance;

    public static MySqlLog Instance
    {
        get { return _instance ?? (_instance = new MySqlLog()); }
    }

    public IEnumerator Log(Board board)
    {
        var form = new WWWForm();
        form.AddField("operation", "savelog");
        form.AddField("game", "1");
        form.AddField("gameversion", Main.main.Config.GameVersion.GameVersionAsText);
        form.AddField("username", Main.main.player.Name);
        form.AddField("level", board.Info.Level);
        // Time played is truncated to whole seconds, e.g. 83.7 becomes 83.
        form.AddField("time", (int)board.Statistics.TimePlaying);
        form.AddField("movements", board.Statistics.MovementsOnLevelCompleted);
        form.AddField("movementsleft", board.Statistics.MovementsLeftOnLevelCompleted);
        form.AddField("coins", board.Statistics.Coins);
        form.AddField("gems", board.Statistics.Gems);
        // Booleans go out as their ToString text, True or False.
        form.AddField("moveslimited", (Main.main.player.SaveData.GameType == GameType.MovesLimited).ToString());
        form.AddField("timed", (Main.main.player.SaveData.GameType == GameType.Timed).ToString());
        form.AddField("remainingtime", board.Statistics.TimeLeftOnLevelCompleted);
        form.AddField("gamemode", Main.main.player.SaveData.GameMode.ToString());

        // Read from the static Board.board, not from the board argument.
        form.AddField("skipped", Board.board.Statistics.Skipped.ToString());

        using UnityWebRequest webRequest = UnityWebRequest.Post("http://sqlconnect.garritix.com/mydowntown/log.php", form);

        yield return webRequest.SendWebRequest();

        // Only a body of exactly 0 counts as success, even when the HTTP status is fine.
        if (webRequest.isNetworkError || webRequest.isHttpError || !webRequest.downloadHandler.text.Equals("0"))
        {
            Debug.Log("Error saving Log : " + webRequest.error + " - " + webRequest.downloadHandler.text);
        }
        else
        {
            Debug.Log("Log Saved! " + webRequest.downloadHandler.text);
        }
    }
}
