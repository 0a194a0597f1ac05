/*
 * Runs an in-scene level editor: each frame it reads keyboard and mouse input, applies the
 * selected paint operation to the tab under the cursor, and keeps the level's counters and labels
 * in step with the board. ActiveOperation (set by SetEditorOperation), BoardTab.TabFocused and
 * LastTabEdited together make a held mouse button change each tab only once. Level data lives on
 * Board.board.Info; saving, loading and level stepping go through BoardSaveLoad, and PlayerPrefs
 * keep the last level and the Premium choice between sessions. The Premium flag picks the grid
 * size, board offset and play scene, and Awake creates one save folder per level set.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using I2.TextAnimation;


/// <summary>
/// Scene-wide editor component; the static instance lets other objects reach the same editor, for
/// example to refresh the objectives.
/// </summary>
public class BoardEditor : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is ready before any Start that reads it; methods below check it
    /// before calling UpdateBoardObjectives.
    /// </summary>
    public static BoardEditor instance; // singleton
    /// <summary>
    /// Becomes true only at the end of Start, after the initial toggles are read and any last level
    /// is loaded, so other code can tell when the editor has finished starting up.
    /// </summary>
    public static bool Running = false;

    public Board       Board;
    /// <summary>
    /// Set by SetEditorOperation and cleared at the end of every Update, so the click that picks a
    /// tool is not also painted onto the board that frame.
    /// </summary>
    public bool        IgnoreClick = false;
    public Dialog      formLoad;
    public Dialog      formSave;
    public frameLog    frameLog;
    public TextMeshProUGUI     labelMovimentsLimitValue;
    public TextMeshProUGUI     labelTimeLimitValue;
    /// <summary>
    /// While true, Update reads typed digits into the time limit and makes the time label blink.
    /// </summary>
    public bool                EditingTime             = false;    
    /// <summary>
    /// Digits typed so far during time entry, kept as text so each new digit is appended before the
    /// whole string is parsed again.
    /// </summary>
    public string              EditingTimeText         = "";
    public TextMeshProUGUI     label2Star;
    public TextMeshProUGUI     label3Star;
    public TextMeshProUGUI     label2StarTime;
    public TextMeshProUGUI     label3StarTime;

    [Header("Labels")]
    public BoardEditorLevelTokens LevelTokens;
    public TextMeshProUGUI labelLevelSaved;
    public TextMeshProUGUI labelLevelLoaded;
    public TextMeshProUGUI labelLevelName;
    public TextMeshProUGUI labelBackground;
    public TextMeshProUGUI labelAvailableTokens;
    public TextMeshProUGUI labelSize;
    public TextMeshProUGUI labelLevelSpecialToken;
    public TextMeshProUGUI labelLevelSpecialToken2;
    public TextMeshProUGUI labelLevelBrick;
    public TextMeshProUGUI labelLevelRollingRock;
    public TextMeshProUGUI labelLevelSign;
    public TextMeshProUGUI labelLevelCone;
    public TextMeshProUGUI labelLevelEarth;
    public TextMeshProUGUI labelLevelEarthGem;
    public TextMeshProUGUI labelLevelSmoke;
    public TextMeshProUGUI labelLevelIce;
    public TextMeshProUGUI labelLevelSnowFlake;

    public GameObject      btNew;
    public GameObject      btNext;
    public GameObject      btPrior;
    public GameObject      btSave;

    [Header("Editor")]
    public GameObject     AvailableTokens;
    public Toggle         TogglePremium;
    public Toggle         ToggleFTP;
    
    [Header("Runtime")]
    public LevelEditorOperation ActiveOperation;
    /// <summary>
    /// Last tab changed during the current press; Update skips a tab equal to it, so holding the
    /// button over one tab changes it only once.
    /// </summary>
    public BoardTab LastTabEdited;
    public BoardTab LastTabFocused;
    /// <summary>
    /// True selects the 13x11 grid, the "levels/" set and the "level" scene; false selects 9x9,
    /// "levelsftp/" and "levelftp".
    /// </summary>
    public bool Premium = true;
    
    public void Awake()
    {
        instance = this;
        // Both level-set folders are created up front, so saving to either set finds its folder in
        // place.
        if (!Directory.Exists(Path.Combine(Main.main.SaveFolder, "levels/")))
            Directory.CreateDirectory(Path.Combine(Main.main.SaveFolder, "levels/"));

        if (!Directory.Exists(Path.Combine(Main.main.SaveFolder, "levelsftp/")))
            Directory.CreateDirectory(Path.Combine(Main.main.SaveFolder, "levelsftp/"));
        
        // The saved banner stays hidden until SaveOk shows and animates it.
        labelLevelSaved.gameObject.SetActive(false);
    }

    private void Start()
    {
        // Tab size is the same 80 units in both layouts.
        Board.Info.TabWidth = 80;        
        Board.Info.TabHeight = 80;

        // Turns the available-tokens panel edge-on at -90 degrees on Y, which hides it;
        // ShowHideAvailableTokens tests for the matching 270-degree reading to swing it open.
        AvailableTokens.transform.eulerAngles = new Vector3(0, -90, 0);
        // Builds Board.board.Info.AvailableTokens from the toggles' states as they stand in the
        // scene.
        SetAvailableTokens();

        // Defaults to 1 when never saved, so a first run starts in Premium mode; the two toggles
        // are set to opposite states.
        Premium = PlayerPrefs.GetInt("Premium", 1) == 1;
        TogglePremium.isOn = Premium;
        ToggleFTP.isOn = !Premium;

      

        // LastLevel is written by SaveOk; the -1 default means nothing has been saved yet, and
        // then no level is loaded.
        if(PlayerPrefs.GetInt("LastLevel", -1) != -1)
            BoardSaveLoad.Load(PlayerPrefs.GetInt("LastLevel"));

        
        Running = true;
    }

    /// <summary>
    /// Runs on every physics step and recomputes all displayed numbers from scratch, so the labels
    /// follow any edit without extra bookkeeping.
    /// </summary>
    private void FixedUpdate()
    {
        // Called every step so a change of the Premium flag moves the board at once.
        AdjustPosition();


        labelBackground.text      = Board.board.Info.Background.ToString();
        labelMovimentsLimitValue.text = Board.board.Info.MovementsLimit.ToString();
        labelTimeLimitValue.text = Board.board.Info.TimeLimit.ToString();
        // Star thresholds are rounded from the limits with Mathf.RoundToInt, which rounds halves
        // to even; if a factor were 0.5, a TimeLimit of 61 would give 30.5 and show 30.
        label3StarTime.text = Mathf.RoundToInt(Board.board.Info.TimeLimit * GameUtils.StarPercent3).ToString();
        label2StarTime.text = Mathf.RoundToInt(Board.board.Info.TimeLimit * GameUtils.StarPercent2).ToString();
        label3Star.text = Mathf.RoundToInt(Board.board.Info.MovementsLimit * GameUtils.MovesPercent3).ToString();
        label2Star.text = Mathf.RoundToInt(Board.board.Info.MovementsLimit * GameUtils.MovesPercent2).ToString();
        // Bounds of the visible area; -1 means no visible tab has been seen yet, so the first
        // visible tab sets all four.
        int MinX = -1;
        int MinY = -1;
        int MaxX = -1;
        int MaxY = -1;

        // The Info totals are reset on every step before counting, because the loop only
        // increments them.
        Board.board.Info.TotalSpecialToken = 0;
        Board.board.Info.TotalSpecialToken2 = 0;
        Board.board.Info.TotalBrick = 0;
        Board.board.Info.TotalRollingRock = 0;
        Board.board.Info.TotalSign = 0;
        Board.board.Info.TotalCone = 0;
        Board.board.Info.TotalEarth = 0;
        Board.board.Info.TotalSmoke = 0;
        Board.board.Info.TotalIce = 0;
        Board.board.Info.TotalSnowFlake = 0;
        Board.board.Info.TotalBar = 0;
        int TotalVisibleTabs = 0;

        // The first array index runs over columns and the second over rows, matching Tabs[column,
        // row].
        for (int i = 0; i <= Board.board.Info.TotalColunas-1; i++)
        {
            for (int j = 0; j <= Board.board.Info.TotalLinhas-1; j++)
            {
                // Hidden tabs are skipped entirely, so tokens left on them count toward nothing,
                // including the tile count.
                if (Board.board.Tabs[i,j].Visible)
                {
                    if(Board.board.Tabs[i, j].SpecialToken)
                        Board.board.Info.TotalSpecialToken++;

                    if (Board.board.Tabs[i, j].SpecialToken2)
                        Board.board.Info.TotalSpecialToken2++;

                    if(Board.board.Tabs[i, j].Token != null)
                    {
                        switch (Board.board.Tabs[i, j].Token.Info.TipoToken)
                        {
                            case TipoToken.Earth: Board.board.Info.TotalEarth++;  break;
                            // EarthGem pieces go into TotalEarth as well, so the Earth label shows
                            // both kinds together.
                            case TipoToken.EarthGem: Board.board.Info.TotalEarth++; break;
                        }                        
                    }
                        

                    if (Board.board.Tabs[i, j].Token != null && Board.board.Tabs[i, j].Token.Info.TipoToken == TipoToken.Brick)
                        Board.board.Info.TotalBrick++;

                    if (Board.board.Tabs[i, j].Token != null && Board.board.Tabs[i, j].Token.Info.TipoToken == TipoToken.Sign)
                        Board.board.Info.TotalSign++;

                    if (Board.board.Tabs[i, j].Token != null && Board.board.Tabs[i, j].Token.Info.TipoToken == TipoToken.Cone)
                        Board.board.Info.TotalCone++;

                    // Bar obstacles are counted by PresoPattern, so Bar1, Bar2 and Bar3 tabs all
                    // add to TotalBar whatever their sprite.
                    if (Board.board.Tabs[i, j].Token != null && Board.board.Tabs[i, j].Token.PresoPattern == TabObstacle.Bar)
                        Board.board.Info.TotalBar++;

                    if (Board.board.Tabs[i, j].Token != null && Board.board.Tabs[i, j].Token.Info.TipoToken == TipoToken.RollingRock)
                        Board.board.Info.TotalRollingRock++;

                    if (Board.board.Tabs[i, j].Token != null && Board.board.Tabs[i, j].Token.Info.TipoToken == TipoToken.SnowFlake)
                        Board.board.Info.TotalSnowFlake++;

                    if (Board.board.Tabs[i, j].Token != null && Board.board.Tabs[i, j].Token.PresoPattern == TabObstacle.Smoke)
                        Board.board.Info.TotalSmoke++;

                    if (Board.board.Tabs[i, j].Token != null && Board.board.Tabs[i, j].Token.PresoPattern == TabObstacle.Ice)
                        Board.board.Info.TotalIce++;

                    TotalVisibleTabs++;

                    if (MinX == -1 || i < MinX)
                        MinX = i;

                    if (MinY == -1 || j < MinY)
                        MinY = j;

                    if (MaxX == -1 || i > MaxX)
                        MaxX = i;

                    if (MaxY == -1 || j > MaxY)
                        MaxY = j;
                }               
            }
        }

        // Counts every visible tab, with or without a token.
        labelSize.text = TotalVisibleTabs + " Tiles";
        labelLevelSpecialToken.text = Board.board.Info.TotalSpecialToken.ToString();
        labelLevelSpecialToken2.text = Board.board.Info.TotalSpecialToken2.ToString();
        labelLevelBrick.text = Board.board.Info.TotalBrick.ToString();
        labelLevelEarth.text = Board.board.Info.TotalEarth.ToString();
        labelLevelSign.text = Board.board.Info.TotalSign.ToString();
        labelLevelCone.text = Board.board.Info.TotalCone.ToString();
        labelLevelRollingRock.text = Board.board.Info.TotalRollingRock.ToString();
        labelLevelSmoke.text = Board.board.Info.TotalSmoke.ToString();
        labelLevelIce.text = Board.board.Info.TotalIce.ToString();
        labelLevelSnowFlake.text = Board.board.Info.TotalSnowFlake.ToString();
    }

    private void Update()
    {
        // Orange when idle; while time entry is active the white label is opaque in even seconds
        // and transparent in odd seconds of Time.time, giving a one-second blink.
        if (EditingTime == false)
        {
            labelTimeLimitValue.color = new Color32(255, 142, 0, 255);
        }
        else
        {
            labelTimeLimitValue.color = ((int)Time.time) % 2 == 0 ? new Color32(255, 255, 255, 255) : new Color32(255, 255, 255, 0);
        }

        // The arrow keys call the navigation methods directly, so they work even while the Prior
        // button is hidden; each press saves the current level first.
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {            
            PriorLevel();
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {            
            NextLevel();
        }

        // Time entry: each digit is appended and parsed at once into TimeLimit, so the value
        // updates while typing; for example typing 1, 2, 0 gives 1, then 12, then 120.
        if(Input.anyKeyDown && EditingTime)
        {
            int NewNumber = -1;
            if (int.TryParse(Input.inputString, out NewNumber))
            {
                // Input.inputString can hold more than one character in a frame; when it parses as
                // a number, all of it is appended.
                EditingTimeText = EditingTimeText + NewNumber.ToString();
                int.TryParse(EditingTimeText, out Board.board.Info.TimeLimit);
            }
            else
            {
                // Return parses the text one last time, clears it and ends entry.
                if (Input.GetKeyDown(KeyCode.Return))
                {
                    int.TryParse(EditingTimeText, out Board.board.Info.TimeLimit);
                    EditingTimeText = "";
                    EditingTime = false;
                }
                else if (Input.GetKeyDown(KeyCode.Escape))
                {
                    // Escape only leaves edit mode; digits already typed have been written into
                    // TimeLimit, and EditingTimeText keeps them.
                    EditingTime = false;
                }
            }
        }

        // Level -1 marks a board that was never saved, shown as "New".
        labelLevelName.text = Board.board.Info.Level == -1 ? "New" : Board.board.Info.Level.ToString();
        // The Prior button is shown only above level 1.
        btPrior.gameObject.SetActive(Main.main.player.SaveData.Level > 1);                



        LevelTokens.Update();

        // Painting needs no pending tool click, a tab under the cursor and that tab's own
        // CanBeEdited approval.
        if(IgnoreClick == false && BoardTab.TabFocused != null && BoardTab.TabFocused.CanBeEdited())
        {
            if (Input.GetMouseButton(0)) // Pintei o TAB - LEFT BUTTON
            {
                // Each tab is changed once per visit while the button is held; leaving and
                // re-entering a tab, or releasing and pressing again, applies the tool again.
                if(LastTabEdited != BoardTab.TabFocused)
                {
                    LastTabEdited = BoardTab.TabFocused;

                    // Most placement tools clear the tab's token and spawn a new one of the
                    // matching TipoToken; SetLastTabVisible(false) keeps special, blockage,
                    // barrier and warp marks, while the default call clears them.
                    switch (ActiveOperation)
                    {
                        // Creating a tab also wipes every mark on it and removes any token,
                        // leaving a bare visible tile.
                        case LevelEditorOperation.CreateTab: 
                            SetLastTabVisible();
                            if (LastTabEdited.Token)
                            {
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            }
                            break;

                        case LevelEditorOperation.SpecialToken:
                            // Special marks change the tab's appearance, so Configure is called
                            // after setting the flag.
                            LastTabEdited.SpecialToken = true;
                            LastTabEdited.Configure();
                            break;

                        case LevelEditorOperation.SpecialToken2:
                            LastTabEdited.SpecialToken2 = true;
                            LastTabEdited.Configure();
                            break;

                        case LevelEditorOperation.Earth:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.Earth);
                            break;

                        case LevelEditorOperation.EarthGem:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.EarthGem);
                            break;

                        case LevelEditorOperation.Bomb:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.Bomb);
                            break;

                        // Blockages add one wall side without touching the token; several sides
                        // can be built up by repeated visits with different tools.
                        case LevelEditorOperation.BlockageLeft: LastTabEdited.BlockLeft = true; break;
                        case LevelEditorOperation.BlockageRight: LastTabEdited.BlockRight = true; break;
                        case LevelEditorOperation.BlockageUp: LastTabEdited.BlockUp = true; break;
                        case LevelEditorOperation.BlockageDown: LastTabEdited.BlockDown = true; break;

                        case LevelEditorOperation.FireCrack:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.FireCrack);
                            break;

                        case LevelEditorOperation.BeltBomb:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.BeltBomb);
                            break;

                        case LevelEditorOperation.WarpIN:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            // Warp and barrier marks are ints set to 1 with no token placed; the
                            // right button sets them back to 0.
                            LastTabEdited.WarpIn = 1;
                            break;

                        case LevelEditorOperation.WarpOut:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.WarpOut = 1;
                            break;

                        case LevelEditorOperation.broke_window0:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.broke_window0);
                            break;

                        case LevelEditorOperation.broke_window1:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.broke_window1);
                            break;

                        case LevelEditorOperation.broke_window2:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.broke_window2);
                            break;

                        case LevelEditorOperation.building_nowindow:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.building_nowindow);
                            break;

                        case LevelEditorOperation.building_window:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.building_window);
                            break;

                        case LevelEditorOperation.BeltTNT:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.BeltTNT);
                            break;

                        case LevelEditorOperation.SpecialBomb:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.Dynamite);
                            break;
                        
                        // SnowFlake uses the default SetLastTabVisible, so it also clears special,
                        // blockage, barrier and warp marks, unlike the other piece tools.
                        case LevelEditorOperation.SnowFlake:
                            SetLastTabVisible();
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.SnowFlake);
                            break;

                        // Smoke, Ice and the three Bar tools spawn an ordinary Token and then lock
                        // it with an obstacle pattern; FixedUpdate counts them by that pattern.
                        case LevelEditorOperation.Smoke: 
                            SetLastTabVisible(false);
                            if(LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.Token);
                            LastTabEdited.Token.PresoPattern = TabObstacle.Smoke;
                            break;

                        case LevelEditorOperation.Ice:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.Token);
                            LastTabEdited.Token.PresoPattern = TabObstacle.Ice;
                            // Ice and Bar set the obstacle sprite by name right after spawning, so
                            // the look of the lock depends on the name chosen here.
                            LastTabEdited.Token.Obstacle.sprite = Board.board.getTokenSprite("ice04");
                            break;

                        case LevelEditorOperation.Cancela:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.Cancela = 1;
                            break;

                        // Bar1, Bar2 and Bar3 differ only in the sprite: "bar0", "bar1" and
                        // "bar2".
                        case LevelEditorOperation.Bar1:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.Token);
                            LastTabEdited.Token.PresoPattern = TabObstacle.Bar;
                            LastTabEdited.Token.Obstacle.sprite = Board.board.getTokenSprite("bar0");
                            break;

                        case LevelEditorOperation.Bar2:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.Token);
                            LastTabEdited.Token.PresoPattern = TabObstacle.Bar;
                            LastTabEdited.Token.Obstacle.sprite = Board.board.getTokenSprite("bar1");
                            break;

                        case LevelEditorOperation.Bar3:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.Token);
                            LastTabEdited.Token.PresoPattern = TabObstacle.Bar;
                            LastTabEdited.Token.Obstacle.sprite = Board.board.getTokenSprite("bar2");
                            break;


                        case LevelEditorOperation.Brick:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.Brick);
                            break;

                        case LevelEditorOperation.RollingRock:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.RollingRock);
                            break;

                        case LevelEditorOperation.Sign:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.Sign);
                            break;

                        // NoSpawn and EmptyAtStart flip on each visit, and only on visible tabs;
                        // the once-per-tab guard keeps a held button from flipping them every
                        // frame.
                        case LevelEditorOperation.NoSpawn:
                            if (LastTabEdited.Visible)
                                LastTabEdited.NoSpawn = !LastTabEdited.NoSpawn;
                            break;

                        case LevelEditorOperation.EmptyAtStart:
                            if (LastTabEdited.Visible)
                                LastTabEdited.Emptyatstart = !LastTabEdited.Emptyatstart;
                            break;

                        case LevelEditorOperation.Cone:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.Cone);
                            break;

                        case LevelEditorOperation.Token:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            LastTabEdited.SpawnToken(false, TipoToken.Token);
                            break;
                    }
                }

                // Runs every frame the left button is held over an editable tab, even when the
                // guard skipped the edit.
                UpdateBoardObjectives();
            }
            else if (Input.GetMouseButton(1)) // Right Button
            {
                if (LastTabEdited != BoardTab.TabFocused)
                {
                    LastTabEdited = BoardTab.TabFocused;

                    switch (ActiveOperation)
                    {
                        // Hiding a tab removes its token and resets its special, barrier and warp
                        // values; a tab that is already hidden is left alone.
                        case LevelEditorOperation.CreateTab:
                            if(LastTabEdited.Visible)
                            {
                                LastTabEdited.Visible = false;

                                if (LastTabEdited.Token)
                                {
                                    LastTabEdited.Token.ExterminaDeQualquerManeira();
                                }

                                LastTabEdited.SpecialToken = false;
                                LastTabEdited.SpecialToken2 = false;
                                LastTabEdited.Configure();
                                LastTabEdited.Cancela = 0;
                                LastTabEdited.WarpIn = 0;
                                LastTabEdited.WarpOut = 0;

                                if (LastTabEdited.Token)
                                {
                                    LastTabEdited.Token.ExterminaDeQualquerManeira();
                                }
                            }

                            break;

                        // Right-clicking with a marker tool clears only that marker.
                        case LevelEditorOperation.Cancela:
                            LastTabEdited.Cancela = 0;
                            break;

                        case LevelEditorOperation.WarpIN:
                            LastTabEdited.WarpIn = 0;
                            break;

                        case LevelEditorOperation.WarpOut:
                            LastTabEdited.WarpOut = 0;
                            break;

                        case LevelEditorOperation.Earth:
                        case LevelEditorOperation.EarthGem:
                        case LevelEditorOperation.Smoke:
                        case LevelEditorOperation.Bomb:
                        case LevelEditorOperation.SpecialBomb:
                        case LevelEditorOperation.FireCrack:
                        case LevelEditorOperation.Ice:
                        case LevelEditorOperation.BeltBomb:
                        case LevelEditorOperation.BeltTNT:
                        case LevelEditorOperation.Bar1:
                        case LevelEditorOperation.Bar2:            
                        case LevelEditorOperation.Bar3:
                        case LevelEditorOperation.broke_window0:
                        case LevelEditorOperation.broke_window1:
                        case LevelEditorOperation.broke_window2:
                        case LevelEditorOperation.building_nowindow:
                        case LevelEditorOperation.building_window:
                            // With the Earth tool, an "earth_01" sprite is swapped for "earth_02"
                            // rather than removed, and any other sprite is destroyed; with every
                            // other piece tool, the token is destroyed.
                            if(ActiveOperation == LevelEditorOperation.Earth && LastTabEdited.Token)
                            {                              
                                if (LastTabEdited.Token.tokenSprite.sprite.name == "earth_01")
                                {
                                    LastTabEdited.Token.tokenSprite.sprite = Board.board.getTokenSprite("earth_02");
                                }                                    
                                else
                                    LastTabEdited.Token.ExterminaDeQualquerManeira();
                            }
                            else if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            break;

                        case LevelEditorOperation.SnowFlake:
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            break;

                        case LevelEditorOperation.SpecialToken:
                            LastTabEdited.SpecialToken = false;
                            LastTabEdited.Configure();
                            break;

                        case LevelEditorOperation.SpecialToken2:
                            LastTabEdited.SpecialToken2 = false;
                            LastTabEdited.Configure();
                            break;

                        case LevelEditorOperation.NoSpawn:
                            if (LastTabEdited.Visible)
                                LastTabEdited.NoSpawn = false;
                            break;

                        // Right-clicking with any of the four blockage tools clears all four sides
                        // at once.
                        case LevelEditorOperation.BlockageLeft:
                            LastTabEdited.BlockLeft = false;
                            LastTabEdited.BlockRight = false;
                            LastTabEdited.BlockDown = false;
                            LastTabEdited.BlockUp = false;
                            break;

                        case LevelEditorOperation.BlockageRight:
                            LastTabEdited.BlockLeft = false;
                            LastTabEdited.BlockRight = false;
                            LastTabEdited.BlockDown = false;
                            LastTabEdited.BlockUp = false;
                            break;

                        case LevelEditorOperation.BlockageUp:
                            LastTabEdited.BlockLeft = false;
                            LastTabEdited.BlockRight = false;
                            LastTabEdited.BlockDown = false;
                            LastTabEdited.BlockUp = false;
                            break;

                        case LevelEditorOperation.BlockageDown:
                            LastTabEdited.BlockLeft = false;
                            LastTabEdited.BlockRight = false;
                            LastTabEdited.BlockDown = false;
                            LastTabEdited.BlockUp = false;
                            break;

                        case LevelEditorOperation.EmptyAtStart:
                            if (LastTabEdited.Visible)
                                LastTabEdited.Emptyatstart = false;
                            break;

                        // Sign and Cone removal also goes through SetLastTabVisible(false), which
                        // makes the tab visible if it was hidden.
                        case LevelEditorOperation.Sign:                        
                        case LevelEditorOperation.Cone:
                            SetLastTabVisible(false);
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            break;

                        case LevelEditorOperation.RollingRock:
                            if (LastTabEdited.Token)
                                LastTabEdited.Token.ExterminaDeQualquerManeira();
                            break;
                    }                    
                }

                UpdateBoardObjectives();
            }
            else
                LastTabEdited = null;
        }        

        // Reset at the end of the frame, so a tool-selection click blocks painting for just the
        // frame it happened in.
        IgnoreClick = false;
    }

    /// <summary>
    /// Objective slots are rebuilt from the first five available tokens in list order; with three
    /// tokens, Token1 to Token3 get their names and Token4 and Token5 get an empty spriteId.
    /// </summary>
    public void UpdateBoardObjectives()
    {
        Board.board.Objectives.Clear();
        Board.board.Objectives.Token1.spriteId = Board.board.Info.AvailableTokens.Count >= 1 ? Board.board.Info.AvailableTokens[0] : "";
        Board.board.Objectives.Token2.spriteId = Board.board.Info.AvailableTokens.Count >= 2 ? Board.board.Info.AvailableTokens[1] : "";
        Board.board.Objectives.Token3.spriteId = Board.board.Info.AvailableTokens.Count >= 3 ? Board.board.Info.AvailableTokens[2] : "";
        Board.board.Objectives.Token4.spriteId = Board.board.Info.AvailableTokens.Count >= 4 ? Board.board.Info.AvailableTokens[3] : "";
        Board.board.Objectives.Token5.spriteId = Board.board.Info.AvailableTokens.Count >= 5 ? Board.board.Info.AvailableTokens[4] : "";
    }

    /// <summary>
    /// clearGold true resets special flags, blockages, barrier and warps; in both cases the tab is
    /// reconfigured, made visible and any token on it is removed with Extermina(false, false).
    /// </summary>
    private void SetLastTabVisible(bool clearGold = true)
    {
        if (clearGold)
        {
            LastTabEdited.SpecialToken = false;
            LastTabEdited.SpecialToken2 = false;
            LastTabEdited.BlockLeft = false;
            LastTabEdited.BlockRight = false;
            LastTabEdited.BlockDown = false;
            LastTabEdited.BlockUp = false;
            LastTabEdited.Cancela = 0;
            LastTabEdited.WarpIn = 0;
            LastTabEdited.WarpOut = 0;
        }

        // Configure runs after the flags are reset, so the tab's look matches the cleared state.
        LastTabEdited.Configure();
        
        if (LastTabEdited.Visible == false)
            LastTabEdited.Visible = true;

        if (LastTabEdited.Token)
            LastTabEdited.Token.Extermina(false, false);
    }

    /// <summary>
    /// Starts an unsaved board at level -1, so Save opens the Save As dialog; Next, Save and New
    /// stay hidden until Load or SaveOk shows them again.
    /// </summary>
    public void EditorNew()
    {
        if(Premium)
        {
            // Premium boards are 13 columns by 11 rows; the other set uses 9 by 9.
            Board.Info.TotalColunas = 13;
            Board.Info.TotalLinhas = 11;

            Board.Info.TabWidth  = 80;
            Board.Info.TabHeight = 80;
        }
        else
        {
            Board.Info.TotalColunas = 9;
            Board.Info.TotalLinhas = 9;

            Board.Info.TabWidth = 80;
            Board.Info.TabHeight = 80;
        }        

        // Size and position are set before Board.NewBoard builds the grid from them.
        AdjustPosition();

        btNext.gameObject.SetActive(false);
        btSave.gameObject.SetActive(false);
        btNew.gameObject.SetActive(false);

        Board.NewBoard();
        Board.board.Info.Level = -1;
        // The player's level follows to -1 so navigation and the Prior button match the unsaved
        // board.
        Main.main.player.SaveData.Level = -1;

        // Every tab of the new grid starts visible, so the designer carves holes with the right
        // button.
        for (int i = 0; i <= Board.board.Info.TotalColunas-1; i++)
        {
            for (int j = 0; j <= Board.board.Info.TotalLinhas-1; j++)
            {                   
                Board.board.Tabs[i, j].Visible    = true;                
            }
        }

        if (instance)
            instance.UpdateBoardObjectives();

        // A new board gets five random available tokens and objectives that match.
        ShuffleTokens();
    }

    private void AdjustPosition()
    {

        
        // Fixed local offsets per layout; the 13x11 grid sits further left than the 9x9 grid.
        if(Premium)
            Board.board.transform.localPosition = new Vector3(-440.0f, -670.0f, -1.0f);
        else
            Board.board.transform.localPosition = new Vector3(-300.0f, -715.0f, -1.0f);

    }

    public void ShowHideAvailableTokens()
    {
        // Reading eulerAngles gives 270 for the -90 set in Start, hence the approximate float
        // check; any other angle, including one in the middle of a tween, takes the hide branch.
        if(Mathf.Approximately(AvailableTokens.transform.eulerAngles.y, 270.0f))
            AvailableTokens.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.5f).SetEase(Ease.OutBounce);
        else
            AvailableTokens.transform.DOLocalRotate(new Vector3(0, -90, 0), 0.5f).SetEase(Ease.InBounce);
    }

    /// <summary>
    /// Pushes the board's list onto the UI: a toggle is on only when its GameObject name is in
    /// AvailableTokens, so toggle names must match the stored token names.
    /// </summary>
    public void LoadAvailableTokens()
    {
        Toggle[] toggles = AvailableTokens.GetComponentsInChildren<Toggle>();
        foreach (Toggle t in toggles)
            t.isOn = Board.board.Info.AvailableTokens.Contains(t.name);

        labelAvailableTokens.text = string.Format("Available Tokens ({0})", Board.board.Info.AvailableTokens.Count);
    }

    /// <summary>
    /// Reverse of LoadAvailableTokens: the list is rebuilt from scratch in the toggles' child
    /// order, so that order sets which token fills each objective slot.
    /// </summary>
    public void SetAvailableTokens()
    {
        Board.board.Info.AvailableTokens.Clear();

        var toggles = AvailableTokens.GetComponentsInChildren<Toggle>();
        foreach (Toggle t in toggles)
            if (t.isOn)
                Board.board.Info.AvailableTokens.Add(t.name);

        labelAvailableTokens.text = string.Format("Available Tokens ({0})", Board.board.Info.AvailableTokens.Count);

        if(instance)
            instance.UpdateBoardObjectives();
    }

    /// <summary>
    /// Objectives are refreshed before saving so the stored data matches the current token list.
    /// </summary>
    public void Save()
    {
        UpdateBoardObjectives();

        if (Board.board.Info.Level != -1)
            SaveOk();
        else
            SaveAs();
    }

    public void SaveAs()
    {
        Dialogs.ShowDialog(formSave);
    }

    /// <summary>
    /// The buttons are shown before the dialog opens, whatever the dialog's outcome.
    /// </summary>
    public void Load()
    {
        btNext.gameObject.SetActive(true);
        btSave.gameObject.SetActive(true);
        btNew.gameObject.SetActive(true);

        Dialogs.ShowDialog(formLoad);
    }

    /// <summary>
    /// Saves under Board.board.Info.Level, shows the "Saved" banner and records Premium and
    /// LastLevel so the next Start reopens this level.
    /// </summary>
    public void SaveOk()
    {
        btNext.gameObject.SetActive(true);
        btSave.gameObject.SetActive(true);
        btNew.gameObject.SetActive(true);

        Main.main.player.SaveData.Level = Board.board.Info.Level;

        // A fresh BoardSaveLoad is built around the current board for each save.
        BoardSaveLoad saveLoad = new BoardSaveLoad(Board.board);
        saveLoad.Save();

        if (instance)
            instance.UpdateBoardObjectives();

        labelLevelSaved.gameObject.SetActive(true);
        labelLevelSaved.text = string.Format("Level {0} Saved! \n", Board.board.Info.Level);
        // Stopping the previous run first restarts the banner animation when saves come in quick
        // succession.
        labelLevelSaved.GetComponent<TextAnimation>().StopAllAnimations(true);
        labelLevelSaved.GetComponent<TextAnimation>().PlayAnim(0);

        PlayerPrefs.SetInt("Premium", Premium ? 1 : 0);
        PlayerPrefs.SetInt("LastLevel", Board.board.Info.Level);
    }

    /// <summary>
    /// Saves the current level before moving on, then clears the board; the load waits in a
    /// coroutine until the end of the frame.
    /// </summary>
    public void NextLevel()
    {
        SaveOk();
        BoardSaveLoad.ClearCurrentBoard();
        StartCoroutine(NextLevelCoroutine());

    }

    IEnumerator NextLevelCoroutine()
    {
        yield return new WaitForEndOfFrame();

        // Steps the level up by one; if that level fails to load, the number is stepped back and
        // the same level is reloaded, so at level 12 with no level 13 the editor stays on 12.
        Main.main.player.SaveData.Level++;

        if (!BoardSaveLoad.Load(Main.main.player.SaveData.Level))
        {
            Main.main.player.SaveData.Level--;
            BoardSaveLoad.Load(Main.main.player.SaveData.Level);
        }
    }

    public void PriorLevel()
    {
        SaveOk();
        BoardSaveLoad.ClearCurrentBoard();
        StartCoroutine(PriorLevelCoroutine());
    }

    IEnumerator PriorLevelCoroutine()
    {
        yield return new WaitForEndOfFrame();

        // Same fallback downward: a failed load of the lower level returns to the current one and
        // reloads it.
        Main.main.player.SaveData.Level--;

        if (!BoardSaveLoad.Load(Main.main.player.SaveData.Level))
        {
            Main.main.player.SaveData.Level++;
            BoardSaveLoad.Load(Main.main.player.SaveData.Level);
        }
    }

    /// <summary>
    /// An unsaved board only opens the Save As dialog; after a save, Play must be pressed again.
    /// </summary>
    public void Play()
    {
        if (Board.board.Info.Level == -1)
        {
            SaveAs();
            return;
        }

        SaveOk();
        // The scene name follows the same Premium split as the save folders.
        LoadingScreen.LoadLevel(Premium ? "level" : "levelftp");
    }

    public void NextBackground()
    {
        // The step grows with the level number: Mathf.PingPong(Level, 5) goes 0 to 5 and back, so
        // level 2 adds 3 and level 7 adds PingPong 3 plus 1, that is 4.
        Board.board.Info.Background += Mathf.RoundToInt(Mathf.PingPong(Board.board.Info.Level, 5))+1;

        // Stepping past 6 wraps back, so NextBackground stays within 1 to 6 as PriorBackground does;
        // for example 5 plus 3 becomes 2.
        if (Board.board.Info.Background > 6)
            Board.board.Info.Background -= 6;

        Board.board.LoadBackground();
    }

    public void PriorBackground()
    {
        Board.board.Info.Background--;

        // Stepping back below 1 wraps to 6, so PriorBackground stays within 1 to 6; for example 1
        // becomes 6.
        if (Board.board.Info.Background < 1)
            Board.board.Info.Background = 6;

        Board.board.LoadBackground();
    }

    public void MoreTime()
    {
        // Left Alt steps by 100 and wins over Left Shift, which steps by 10; with neither the step
        // is 1. There is no upper limit.
        Board.board.Info.TimeLimit += Input.GetKey(KeyCode.LeftAlt) ? 100 : Input.GetKey(KeyCode.LeftShift) ? 10 : 1;
    }

    public void LessTime()
    {
        // Lowering clamps at 0, so with a limit of 40, Alt gives 0 rather than -60; the two limits
        // and the gold below follow the same pattern.
        Board.board.Info.TimeLimit -= Input.GetKey(KeyCode.LeftAlt) ? 100 : Input.GetKey(KeyCode.LeftShift) ? 10 : 1;

        if (Board.board.Info.TimeLimit < 0)
            Board.board.Info.TimeLimit = 0;
    }

    public void MoreMovimentsLimit()
    {
        Board.board.Info.MovementsLimit += Input.GetKey(KeyCode.LeftAlt) ? 100 : Input.GetKey(KeyCode.LeftShift) ? 10 : 1;        
    }

    public void LessMoviments()
    {
        Board.board.Info.MovementsLimit -= Input.GetKey(KeyCode.LeftAlt) ? 100 : Input.GetKey(KeyCode.LeftShift) ? 10 : 1;

        if (Board.board.Info.MovementsLimit < 0)
            Board.board.Info.MovementsLimit = 0;
    }

    public void MoreLevelGold()
    {
        Board.board.Info.LevelGold += Input.GetKey(KeyCode.LeftAlt) ? 100 : Input.GetKey(KeyCode.LeftShift) ? 10 : 1;
    }

    public void LessLevelGold()
    {
        Board.board.Info.LevelGold -= Input.GetKey(KeyCode.LeftAlt) ? 100 : Input.GetKey(KeyCode.LeftShift) ? 10 : 1;

        if (Board.board.Info.LevelGold < 0)
            Board.board.Info.LevelGold = 0;
    }

    /// <summary>
    /// Picks five distinct toggles at random, by sorting them on fresh Guids, and makes them the
    /// only available tokens; the panel needs at least five toggles or indexing shuffled throws.
    /// </summary>
    public void ShuffleTokens()
    {
        Board.board.Info.AvailableTokens.Clear();

        var toggles = AvailableTokens.GetComponentsInChildren<Toggle>();
        var shuffled = toggles.OrderBy(n => Guid.NewGuid()).ToArray();
        // All toggles are switched off first so only the five picked stay on.
        foreach (Toggle t in toggles)
            t.isOn = false;

        for (int i = 0; i < 5; i++)
        {
            shuffled[i].isOn = true;
            Board.board.Info.AvailableTokens.Add(shuffled[i].name);
        }

        labelAvailableTokens.text = string.Format("Available Tokens ({0})", Board.board.Info.AvailableTokens.Count);
        UpdateBoardObjectives();
    }

    /// <summary>
    /// Only stores the flag; the new layout takes effect at the next EditorNew, AdjustPosition call
    /// or save.
    /// </summary>
    public void SetPremium(bool _premium)
    {
        Premium = _premium;
    }

    public void HideLevelSaved()
    {
        labelLevelSaved.gameObject.SetActive(false);
    }

    /// <summary>
    /// After an animation whose name lacks "Shuffle" ends, the loaded banner plays animation 1;
    /// when one containing "Shuffle" ends, the banner is hidden.
    /// </summary>
    public void HideLevelLoaded(SE_Animation anim)
    {
        if(anim.Name.Contains("Shuffle") == false)
            labelLevelLoaded.GetComponent<TextAnimation>().PlayAnim(1);
        else
            labelLevelLoaded.gameObject.SetActive(false);
    }
        
    /// <summary>
    /// Blocks painting for the rest of this frame so the click on the tool button does not land on
    /// the board.
    /// </summary>
    public void SetEditorOperation(LevelEditorOperation editorOperation)
    {
        ActiveOperation     = editorOperation;
        IgnoreClick = true;
    }

    /// <summary>
    /// Shown with the level number from Board.board.Info, so it must be called after the level's
    /// data is in place.
    /// </summary>
    public void ShowLevelLoaded()
    {
        labelLevelLoaded.gameObject.SetActive(true);
        labelLevelLoaded.text = string.Format("Level {0} Loaded! \n", Board.board.Info.Level);
        labelLevelLoaded.GetComponent<TextAnimation>().StopAllAnimations(true);
        labelLevelLoaded.GetComponent<TextAnimation>().PlayAnim(0);
    }

    public void ShowLogs()
    {
        Dialogs.ShowDialog(frameLog.gameObject);
    }
}
