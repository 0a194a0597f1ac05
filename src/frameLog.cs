/*
 * Editor panel that runs whenever a level loads or the panel is enabled, and posts two form
 * requests to a log server. One request fetches individual play records, which GameLogs renders as
 * the list; the other fetches aggregate minimum, maximum and average values, which go into labels.
 * From the averages the panel derives recommended move and time limits, equal to the average plus
 * PorcentRecommended percent, and compares them with the current limits. The difficulty toggles
 * choose both which game modes the server is asked for and which fields MovesLimit and TimeLimit
 * read and write on the loaded board's Info. Buttons and keys then apply, scale or copy those
 * limits and save them through BoardEditor.
 */
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;


public class frameLog : MonoBehaviour
{
    [Header("Editor")] public TextMeshProUGUI labelLogs;
    public Toggle cbCasual;
    public Toggle cbAdvanced;
    public Toggle cbAllGameMode;
    public Toggle cbExpert;

    public TextMeshProUGUI labelMinMoves;
    public TextMeshProUGUI labelMaxMoves;
    public TextMeshProUGUI labelAvgMoves;
    public TextMeshProUGUI labelMinTime;
    public TextMeshProUGUI labelMaxTime;
    public TextMeshProUGUI labelAvgTime;
    public TextMeshProUGUI labelMinRewards;
    public TextMeshProUGUI labelMaxRewards;
    public TextMeshProUGUI labelAvgRewards;

    public TextMeshProUGUI labelPorcent;
    public TextMeshProUGUI labelCurrent;
    public TextMeshProUGUI labelRecommended;

    public TextMeshProUGUI labelLoading;
    public CanvasGroup LogValues;
    public RectTransform LogLoading;

    /// <summary>
    /// Both objects are replaced with new instances on each successful response and read by the
    /// label code that follows.
    /// </summary>
    [Header("Runtime")] public GameLogs GameLogs;
    public Average Average;


    /// <summary>
    /// Percentage added on top of the averages to form the recommendation; Plus and Minus change it
    /// by one per call.
    /// </summary>
    public int PorcentRecommended = 20;
    private float recommendedMoves;
    private float recommendedTime;
    /// <summary>
    /// Assigned in Awake; GameLogs reads the current limits through this instance.
    /// </summary>
    public static frameLog instance;

    private void Awake()
    {
        // Board.board must already exist when this panel wakes. OnDestroy removes the same
        // handler.
        Board.board.OnLoadLevel += LoadLogs;
        instance = this;
    }

    private void OnDestroy()
    {
        Board.board.OnLoadLevel -= LoadLogs;
    }

    public void LoadLogs()
    {
        // Stops the coroutines still running for an earlier load, so their late replies can't
        // overwrite the labels of the new level.
        StopAllCoroutines();
        StartCoroutine(LoadLog(Board.board));
        StartCoroutine(LoadAverage(Board.board));
        // The loading view stays up until LoadLog fades the values in; LoadAverage does not change
        // it.
        LogLoading.gameObject.SetActive(true);
        LogValues.gameObject.SetActive(false);
        labelLoading.text = string.Format("Level <color=yellow>{0}<br>Loading Logs...", Board.board.Info.Level);
    }


    private void OnEnable()
    {
        LoadLogs();
    }

    public IEnumerator LoadLog(Board board)
    {
        // Each game-mode field carries the mode name when its toggle is on and an empty value
        // otherwise. The same fields are sent by LoadAverage, so both requests cover the same
        // modes.
        WWWForm postData = new WWWForm();
        postData.AddField("operation", "select");
        postData.AddField("game", "1");
        postData.AddField("level", board.Info.Level);
        postData.AddField("gamemode1", cbCasual.isOn ? "Casual" : "");
        postData.AddField("gamemode2", cbExpert.isOn ? "Expert" : "");
        postData.AddField("gamemode3", cbAdvanced.isOn ? "Advanced" : "");
        using UnityWebRequest www =
            UnityWebRequest.Post("http://logs.example/game/log.php", postData);
        yield return www.SendWebRequest();

        // After an error the code still falls through to the fade-in below, so the message becomes
        // visible.
        if (www.isNetworkError || www.isHttpError)
        {
            labelLogs.text = "Error loading Log : " + www.error + " - " + www.downloadHandler.text;
        }
        else
        {
            try
            {
                labelLogs.text = DecodeJson(www.downloadHandler.text);
                
                
            }
            catch (Exception e)
            {
                labelLogs.text = www.downloadHandler.text ;
                // Shows the raw response and then rethrows. The rethrow ends the coroutine, so the
                // fade-in below does not run.
                throw;
            }
        }

        LogValues.gameObject.SetActive(true);
        LogValues.alpha = 0;
        // Fades from transparent to opaque over half a second and hides the loading view only when
        // the fade completes.
        LogValues.DOFade(1, 0.5f).OnComplete(() => { LogLoading.gameObject.SetActive(false); });
    }

    private string DecodeJson(string jsonText)
    {
        // JsonUtility cannot parse a top-level array. Stripping the first and last characters and
        // wrapping the rest as GameLogsList gives an object it can read; for example, [{a},{b}]
        // becomes {"GameLogsList":[{a},{b}]}.
        string json = "{\"GameLogsList\":[" +
                      jsonText.Substring(1, jsonText.Length - 2) +
                      "]}";
        Debug.Log(json);
        GameLogs = new GameLogs();
        JsonUtility.FromJsonOverwrite(json, GameLogs);

        // Sorts the records by version text in descending order before rendering.
        GameLogs.GameLogsList = GameLogs.GameLogsList.OrderByDescending(t => t.gameversion).ToList();

        return GameLogs.ToText();
    }


    public IEnumerator LoadAverage(Board board)
    {
        WWWForm postData = new WWWForm();
        postData.AddField("operation", "average");
        postData.AddField("game", "1");
        postData.AddField("level", board.Info.Level);
        
        postData.AddField("gamemode1", cbCasual.isOn ? "Casual" : "");
        postData.AddField("gamemode2", cbExpert.isOn ? "Expert" : "");
        postData.AddField("gamemode3", cbAdvanced.isOn ? "Advanced" : "");
        
        using UnityWebRequest www =
            UnityWebRequest.Post("http://logs.example/game/log.php", postData);
        yield return www.SendWebRequest();

        // Errors go to the same list label as LoadLog's, replacing whatever text it holds.
        if (www.isNetworkError || www.isHttpError)
        {
            labelLogs.text = "Error loading Log : " + www.error + " - " + www.downloadHandler.text;
        }
        else
        {
            try
            {
                // Fills Average before the labels below read it. Every value is rounded to a whole
                // number for display.
                DecodeJsonAverage(www.downloadHandler.text);


                labelMinMoves.text = Mathf.RoundToInt(Average.MinMoves).ToString();
                labelMaxMoves.text = Mathf.RoundToInt(Average.MaxMoves).ToString();
                labelAvgMoves.text = Mathf.RoundToInt(Average.AvgMoves).ToString();


                // Each time label shows raw seconds followed by the GameUtils formatted form of
                // the same value.
                labelMinTime.text = string.Format("{0}sec. {1}", Mathf.RoundToInt(Average.MinTime),
                    GameUtils.SecondsToTimeTextWithOutLabels(Mathf.RoundToInt(Average.MinTime)));
                labelMaxTime.text = string.Format("{0}sec. {1}", Mathf.RoundToInt(Average.MaxTime),
                    GameUtils.SecondsToTimeTextWithOutLabels(Mathf.RoundToInt(Average.MaxTime)));
                labelAvgTime.text = string.Format("{0}sec. {1}", Mathf.RoundToInt(Average.AvgTime),
                    GameUtils.SecondsToTimeTextWithOutLabels(Mathf.RoundToInt(Average.AvgTime)));


                // Coins use sprite index 1 and gems use sprite index 0 of the label's sprite
                // asset.
                labelMinRewards.text = string.Format("{0}<sprite=1> {1}<sprite=0>", Mathf.RoundToInt(Average.MinCoins),
                    Mathf.RoundToInt(Average.MinGems));
                labelMaxRewards.text = string.Format("{0}<sprite=1> {1}<sprite=0>", Mathf.RoundToInt(Average.MaxCoins),
                    Mathf.RoundToInt(Average.MaxGems));
                labelAvgRewards.text = string.Format("{0}<sprite=1> {1}<sprite=0>", Mathf.RoundToInt(Average.AvgCoins),
                    Mathf.RoundToInt(Average.AvgGems));


                ShowRecoomendedValues();
            }
            catch (Exception e)
            {
                labelLogs.text += www.downloadHandler.text;
                throw;
            }
        }
    }

    private void DecodeJsonAverage(string jsonText)
    {
        // Strips the first and last characters, so a reply such as [{...}] holding one object
        // parses as that object.
        string json = jsonText.Substring(1, jsonText.Length - 2);
        Debug.Log(json);
        Average = new Average();
        JsonUtility.FromJsonOverwrite(json, Average);
    }

    public void ShowRecoomendedValues()
    {
        // For example, an average of 40 moves at 20 percent gives 40 + 8 = 48. The same scaling
        // applies to time.
        recommendedMoves = Average.AvgMoves + (Average.AvgMoves * (PorcentRecommended / 100f));
        recommendedTime = Average.AvgTime + (Average.AvgTime * (PorcentRecommended / 100f));

        // The delta is the current limit minus the recommendation. For example, a current limit of
        // 45 against 48 gives -3, shown in green; zero or a positive delta is shown in pink with a
        // plus sign.
        int deltaMoves = MovesLimit - Mathf.RoundToInt(recommendedMoves);
        int deltaTime = TimeLimit - Mathf.RoundToInt(recommendedTime);

        labelPorcent.text = string.Format("Avg +{0}%", PorcentRecommended);
        labelCurrent.text = string.Format("{0} Moves<br>{1} secs<br>{2}", MovesLimit, TimeLimit,
            GameUtils.SecondsToTimeTextWithOutLabels(TimeLimit));
        labelRecommended.text = string.Format("{0} ({1}{2}</color>)<br>{3} ({4}{5}</color>)<br>{6} ({7}{8}</color>)",
            Mathf.RoundToInt(recommendedMoves), TagColor(deltaMoves), deltaMoves,
            Mathf.RoundToInt(recommendedTime), TagColor(deltaTime), deltaTime,
            GameUtils.SecondsToTimeTextWithOutLabels(Mathf.RoundToInt(recommendedTime)), 
            TagColor(deltaTime), GameUtils.SecondsToTimeTextWithOutLabels(deltaTime));
    }

    private string TagColor(int value)
    {
        if (value < 0)
        {
            return "<color=green>";
        }

        return "<color=#ffaaaa>+";
    }

    public void Plus()
    {
        PorcentRecommended++;
        ShowRecoomendedValues();
    }

    public void Minus()
    {
        PorcentRecommended--;
        ShowRecoomendedValues();
    }

    public void UpdateRecommended()
    {
        // Writes through the setters, so every difficulty whose toggle is on receives the value.
        // It then saves and redraws the comparison.
        MovesLimit = Mathf.RoundToInt(recommendedMoves);
        TimeLimit = Mathf.RoundToInt(recommendedTime);
        BoardEditor.instance.Save();
        ShowRecoomendedValues();
    }

    public void Plus10()
    {
        // Each call scales by ten percent and rounds. For example, 48 becomes 53 here, and Minus10
        // turns 48 into 43.
        MovesLimit = Mathf.RoundToInt(MovesLimit * 1.1f);
        TimeLimit = Mathf.RoundToInt(TimeLimit * 1.1f);
        
        BoardEditor.instance.Save();
        ShowRecoomendedValues();
    }
    public void Minus10()
    {
	    MovesLimit = Mathf.RoundToInt(MovesLimit * 0.9f);
	    TimeLimit = Mathf.RoundToInt(TimeLimit * 0.9f);

	    BoardEditor.instance.Save();
	    ShowRecoomendedValues();
    }
    private void Update()
    {
        // While C is held, the casual limits are copied into the expert and advanced fields every
        // frame. Nothing is saved at this step.
        if (Input.GetKey(KeyCode.C))
        {
            Board.board.Info.MovementsLimitExpert = Board.board.Info.MovementsLimit;
            Board.board.Info.MovementsLimitAdvanced = Board.board.Info.MovementsLimit;
            
            Board.board.Info.TimeLimitExpert = Board.board.Info.TimeLimit;
            Board.board.Info.TimeLimitAdvanced = Board.board.Info.TimeLimit;
        }
        // While U is held, the recommendation is applied, and then Plus10 repeats until time
        // reaches 180 seconds or stops growing. For example, a limit of 4 rounds back to 4 after
        // scaling, which ends the loop. Each step saves.
        if (Input.GetKey(KeyCode.U))
        {
            UpdateRecommended();
            int previousTime = -1;
            while (TimeLimit<180 && TimeLimit > previousTime)
            {
                previousTime = TimeLimit;
                Plus10();
            }
        }
            
    }

    /// <summary>
    /// The getter reads one field, checking casual first, then expert, and falling back to advanced
    /// when neither toggle is on. The setter writes every field whose toggle is on, so several
    /// modes can change at once.
    /// </summary>
    public int MovesLimit
    {
        get
        {
            if (cbCasual.isOn)
            {
                return Board.board.Info.MovementsLimit;
            }

            if (cbExpert.isOn)
            {
                return Board.board.Info.MovementsLimitExpert;
            }

            return Board.board.Info.MovementsLimitAdvanced;
        }
        set
        {
            
            
            if (cbCasual.isOn)
            {
                Board.board.Info.MovementsLimit = value;
            }

            if (cbExpert.isOn)
            {
                Board.board.Info.MovementsLimitExpert = value;
            }

            if (cbAdvanced.isOn)
            {
                Board.board.Info.MovementsLimitAdvanced = value;
            }
        }
    }
    /// <summary>
    /// Uses the same toggle rules as MovesLimit, applied to the time fields in seconds.
    /// </summary>
    public int TimeLimit
    {
        get
        {
            if (cbCasual.isOn)
            {
                return Board.board.Info.TimeLimit;
            }

            if (cbExpert.isOn)
            {
                return Board.board.Info.TimeLimitExpert;
            }

            return Board.board.Info.TimeLimitAdvanced;
        }
        set
        {
            if (cbCasual.isOn)
            {
                Board.board.Info.TimeLimit = value;
            }

            if (cbExpert.isOn)
            {
                Board.board.Info.TimeLimitExpert = value;
            }

            if (cbAdvanced.isOn)
            {
                Board.board.Info.TimeLimitAdvanced = value;
            }
        }
     
    }
}
