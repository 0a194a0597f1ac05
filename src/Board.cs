/*
 * Runs one level's grid as a MonoBehaviour whose instance is kept in the static board field, which
 * the rest of the class often reads instead of this. NewBoard builds the pooled tab grid,
 * StartBoard marks spawn tabs and fills them with tokens, FadeIn reveals the tabs, and StartGame
 * breaks up triples that are already lined up and switches Status to playing. While the level is
 * playing, Update reads touch and mouse input and advances idle timers that drive hints, smoke
 * growth and no-moves reshuffles, and a coroutine started in OnEnable resolves falls and matches
 * every 0.1 seconds. When the objectives are met, Status waits while leftover power-ups detonate,
 * and LevelCompleted then hides the board and records the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.TextAnimation;
using PathologicalGames;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.U2D;
using Random = UnityEngine.Random;


public class Board : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last Board to wake is the one every static caller sees.
    /// </summary>
    public static Board board;
    [Header("Editor")] public SpriteAtlas SpriteAtlas;
    public Sprite[] SpritesSmoke;
    /// <summary>
    /// Filled from SpriteAtlas in Awake; getTokenSprite searches this array first and falls back to
    /// SpritesSmoke.
    /// </summary>
    public Sprite[] Sprites;
    public Camera BoardCamera;
    public Camera InterfaceCamera;
    public Camera CameraBackground;
    public Action OnLoadLevel;

    [Header("Config")] 
    public BoardConfiguration Configuration;

	public float AparecendoSpeed = 8f;
    public bool SpawnActive = true;
    public BoardEditor Editor;
    public bool EditorMode;

    [Header("Runtime")] 
    public GameObject Foco;
    /// <summary>
    /// Advances only while Status is bsPlaying and CanMoveAndUpdate holds, so time spent in dialogs
    /// does not count; Update shows a hint once it passes 10 and resets it to 0.
    /// </summary>
    public float HintTickCount;    // Para travar e mostrar os combinar com após n segundos
    /// <summary>
    /// Counts up only while ParadoTickCount stays above 0.2; past 2 seconds Update runs
    /// ShowHint(true). FazShuffleNow sets it to -5, which holds off the next check for about 7
    /// seconds.
    /// </summary>
    public float CheckNoMoreMoves; // Verifica se existem mais movimentos possíveis  
    public BoardInfo Info;
    public BoardObjectives Objectives;
    public BoardStatistics Statistics;
    public bool WasCompleted;
    /// <summary>
    /// Moves from bsShowing to bsPlaying in StartGame, to bsCompletedWaitFinish when objectives
    /// complete or Skip is called, and to bsCompleted in LevelCompleted; FadeOut sets
    /// bsNotCompleted.
    /// </summary>
    public BoardStatus Status = BoardStatus.bsShowing;
    /// <summary>
    /// Counts down valid moves in FezMovimentoValido; at zero Update grows smoke once and refills
    /// the count through ResetMovementsToGrowSmoke.
    /// </summary>
    public int MovementsToGrowSmoke = 2;
    public Token TokenEmFoco;
    public Token TokenTouch1;
    public Token TokenTouch2;
    public Token TokenMouseOver;
    /// <summary>
    /// Update resets Statistics.BonusMultiplier to 1 and zeroes this whenever it passes 3 seconds.
    /// </summary>
    public float BonusMultiplierTickCount;
    public bool HasSmokeOnThisLevel;
    public string _Background;
    /// <summary>
    /// Cleared in Start; EstaTudoRealmenteParado and FazShuffleNow read it as the set of live
    /// tokens.
    /// </summary>
    public List<Token> TokenList = new List<Token>();
    /// <summary>
    /// Its count picks the smoke interval in ResetMovementsToGrowSmoke and caps growth in Update;
    /// GrowSmokeNow picks growth sources from it.
    /// </summary>
    public List<Token> SmokeList = new List<Token>();
    public Transform cachedTrasnform;
    /// <summary>
    /// Indexed [column, row] and sized in NewBoard from Info.TotalColunas and Info.TotalLinhas; row
    /// + 1 is the cell below, as CanMoveDown checks Linha + 1 and falls go toward higher rows.
    /// </summary>
    public BoardTab[,] Tabs;
    /// <summary>
    /// Zeroed by every bonus step and set to -1 by each final detonation, so the completion branch
    /// in Update waits until a full second has passed without either.
    /// </summary>
    public float LastMovementTickCount;
    public float LastSpawnTickCount;
    /// <summary>
    /// Grows every frame; Update zeroes it when the board is not still, and FazShuffleNow sets it
    /// to -3 so the idle checks wait out the shuffle.
    /// </summary>
    public float ParadoTickCount;
    /// <summary>
    /// Smoke stops growing once SmokeList reaches 70% of this; with 40 free tokens growth continues
    /// while fewer than 28 smokes exist.
    /// </summary>
    public int TotalTokensLivres;
    /// <summary>
    /// One-shot flag: the next ShowHint clears it and points a left arrow at tab (4, 2) instead of
    /// searching the board.
    /// </summary>
    public bool ShowingHelpSwapMode;
    /// <summary>
    /// True for the whole FazShuffleNow coroutine; Update checks it so a second shuffle cannot
    /// start during the first.
    /// </summary>
    public bool FazendoShuffle;
    public BoardTab TabFocused;
    public bool IsReplayingLevel;

    [Header("Touch")] 
    private Ray ray;
    public Token TouchedToken;
    private Vector3 LastMousePosition;

    [Header("Runtime")] 
    private bool AcabouSelectionarToken;

    /// <summary>
    /// Two-slot buffer reused by every Physics2D ray query so input handling allocates nothing;
    /// each query examines at most two hits.
    /// </summary>
    RaycastHit2D[] hitlist = new RaycastHit2D[2];
    /// <summary>
    /// Rebuilt on every ShowHint call and sorted by QtdeMatch in descending order, so index 0 is
    /// the move the hint arrow points at.
    /// </summary>
    public List<ValidMoviment> ValidMovimentList = new List<ValidMoviment>();
    public string Background
    {
        get => _Background;
        set => _Background = value;
    }

    
    public TipoToken PowerUpGenerated = TipoToken.None;

    /// <summary>
    /// -1 keeps the timer stopped; any value of 0 or more is advanced by Update each frame as
    /// elapsed seconds.
    /// </summary>
    public float TemIce = -1;
    
    /// <summary>
    /// Runs before Start and before the OnEnable coroutine first ticks, so Info.AvailableTokens and
    /// Statistics exist before anything reads them.
    /// </summary>
    public void Awake()
    {
        board = this;        
        Info.AvailableTokens = new List<string>();
        Statistics = new BoardStatistics();
        cachedTrasnform = transform;

        // Sized to the atlas count so GetSprites copies every sprite into it.
        Sprites = new Sprite[SpriteAtlas.spriteCount];
        SpriteAtlas.GetSprites(Sprites);
        foreach (var sprite in Sprites)
        {
            // Sprites from GetSprites carry a "(Clone)" suffix; stripping it lets getTokenSprite
            // match atlas names directly.
            sprite.name = sprite.name.Replace("(Clone)", "");
        }
    }

    private void Start()
    {
        if (EditorMode) // NA tela Board.scene
        {
            LoadBackground();
        }

        // Starts the level with no registered tokens; TokenList is filled by other code as tokens
        // spawn.
        TokenList.Clear();

        // SmokeList is empty at this point unless filled earlier, in which case this sets the
        // interval to 5.
        ResetMovementsToGrowSmoke();
    }

    /// <summary>
    /// Sets the number of valid moves between smoke growths: 4 in Normal mode and 2 in any other
    /// mode while smoke is on the board, or 5 when SmokeList is empty.
    /// </summary>
    private void ResetMovementsToGrowSmoke()
    {
        if (SmokeList.Count > 0)
        {
            MovementsToGrowSmoke = Main.main.player.SaveData.GameMode == GameMode.Normal ? 4 : 2;    
        }
        else
        {
            MovementsToGrowSmoke = 5;
        }
    }

    /// <summary>
    /// Maps the level number onto backgrounds 1 to 6 in a cycle, replaces the children of the
    /// background camera's first child, and instantiates the matching prefab under it.
    /// </summary>
    public void LoadBackground()
    {
        Info.Background = Info.Level;
        // Example: level 14 becomes 8 and then 2, so background 2; level 6 stays 6 and level 7
        // becomes 1.
        while (Info.Background > 6)
        {
            Info.Background -= 6;
        }

        // Levels of 0 or less never enter the loop above, so they are clamped to background 1.
        if (Info.Background < 1)
        {
            Info.Background = 1;
        }

        // The loop re-reads childCount, so it needs DestroyImmediate; a deferred Destroy would
        // leave the count unchanged and the loop would never end.
        while (CameraBackground.transform.GetChild(0).transform.childCount > 0)
        {
            DestroyImmediate(CameraBackground.transform.GetChild(0).transform.GetChild(0).gameObject);
        }

        // The prefab path is "Prefabs/Backgrounds/bk" plus the number computed above, loaded
        // through Resources.
        var go = (GameObject) Instantiate(Resources.Load("Prefabs/Backgrounds/bk" + Info.Background), CameraBackground.transform.GetChild(0));
        // Resets scale after parenting so the background is not shrunk or stretched by the
        // parent's transform.
        go.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// True when the help form is hidden, no modal dialog is open and the UI block timer has run
    /// down; it gates the hint and no-moves timers and the final LevelCompleted call.
    /// </summary>
    public bool CanMoveAndUpdate =>
        !LevelInterface.instance.formHelp.gameObject.activeSelf &&
        Dialogs.Modals.Count == 0 &&
        Main.main.BlockedUiTickCount <= 0;

    /// <summary>
    /// The tick counters at the top advance every frame in every status; the play logic runs while
    /// IsPlaying holds, which includes bsCompletedWaitFinish, and the completion branch at the end
    /// runs on its own status test.
    /// </summary>
    private void Update()
    {
        LastMovementTickCount += Time.deltaTime;
        ParadoTickCount += Time.deltaTime;
        BonusMultiplierTickCount += Time.deltaTime;
        
        // A negative TemIce means its timer is off; once set to 0 or more it accumulates seconds
        // here.
        if (TemIce >= 0)
        {
            TemIce += Time.deltaTime;
        }
        
        // Resetando Bonus Multiplier
        if (BonusMultiplierTickCount > 3)
        {
            Statistics.BonusMultiplier = 1;
            BonusMultiplierTickCount = 0;
        }
        
        // Se o desafio estiver rolando
        if (IsPlaying)
        {
            // Counts seconds since the last spawn; other code is expected to reset it.
            LastSpawnTickCount += Time.deltaTime;
            CheckFingers();

            // Cresce os Smokes
            if (MovementsToGrowSmoke <= 0 && ParadoTickCount >= 0.2f && SmokeList.Count < TotalTokensLivres * 0.7f)
            {
                // The cheap tests run first: the move countdown at zero, 0.2 seconds of stillness
                // and the smoke cap; only then is every token scanned for motion.
                if (EstaTudoRealmenteParado())
                {
                    // The countdown is refilled before growing, so a growth attempt that finds no
                    // cell still restarts the wait.
                    ResetMovementsToGrowSmoke();
                    GrowSmokeNow();
                }
            }
            
            // Verificando Closed Pattern e Hint
            if (Status == BoardStatus.bsPlaying && CanMoveAndUpdate)
            {
                // Example: with a dialog open CanMoveAndUpdate is false, so neither HintTickCount
                // nor CheckNoMoreMoves moves and no hint or shuffle can fire behind the dialog.
                HintTickCount += Time.deltaTime;

                // Verificando se existem mais movimentos possíveis
                if (ParadoTickCount <= 0.2f)
                {
                    CheckNoMoreMoves = 0;
                }
                else
                {
                    CheckNoMoreMoves += Time.deltaTime;
                }
            }

            // Mostra
            if (HintTickCount > 10 && Main.main.player.SaveData.ShowHint || (Main.main.IsCheatEnabled && Input.GetKeyDown(KeyCode.H)))
            {
                ShowHint();
                HintTickCount = 0;
            }

            // Verificando se tem mais movimentos
            if (CheckNoMoreMoves > 2 && ParadoTickCount > 0.5f && !FazendoShuffle && Statistics.TimePlaying > 5)
            {
                // Se estiver parado
                if (EstaTudoRealmenteParado())
                {
                    // ShowHint(true) searches without drawing the swap arrow; false means no swap
                    // makes a match and no focusable power-up exists, so the board is reshuffled
                    // and the no-moves label scales in over one second and back out after three
                    // more.
                    if (!ShowHint(true))
                    {
                        FazShuffle(LevelInterface.instance.labelNoValidMoves);
                        LevelInterface.instance.labelNoValidMoves.gameObject.SetActive(true);
                        LevelInterface.instance.labelNoValidMoves.transform.localScale = new Vector3(0, 0, 1);
                        LevelInterface.instance.labelNoValidMoves.transform.DOScale(Vector3.one, 1).SetEase(Ease.OutBack);
                        LevelInterface.instance.labelNoValidMoves.transform.DOScale(new Vector3(0, 0, 1), 1).SetEase(Ease.InBack).SetDelay(3).OnComplete(() =>
                        {
                            LevelInterface.instance.labelNoValidMoves.gameObject.SetActive(false);
                        });
                    }

                    // Zeroed so another no-moves check needs a fresh 2 seconds of stillness.
                    CheckNoMoreMoves = 0;
                }
                else
                {
                    // Something is still moving: the stillness timer restarts and the frame ends
                    // here, skipping the objective check and CheckHelp.
                    ParadoTickCount = 0;
                    return;
                }
            }

            // Caso tenha objetivos: se estiver completo
            if (Objectives.Completed() && Status == BoardStatus.bsPlaying && Main.main.BlockedUiTickCount <= 0)
            {
                // Completion also waits for the UI block to clear; JustCompletedEvents then
                // records moves and time as they stand at this frame.
                Status = BoardStatus.bsCompletedWaitFinish;
                JustCompletedEvents();
            }
            
            LevelInterface.instance.CheckHelp();
        }

        // Se completou os objetivos
        if (Status == BoardStatus.bsCompletedWaitFinish)
        {
            // Every frame past 0.5 seconds of quiet starts an ExplodePowerUpsFinais pass; each
            // detonation it makes sets LastMovementTickCount to -1, which holds this branch and
            // the finish below off again.
            if (LastMovementTickCount >= 0.5f)
            {
                // Acaba o Zoom-In
                global::BoardCamera.instance.AcabaZoom();
                StartCoroutine(ExplodePowerUpsFinais());
            }

            // Depois de todas as explosões
            if (LastMovementTickCount >= 1)
            {
                // Reached after a full second with no detonation; if a dialog or UI block is up
                // the frame returns and the check repeats next frame.
                if (!CanMoveAndUpdate)
                {
                    return;
                }
                LevelInterface.instance.PlayingTickCount = 0;
                LevelInterface.instance.LastHelpTickCount = 0;
                LevelInterface.instance.CheckHelp();
                // LevelCompleted changes Status, so this branch does not run again on later
                // frames.
                LevelCompleted(); // Level Cleared
            }
        }
    }

    // Rodando no final sempre que é completado...
    private IEnumerator ExplodePowerUpsFinais()
    {
        foreach (var t in Tabs)
        {
            // t.Token == false uses Unity's object-to-bool conversion, so destroyed tokens are
            // skipped along with empty tabs.
            if (t.Token == false || t.Token.IsBlocked|| t.Token.Morrendo ||
                !t.Token.Info.IsPowerUp())
            {
                continue;
            }

            if (t.Token.Info.TipoToken == TipoToken.AllOfAKind)
            {
                t.Token.Despawn();
            }
            else
            {
                t.Token.Mata(true, false, true, false);
            }

            // With -1, Update waits 1.5 seconds before the next detonation pass and 2 seconds
            // before it may finish the level.
            LastMovementTickCount = -1;
            yield return new WaitForSeconds(0.05f);
        }
        yield return null;
    }

    /// <summary>
    /// Example: a limit of 25 moves with 18 used records 7 left and 18 used; play time is truncated
    /// to whole seconds, so 41.8 seconds against a 60-second limit records 41 used and 19 left.
    /// </summary>
    private void JustCompletedEvents()
    {
        Statistics.MovementsLeftOnLevelCompleted = MovesLimit - Statistics.Movements;
        Statistics.MovementsOnLevelCompleted = Statistics.Movements;
        Statistics.TimeLeftOnLevelCompleted = TimeLimit - (int) Statistics.TimePlaying;
        Statistics.TimeOnLevelCompleted = (int) Statistics.TimePlaying;
    }

    /// <summary>
    /// Turns each move left at completion into a bonus explosive; unless extra moves were bought,
    /// coins worth 500 per remaining move fly from the moves display to the coin icon first, so 7
    /// moves left gives 3500.
    /// </summary>
    public IEnumerator GenerateBonusPowerUpFromRemainingMovesLevelCompleted()
    {
        LastMovementTickCount = 0;

        if (Statistics.BoughtExtraMoves == false)
        {
            CoinGemBonus.Spawn((board.MovesLimit - board.Statistics.Movements) * 500, 0,
                LevelInterface.instance.MovesInterface.transform.position, LevelInterface.instance.CoinsImage.transform.position,
                false, false);
        }

        // Movements grows by one every pass whether or not a token was found, so the loop always
        // runs exactly MovesLimit minus Movements times.
        while (board.Statistics.Movements < board.MovesLimit)
        {
            LastMovementTickCount = 0;
            // A pooled flyer is spawned at the moves display each pass and either animated onto a
            // token or returned to the pool below.
            var spawnBonusPowerUp = PoolManager.Pools["BoardItems"].Spawn("BonusPowerUp",
                LevelInterface.instance.MovesInterface.transform.position, Quaternion.identity).GetComponent<BonusPowerUp>();

            var token = RandomToken();
            // Draws up to 11 random tokens, stopping at the first that exists, is not blocked,
            // appearing or falling, and is of the plain Token type; if the last is refused too,
            // no token gets the bonus.
            bool Refused(Token t) => !t || t.IsBlocked || t.Aparecendo || t.Caindo || t.Info.TipoToken != TipoToken.Token;
            for (var i = 0; Refused(token) && i < 10; i++) // Se for None = Power, Lock, Crate, Ice, Null
            {
                token = RandomToken();
            }
            if (Refused(token))
                token = null;

            // Se o powerup foi gerado
            if (token)
            {
                // Blocking the chosen token makes the retry loop above skip it on later passes, so
                // no token receives two bonus explosives.
                token.BlockedReason = TokenBlockedReason.BonusPowerUp;

                // The integer Random.Range excludes its upper bound, so rnd is 0 to 3: cases 0 and
                // 1 give Bomb half the time, while FireCrack and Dynamite each come up a quarter
                // of the time.
                var rnd = Random.Range(0, 4);
                var tipoNovoPowerUp = TipoToken.Dynamite;

                switch (rnd)
                {
                    case 0:
                    case 1:
                        tipoNovoPowerUp = TipoToken.Bomb;
                        spawnBonusPowerUp.GetComponent<SpriteRenderer>().sprite = getTokenSprite("dynamite");
                        break;
                    
                    case 2:
                        tipoNovoPowerUp = TipoToken.FireCrack;
                        spawnBonusPowerUp.GetComponent<SpriteRenderer>().sprite = getTokenSprite("tnt_barrel_vertical");
                        break;
                    
                    case 3:
                        tipoNovoPowerUp = TipoToken.Dynamite;                     
                        spawnBonusPowerUp.GetComponent<SpriteRenderer>().sprite =getTokenSprite("bomb");
                        break;
                    
                }

                spawnBonusPowerUp.Animate(token, tipoNovoPowerUp);
            }
            else
            {
                // No usable token was found, so the flyer goes straight back to the BoardItems
                // pool.
                PoolManager.Pools["BoardItems"].Despawn(spawnBonusPowerUp.transform);
            }

            board.Statistics.Movements++;
            board.LastMovementTickCount = 0;

            // Failed picks skip the pause, so moves that produce nothing are used up without
            // delay.
            if (token)
            {
                yield return new WaitForSeconds(0.15f);
            }
        }

        board.LastMovementTickCount = 0;
        // The last LastMovementTickCount reset plus this one-second wait give the final animations
        // time before the caller resumes.
        yield return new WaitForSeconds(1);
    }

    /// <summary>
    /// Converts a point from the interface camera's world space to the board camera's world space
    /// through the shared viewport coordinates; BoardToInterfacePos below does the reverse.
    /// </summary>
    public Vector3 InterfaceToBoardPos(Vector3 position)
    {
        return BoardCamera.ViewportToWorldPoint(InterfaceCamera.WorldToViewportPoint(position));
    }

    public Vector3 BoardToInterfacePos(Vector3 position)
    {
        return InterfaceCamera.ViewportToWorldPoint(BoardCamera.WorldToViewportPoint(position));
    }

    public void OnEnable()
    {
        // Starts the fall and match loop each time the component is enabled.
        StartCoroutine(nameof(CheckQuedasCombinacoes));
    }

    public void OnDisable()
    {
        StopCoroutine(nameof(CheckQuedasCombinacoes));
    }

    /// <summary>
    /// Loops for as long as the coroutine runs; when IsPlaying, falls are resolved before matches
    /// so matches are tested on settled positions, and Statistics.Update runs every tick even
    /// outside play.
    /// </summary>
    public IEnumerator CheckQuedasCombinacoes()
    {
        while (true)
        {
            if (IsPlaying)
            {
                VerificaQuedas();
                VerificaCombinadosCom();
            }

            Statistics.Update();

            yield return new WaitForSeconds(0.1f);
        }
    }
    
    /// <summary>
    /// Touch and mouse share one swap selection: each finger drives its own TokenTouch slot through
    /// CheckTouch, while the mouse, used when no touch is present, drives TokenTouch1 through
    /// press, drag and release; the token methods receive the slot by ref and set or clear it.
    /// </summary>
    public void CheckFingers()
    {
        // With this set, Unity reports touches as mouse events as well; the touchCount checks
        // below keep a touch from being handled twice.
        Input.simulateMouseWithTouches = true;

        // Zero here, but added to every screen point so all rays would shift together if it were
        // changed.
        var deslocamentoMao = Vector3.zero;

        if (Input.touchCount > 0)
        {
            CheckTouch(0, ref TokenTouch1);
        }
        if (Input.touchCount > 1)
        {
            CheckTouch(1, ref TokenTouch2);
        }

        // Mouse é igual ao primeiro toque
        if (Input.touchCount == 0)
        {
            // Release branch: only a release over the token that is already TokenTouch1 is acted
            // on.
            if (Input.GetMouseButtonUp(0))
            {
                ray = BoardCamera.ScreenPointToRay(Input.mousePosition + deslocamentoMao);
                foreach (var hit in hitlist.Take(Physics2D.GetRayIntersectionNonAlloc(ray, hitlist)))
                {
                    if (hit)
                    {
                        if (hit.transform.CompareTag("Token"))
                        {
                            TouchedToken = hit.transform.GetComponent<Token>();
                            // Example: pressing token A selects it and sets
                            // AcabouSelectionarToken, so the release over A does nothing; a later
                            // press on A again leaves the flag clear, and that release sends a
                            // second touch and clears the selection.
                            if (!AcabouSelectionarToken && TouchedToken == TokenTouch1)
                            {
                                TouchedToken.OnTokenTouch(ref TokenTouch1);
                                TokenTouch1 = null;
                                TouchedToken = null;
                                AcabouSelectionarToken = false;
                            }
                        }
                    }
                }
            }
            else
            {
                if (Input.GetMouseButtonDown(0))
                {
                    ray = BoardCamera.ScreenPointToRay(Input.mousePosition + deslocamentoMao);
                    TokenMouseOver = null;
                    foreach (var hit in hitlist.Take(Physics2D.GetRayIntersectionNonAlloc(ray, hitlist)))
                    {
                        if (hit)
                        {
                            if (hit.transform.CompareTag("Token"))
                            {
                                TouchedToken = hit.transform.GetComponent<Token>();
                                // Pressing the token that is already selected sends nothing on
                                // press and leaves the flag clear, so the release branch handles
                                // it.
                                if (TouchedToken != TokenTouch1)
                                {
                                    AcabouSelectionarToken = true;
                                }

                                if (TouchedToken != TokenTouch1)
                                {
                                    TouchedToken.OnTokenTouch(ref TokenTouch1);
                                }
                                // Remembers the hovered token and pointer position so the drag
                                // branch raycasts only after the pointer moves.
                                TokenMouseOver = TouchedToken;
                                LastMousePosition = Input.mousePosition + deslocamentoMao;
                            }
                        }
                    }
                }
                else
                {
                    // Runs on frames with no press or release, whether or not the button is held,
                    // and raycasts only when the pointer has moved since the last recorded
                    // position.
                    if (LastMousePosition != Input.mousePosition + deslocamentoMao)
                    {
                        bool encontrou = false;
                        ray = BoardCamera.ScreenPointToRay(Input.mousePosition + deslocamentoMao);
                        foreach (var hit in hitlist.Take(Physics2D.GetRayIntersectionNonAlloc(ray, hitlist)))
                        {
                            if (hit)
                            {
                                if (hit.transform.CompareTag("Token"))
                                {
                                    if (TokenMouseOver == hit.transform.GetComponent<Token>())
                                    {
                                        encontrou = true;
                                    }
                                    else
                                    {
                                        TokenMouseOver = hit.transform.GetComponent<Token>();
                                        // Entering a new token with the button held sends
                                        // OnTokenTouchEnter against TokenTouch1, which is how a
                                        // drag picks the swap partner.
                                        if (TokenMouseOver && Input.GetMouseButton(0))
                                        {
                                            TokenMouseOver.OnTokenTouchEnter(ref TokenTouch1);
                                            encontrou = true;
                                        }
                                    }
                                }
                            }
                        }

                        // The pointer is over no known token, so the hovered token is forgotten
                        // and re-entering it later counts as a new enter.
                        if (!encontrou && TokenMouseOver)
                        {
                            TokenMouseOver = null;
                        }
                    }
                }
            }
        }

        // Clearing the flag whenever the button is up resets the gesture for the next press.
        if (!Input.GetMouseButton(0))
        {
            AcabouSelectionarToken = false;
        }
    }

    /// <summary>
    /// A Began touch calls OnTokenTouch on the token under the finger, and a Moved touch over a
    /// different token calls OnTokenTouchEnter; _TokenTouch is by ref so the token can set or clear
    /// the caller's TokenTouch1 or TokenTouch2.
    /// </summary>
    public void CheckTouch(int _Finger, ref Token _TokenTouch)
    {
        var deslocamentoMao = Vector2.zero;
        var touch = Input.GetTouch(_Finger);
        if (touch.phase == TouchPhase.Began)
        {
            ray = BoardCamera.ScreenPointToRay(Input.GetTouch(_Finger).position + deslocamentoMao);
            foreach (var hit in hitlist.Take(Physics2D.GetRayIntersectionNonAlloc(ray, hitlist)))
            {
                if (hit)
                {
                    if (hit.transform.CompareTag("Token"))
                    {
                        TouchedToken = hit.transform.GetComponent<Token>();
                        TouchedToken.OnTokenTouch(ref _TokenTouch);
                    }
                }
            }
        }

        if (Input.GetTouch(_Finger).phase == TouchPhase.Moved)
        {
            ray = BoardCamera.ScreenPointToRay(Input.GetTouch(_Finger).position + deslocamentoMao);
            foreach (var hit in hitlist.Take(Physics2D.GetRayIntersectionNonAlloc(ray, hitlist)))
            {
                if (hit)
                {
                    if (hit.transform.CompareTag("Token"))
                    {
                        TouchedToken = hit.transform.GetComponent<Token>();
                        // Touch drags also update the shared TokenMouseOver, the same field the
                        // mouse path uses.
                        board.TokenMouseOver = TouchedToken;     
                        if (TouchedToken != _TokenTouch)
                        {
                            TouchedToken.OnTokenTouchEnter(ref _TokenTouch);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hides the interface, fades the tabs out and shows the completed dialog after 1.5 seconds;
    /// when LogLevelsInfo is on it also starts the remote log and appends a CSV row, and it always
    /// sends an analytics event.
    /// </summary>
    private void LevelCompleted()
    {
        Status = BoardStatus.bsCompleted;

        // Esconde a interface!!!
        LevelInterface.instance.Hide();
        // FadeOut sets Status to bsNotCompleted, so that is the status left after this method
        // returns; neither value satisfies IsPlaying or the completion branch in Update.
        FadeOut();

        MasterAudio.PlaySound("sfx-frame-show", 1, null, 2);
        Dialogs.ShowDialog(LevelInterface.instance.formLevelCompleted, 1.5f);

        // Log Level Info
        if (Main.main.Config.LogLevelsInfo)
        {
            Main.main.StartCoroutine(MySqlLog.Instance.Log(this));
            // The whole file is read, the new row appended and the file rewritten; a missing file
            // starts from the header row instead.
            var filename = Path.Combine(Main.main.SaveFolder, "log.csv");
            var csvCopy = "";
            if (File.Exists(filename))
            {
                var sr = new StreamReader(filename);
                csvCopy = sr.ReadToEnd();
                sr.Close();
            }
            else
            {
                csvCopy = "Version,Username,Level,Time,Movements,Movements Left,Coin,Gems,Moves Limited,Timed,Remaining Time,Game Mode\r\n";
            }
            
            // Statistics.ToExcel supplies the row for the columns named in the header.
            csvCopy += Statistics.ToExcel();

            var sw = new StreamWriter(filename);
            sw.WriteLine(csvCopy);
            sw.Close();
        }

        // Each level gets its own event name, so level 12 sends "LevelCompleted - 12" with the
        // moves used and coin score as properties.
        var eventName = "LevelCompleted - " + Main.main.player.SaveData.Level;
        var eventProperties = new Dictionary<string, object>
        {
            { "Movements",  Statistics.MovementsOnLevelCompleted },
            { "Score", Statistics.Coins }            
        };
        Analytics.CustomEvent(eventName, eventProperties);
    }    

    /// <summary>
    /// Runs in two passes: every tab first counts its match partners, then tokens with
    /// CombinandoComTotal above 1 run FazCombinacao. Keeping the passes apart means every count is
    /// taken on the same board before any match removes tokens.
    /// </summary>
    public void VerificaCombinadosCom()
    {
        for (var c = 0; c <= Info.TotalColunas - 1; c++)
        {
            for (var r = 0; r <= Info.TotalLinhas - 1; r++)
            {
                if (Tabs[c, r] != null)
                {
                    Tabs[c, r].CheckCombinadosCom();
                }
            }
        }

        for (var c = 0; c <= Info.TotalColunas - 1; c++)
        {
            for (var r = 0; r <= Info.TotalLinhas - 1; r++)
            {
                if (Tabs[c, r] != null)
                {
                    if (Tabs[c, r].Token)
                    {
                        if (Tabs[c, r].Token.CombinandoComTotal > 1)
                        {
                            Tabs[c, r].Token.FazCombinacao();
                        } // está combinando com mais de um
                    }
                } // Tabs[c, r] != null
            } // end-For
        } // end-For
    }

    /// <summary>
    /// Returns any old tabs and their tokens to the BoardItems pool, then spawns and initialises
    /// one tab per cell using the current Info size, so Info must hold the new dimensions before
    /// this call. Objectives are replaced with a fresh empty set.
    /// </summary>
    public void NewBoard()
    {
        if (Tabs != null)
        {
            foreach (var tab in Tabs)
            {
                if (tab)
                {
                    if (tab.Token)
                    {
                        PoolManager.Pools["BoardItems"].Despawn(tab.Token.transform);
                    }

                    PoolManager.Pools["BoardItems"].Despawn(tab.transform);
                }
            }
        }

        // The array is recreated every time, so a level with a different size gets a matching
        // grid.
        Tabs = new BoardTab[Info.TotalColunas, Info.TotalLinhas];
        for (var c = 0; c < Info.TotalColunas; c++)
        {
            for (var r = 0; r < Info.TotalLinhas; r++)
            {
                var tab = PoolManager.Pools["BoardItems"].Spawn("Tab").GetComponent<BoardTab>();
                tab.transform.parent = transform;
                tab.Init(this, c, r);

                Tabs[c, r] = tab;
            }
        }

        Objectives = new BoardObjectives();
    }

    /// <summary>
    /// First marks tabs covered by a Cancela 1 tab, then fills every open cell with a random plain
    /// token.
    /// </summary>
    private void FillWithTokens()
    {
        for (var c = 0; c <= Info.TotalColunas - 1; c++)
        {
            for (var r = 0; r <= Info.TotalLinhas - 1; r++)
            {
                // A Cancela 1 tab sets Cancela 2 on the seven tabs to its right in the same row;
                // those seven cells must exist, since BoardTabinColunaLinha returns null outside
                // the grid.
                if (Tabs[c, r].Cancela == 1)
                {
                    BoardTabinColunaLinha(Tabs[c, r].Coluna + 1, Tabs[c, r].Linha).Cancela = 2;
                    BoardTabinColunaLinha(Tabs[c, r].Coluna + 2, Tabs[c, r].Linha).Cancela = 2;
                    BoardTabinColunaLinha(Tabs[c, r].Coluna + 3, Tabs[c, r].Linha).Cancela = 2;
                    BoardTabinColunaLinha(Tabs[c, r].Coluna + 4, Tabs[c, r].Linha).Cancela = 2;
                    BoardTabinColunaLinha(Tabs[c, r].Coluna + 5, Tabs[c, r].Linha).Cancela = 2;
                    BoardTabinColunaLinha(Tabs[c, r].Coluna + 6, Tabs[c, r].Linha).Cancela = 2;
                    BoardTabinColunaLinha(Tabs[c, r].Coluna + 7, Tabs[c, r].Linha).Cancela = 2;
                }
            }
        }

        for (var c = 0; c <= Info.TotalColunas - 1; c++)
        {
            for (var r = 0; r <= Info.TotalLinhas - 1; r++)
            {
                // A cell is filled when it is visible, holds nothing, is not flagged empty at
                // start, and accepts a token through PodeCairAqui(false).
                if (Tabs[c, r].Visible && !Tabs[c, r].TemAlgo() && !Tabs[c, r].Emptyatstart &&
                    Tabs[c, r].PodeCairAqui(false))
                {
                    Tabs[c, r].SpawnToken(false, TipoToken.Token, "", TabObstacle.None, "");
                }
            }
        }
    }

    /// <summary>
    /// Returns null outside the grid, on an empty tab or on an invisible one; the bounds test comes
    /// before indexing, so callers can pass neighbours such as Coluna + 3 freely.
    /// </summary>
    public Token BoardTokenInColunaLinha(int col, int row)
    {
        if (col >= 0 && row >= 0 && col <= Info.TotalColunas - 1 && row <= Info.TotalLinhas - 1 &&
            Tabs[col, row].TemAlgo() && !Tabs[col, row].IsInvisible())
        {
            return Tabs[col, row].Token;
        }

        return null;
    }

    public bool BoardTokenInColunaLinhaGrowSmoke(int col, int row)
    {
        var token = BoardTokenInColunaLinha(col, row);
        // True when a token exists there and its GrowSmoke reports true.
        return token && token.GrowSmoke();
    }

    /// <summary>
    /// Uses the same bounds test as BoardTokenInColunaLinha but, unlike it, also checks tokens on
    /// invisible tabs.
    /// </summary>
    public bool CheckTipoTokenInColunaLinha(int col, int row, TipoToken _tipo)
    {
        if (col >= 0 && row >= 0 && col <= Info.TotalColunas - 1 && row <= Info.TotalLinhas - 1 &&
            Tabs[col, row].TemAlgo())
        {
            if (Tabs[col, row].Token.Info.TipoToken == _tipo)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Bounds-checked grid access that returns the tab whether or not it holds anything, and null
    /// outside the grid.
    /// </summary>
    public BoardTab BoardTabinColunaLinha(int col, int row)
    {
        if (col >= 0 && row >= 0 && col <= Info.TotalColunas - 1 && row <= Info.TotalLinhas - 1)
        {
            return Tabs[col, row];
        }

        return null;
    }

    /// <summary>
    /// Breaks up triples lined up rightward or downward from each visible, filled cell, sweeping
    /// from the last column and row back to the first. When the starting token is a plain Token the
    /// next one along is retyped with TrocaTipo(""), otherwise the starting token itself; the
    /// do-while repeats the checks on the same cell until neither direction shows three equal
    /// TokenIds.
    /// </summary>
    public void TrocaRepetidos()
    {
        for (var col = Info.TotalColunas - 1; col >= 0; col--)
        {
            for (var row = Info.TotalLinhas - 1; row >= 0; row--)
            {
                if (Tabs[col, row].Visible == false || Tabs[col, row].Emptyatstart || !Tabs[col, row].TemToken())
                {
                    continue;
                }

                bool completou;
                do
                {
                    completou = false;
                    // Example: equal TokenIds at columns 3, 4 and 5 of a row, with a plain token
                    // at column 3, retype the token at column 4.
                    if (BoardTokenInColunaLinha(col + 1, row) != null
                        && BoardTokenInColunaLinha(col + 2, row) != null
                        && BoardTokenInColunaLinha(col + 1, row).TokenId == Tabs[col, row].Token.TokenId
                        && BoardTokenInColunaLinha(col + 2, row).TokenId == Tabs[col, row].Token.TokenId
                    )
                    {
                        if (Tabs[col, row].Token.Info.TipoToken == TipoToken.Token)
                        {
                            Tabs[col + 1, row].Token.TrocaTipo("");
                        }
                        else
                        {
                            Tabs[col, row].Token.TrocaTipo("");
                        }

                        completou = true;
                    }

                    if (BoardTokenInColunaLinha(col, row + 1) != null
                        && BoardTokenInColunaLinha(col, row + 2) != null
                        && BoardTokenInColunaLinha(col, row + 1).TokenId == Tabs[col, row].Token.TokenId
                        && BoardTokenInColunaLinha(col, row + 2).TokenId == Tabs[col, row].Token.TokenId
                    )
                    {
                        if (Tabs[col, row].Token.Info.TipoToken == TipoToken.Token)
                        {
                            Tabs[col, row + 1].Token.TrocaTipo("");
                        }
                        else
                        {
                            Tabs[col, row].Token.TrocaTipo("");
                        }

                        completou = true;
                    }
                } while (completou);
            }
        }
    }

    /// <summary>
    /// Cells outside the grid count as empty, and so do invisible tabs.
    /// </summary>
    private bool EmptyTab(int acol, int arow)
    {
        if (acol > Info.TotalColunas - 1 || arow > Info.TotalLinhas - 1 || acol < 0 || arow < 0)
        {
            return true;
        }

        return Tabs[acol, arow].IsInvisible();
    }

    /// <summary>
    /// Clears every Spawn flag, then in each column looks at the first visible tab from row 0 down;
    /// it becomes a spawn point unless it has NoSpawn, is a warp entry or exit, or
    /// NaoTemComoEscorrerAqui is false.
    /// </summary>
    private void CreateSpawn()
    {
        for (var c = 0; c <= Info.TotalColunas - 1; c++)
        {
            for (var r = 0; r <= Info.TotalLinhas - 1; r++)
            {
                Tabs[c, r].Spawn = false;
            }

        }

        for (var col = 0; col <= Info.TotalColunas - 1; col++)
        {
            bool sai = false;
            for (var row = 0; row <= Info.TotalLinhas - 1; row++)
            {
                if (!sai && Tabs[col, row].Visible)
                {
                    if (!Tabs[col, row].NoSpawn && !Tabs[col, row].IsWarpInOut && Tabs[col, row].NaoTemComoEscorrerAqui())
                    {
                        Tabs[col, row].Spawn = true;
                    }

                    // Set after the first visible tab whether or not it became a spawn, so no
                    // lower tab in the column is ever marked.
                    sai = true;
                }
            }
        }
    }

    /// <summary>
    /// True when the cell holds a token on a visible tab and both the token's PodeCair() and its
    /// Info.PodeCair allow falling; each &amp;&amp; stops further calls once false. Any exception
    /// during the checks is logged with the coordinates and leaves the result false.
    /// </summary>
    private bool TemObjetoPodeCair(int aColuna, int aLinha)
    {
        var algo = false;
        try
        {
            if (aColuna <= Info.TotalColunas - 1 && aLinha <= Info.TotalLinhas - 1)
            {
                if (Tabs[aColuna, aLinha] != null)
                {
                    var tab = Tabs[aColuna, aLinha];
                    algo = !tab.IsInvisible();
                    algo = algo && tab.TemAlgo();
                    algo = algo && tab.Token.PodeCair();
                    algo = algo && tab.Token.Info.PodeCair;
                }
            }
        }
        catch
        {
            Debug.Log(aColuna + " - " + aLinha);
        }

        return algo;
    }

    /// <summary>
    /// Runs a vertical phase and then a diagonal phase, each repeated until a full scan moves
    /// nothing; the vertical scan goes top row to second-to-last, columns right to left. A drop
    /// breaks out of that row's column scan, the row scan continues, and the set loop flag forces
    /// another full pass.
    /// </summary>
    public void VerificaQuedas()
    {
        // Se tem alguma queda possível, repete o loop
        // faz a verificação novamente
        // enquanto na verificação encontrar uma queda possível
        bool loopQueda = true;
        while (loopQueda)
        {
            loopQueda = false;

            // Queda vertical
            for (var row = 0; row <= Info.TotalLinhas - 2; row++)
            {
                // Verificação de queda vertical
                for (var col = Info.TotalColunas - 1; col >= 0; col--)
                {
                    //  Verifica se pode trocar para baixo
                    if (TemObjetoPodeCair(col, row))
                    {
                        // Principal
                        if (Tabs[col, row].PrecisaVerificarPuloLinhasEmBranco())
                        {
                            // S O Q U E D A
                            // S óvertical
                            // O objeto está sozinho
                            // Q ueda para baixo em três posições

                            if (BoardTabinColunaLinha(col, row + 1)?.IsInvisible() == true)
                            {
                                // Example: a token at row 3 with row 4 invisible lands on row 5
                                // when PodeCairAqui(true) accepts it; the blocks below cover two,
                                // three and four invisible rows in a row.
                                if (BoardTabinColunaLinha(col, row + 2) &&
                                    Tabs[col, row + 2].PodeCairAqui(true))
                                {
                                    DerrubaObjeto(Tabs[col, row].Token, col, row + 2);
                                    loopQueda = true;
                                    break;
                                }
                            }

                            // S O Q U E D A
                            // S óvertical
                            // O objeto está sozinho
                            // Q ueda para baixo em quatro posições
                            if (BoardTabinColunaLinha(col, row + 1)?.IsInvisible() == true)
                            {
                                if (BoardTabinColunaLinha(col, row + 2)?.IsInvisible() == true)
                                {
                                    if (BoardTabinColunaLinha(col, row + 3) &&
                                        Tabs[col, row + 3].PodeCairAqui(true))
                                    {
                                        DerrubaObjeto(Tabs[col, row].Token, col, row + 3);
                                        loopQueda = true;
                                        break;
                                    }
                                }
                            }

                            // S O Q U E D A
                            // S óvertical
                            // O objeto está sozinho
                            // Q ueda para baixo em cinco posições
                            if (BoardTabinColunaLinha(col, row + 1)?.IsInvisible() == true)
                            {
                                if (BoardTabinColunaLinha(col, row + 2)?.IsInvisible() == true)
                                {
                                    if (BoardTabinColunaLinha(col, row + 3)?.IsInvisible() == true)
                                    {
                                        if (BoardTabinColunaLinha(col, row + 4) &&
                                            Tabs[col, row + 4].PodeCairAqui(true))
                                        {
                                            DerrubaObjeto(Tabs[col, row].Token, col, row + 4);
                                            loopQueda = true;
                                            break;
                                        }
                                    }
                                }
                            }

                            // S O Q U E D A
                            // S óvertical
                            // O objeto está sozinho
                            // Q ueda para baixo em seis posições
                            if (BoardTabinColunaLinha(col, row + 1)?.IsInvisible() == true)
                            {
                                if (BoardTabinColunaLinha(col, row + 2)?.IsInvisible() == true)
                                {
                                    if (BoardTabinColunaLinha(col, row + 3)?.IsInvisible() == true)
                                    {
                                        if (BoardTabinColunaLinha(col, row + 4)?.IsInvisible() == true)
                                        {
                                            if (BoardTabinColunaLinha(col, row + 5) &&
                                                Tabs[col, row + 5].PodeCairAqui(true))
                                            {
                                                DerrubaObjeto(Tabs[col, row].Token, col, row + 5);
                                                loopQueda = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The loop body runs once, with i equal to row + 1; the token moves
                        // straight down when that cell accepts it, and row stops at TotalLinhas -
                        // 2, so the index is always inside the grid.
                        for (var i = row + 1; i <= row + 1; i++)
                        {
                            if (Tabs[col, i].PodeCairAqui(false))
                            {
                                DerrubaObjeto(Tabs[col, row].Token, col, row + 1);
                                loopQueda = true;
                                break;
                            }

                            if (Tabs[col, i].Visible && !Tabs[col, i].TemObjectoPodePular())
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        // Queda Diagonal
        loopQueda = true;
        while (loopQueda)
        {
            loopQueda = false;
            // Runs after the vertical phase has settled, so sliding sideways is tried only where
            // nothing can drop straight down; lower-left is tried before lower-right.
            for (var col = Info.TotalColunas - 1; col >= 0; col--)
            {
                for (var row = 0; row <= Info.TotalLinhas - 2; row++)
                {
                    if (TemObjetoPodeCair(col, row))
                    {
                        if (Tabs[col, row].Token && Tabs[col, row].Token.PodeEscorrerPraLateral())
                        {
                            if (PodeCairOuEscorrerPelasLaterais(col - 1, row + 1))
                            {
                                // The token must also report NaPosicaoAnexado before it slides.
                                if (!Tabs[col, row].Token || Tabs[col, row].Token.NaPosicaoAnexado())
                                {
                                    DerrubaObjeto(Tabs[col, row].Token, col - 1, row + 1);
                                    loopQueda = true;
                                    break;
                                }
                            }

                            if (PodeCairOuEscorrerPelasLaterais(col + 1, row + 1))
                            {
                                if (!Tabs[col, row].Token || Tabs[col, row].Token.NaPosicaoAnexado())
                                {
                                    DerrubaObjeto(Tabs[col, row].Token, col + 1, row + 1);
                                    loopQueda = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A diagonal target must exist, accept a falling token through PodeCairAqui(false) and accept
    /// one arriving from the side.
    /// </summary>
    private bool PodeCairOuEscorrerPelasLaterais(int coluna, int linha)
    {
        var boardTab = BoardTabinColunaLinha(coluna, linha);

        if (!boardTab)
        {
            return false;
        }
        return boardTab.PodeCairAqui(false) &&
               boardTab.PodeReceberEscorrendoLaterais();
    }

    /// <summary>
    /// Does nothing when given a null token.
    /// </summary>
    private void DerrubaObjeto(Token AToken, int Col, int Row)
    {
        if (AToken != null)
        {
            AToken.Derruba(Col, Row);
        }
    }

    /// <summary>
    /// Applies exactly the same rule as TemObjetoPodeCair.
    /// </summary>
    private bool TemObjetoPodeEscorrerLaterais(int AColuna, int ALinha)
    {
        return TemObjetoPodeCair(AColuna, ALinha);
    }

    /// <summary>
    /// For each focusable token and each direction it may move, asks CombinaCom whether it would
    /// match two tokens around the cell it swaps into, covering straight lines, L-shapes and
    /// landing between two; moves go into ValidMovimentList. It returns true if any move or a
    /// focusable power-up exists, and draws the arrow unless onlyCheck is set.
    /// </summary>
    public bool ShowHint(bool onlyCheck = false)
    {
        if (ShowingHelpSwapMode)
        {
            ShowingHelpSwapMode = false;
            LevelInterface.instance.HintArrow.Show(HintArrowDirection.Left, BoardTabinColunaLinha(4, 2).transform.position);
            return true;
        }

        ValidMovimentList.Clear();

        Token token = null;

        foreach (var t in Tabs)
        {
            if (!t.Token)
            {
                continue;
            }

            token = t.Token;
            if (!token.PodeFocar(true))
            {
                continue;
            }

            if (token.CanMoveRight)
            {
                if (TemAlgoLivraParaMover(BoardTokenInColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha)))
                {
                    // Example: a token at column 2 swaps into column 3, and the tokens at columns
                    // 4 and 5 of the same row are checked for a line of three.
                    if (token.CombinaCom(new[]
                    {
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna + 2, token.Anexadoem.Linha),
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna + 3, token.Anexadoem.Linha)
                    }, true))
                    {
                        ValidMovimentList.Add(new ValidMoviment(token.Anexadoem,
                            BoardTabinColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha), HintArrowDirection.Right));
                    }
                }

                // The column patterns need the swap partner to be focusable: two below the new
                // cell, one above and one below, and two above.
                if (BoardTokenInColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha) &&
                    BoardTokenInColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha).PodeFocar(true))
                {
                    if (token.CombinaCom(new[]
                    {
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha + 1),
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha + 2)
                    }, false, false, true))
                    {
                        ValidMovimentList.Add(new ValidMoviment(token.Anexadoem,
                            BoardTabinColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha), HintArrowDirection.Right));
                    }

                    // The between-two case also needs the token above to be able to move down and
                    // the token below to be able to move up.
                    if (token.CombinaCom(new[]
                        {
                            BoardTokenInColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha - 1),
                            BoardTokenInColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha + 1)
                        }) && BoardTokenInColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha - 1).CanMoveDown &&
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha + 1).CanMoveUp)
                    {
                        ValidMovimentList.Add(new ValidMoviment(token.Anexadoem,
                            BoardTabinColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha), HintArrowDirection.Right));
                    }

                    if (token.CombinaCom(new[]
                    {
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha - 1),
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha - 2)
                    }, false, false, false, true))
                    {
                        ValidMovimentList.Add(new ValidMoviment(token.Anexadoem,
                            BoardTabinColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha), HintArrowDirection.Right));
                    }
                }
            }

            // Mirror of the rightward checks: the token lands on Coluna - 1 and is tested against
            // columns - 2 and - 3 and the column patterns there.
            if (token.CanMoveLeft)
            {
                if (TemAlgoLivraParaMover(BoardTokenInColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha)))
                {
                    if (token.CombinaCom(new[]
                    {
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna - 2, token.Anexadoem.Linha),
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna - 3, token.Anexadoem.Linha)
                    }, false, true))
                    {
                        ValidMovimentList.Add(new ValidMoviment(token.Anexadoem,
                            BoardTabinColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha), HintArrowDirection.Left));
                    }
                }

                if (BoardTokenInColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha) &&
                    BoardTokenInColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha).PodeFocar(true))
                {
                    if (token.CombinaCom(new[]
                    {
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha + 1),
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha + 2)
                    }, false, false, true))
                    {
                        ValidMovimentList.Add(new ValidMoviment(token.Anexadoem,
                            BoardTabinColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha), HintArrowDirection.Left));
                    }

                    if (token.CombinaCom(new[]
                        {
                            BoardTokenInColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha - 1),
                            BoardTokenInColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha + 1)
                        }) && BoardTokenInColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha - 1).CanMoveDown &&
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha + 1).CanMoveUp)
                    {
                        ValidMovimentList.Add(new ValidMoviment(token.Anexadoem,
                            BoardTabinColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha), HintArrowDirection.Left));
                    }

                    if (token.CombinaCom(new[]
                    {
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha - 1),
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha - 2)
                    }, false, false, false, true))
                    {
                        ValidMovimentList.Add(new ValidMoviment(token.Anexadoem,
                            BoardTabinColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha), HintArrowDirection.Left));
                    }
                }
            }

            // Moving up lands on Linha - 1, and that row is tested two to the right, one on each
            // side, and two to the left, plus Linha - 2 and - 3 for a vertical line above.
            if (token.CanMoveUp)
            {
                if (BoardTokenInColunaLinha(token.Anexadoem.Coluna, token.Anexadoem.Linha - 1) &&
                    BoardTokenInColunaLinha(token.Anexadoem.Coluna, token.Anexadoem.Linha - 1).PodeFocar(true))
                {
                    if (token.CombinaCom(new[]
                    {
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha - 1),
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna + 2, token.Anexadoem.Linha - 1)
                    }, true))
                    {
                        ValidMovimentList.Add(new ValidMoviment(token.Anexadoem,
                            BoardTabinColunaLinha(token.Anexadoem.Coluna, token.Anexadoem.Linha - 1), HintArrowDirection.Up));
                    }

                    if (token.CombinaCom(new[]
                        {
                            BoardTokenInColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha - 1),
                            BoardTokenInColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha - 1)
                        }) && BoardTokenInColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha - 1).CanMoveRight &&
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha - 1).CanMoveLeft)
                    {
                        ValidMovimentList.Add(new ValidMoviment(token.Anexadoem,
                            BoardTabinColunaLinha(token.Anexadoem.Coluna, token.Anexadoem.Linha - 1), HintArrowDirection.Up));
                    }

                    if (token.CombinaCom(new[]
                    {
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha - 1),
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna - 2, token.Anexadoem.Linha - 1)
                    }, false, true))
                    {
                        ValidMovimentList.Add(new ValidMoviment(token.Anexadoem,
                            BoardTabinColunaLinha(token.Anexadoem.Coluna, token.Anexadoem.Linha - 1), HintArrowDirection.Up));
                    }

                    if (token.CombinaCom(new[]
                    {
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna, token.Anexadoem.Linha - 2),
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna, token.Anexadoem.Linha - 3)
                    }, false, false, false, true))
                    {
                        ValidMovimentList.Add(new ValidMoviment(token.Anexadoem,
                            BoardTabinColunaLinha(token.Anexadoem.Coluna, token.Anexadoem.Linha - 1), HintArrowDirection.Up));
                    }
                }
            }

            // Moving down lands on Linha + 1 and tests the same three row shapes there, plus Linha
            // + 2 and + 3 for a vertical line below.
            if (token.CanMoveDown)
            {
                if (BoardTokenInColunaLinha(token.Anexadoem.Coluna, token.Anexadoem.Linha + 1) &&
                    BoardTokenInColunaLinha(token.Anexadoem.Coluna, token.Anexadoem.Linha + 1).PodeFocar(true))
                {
                    if (token.CombinaCom(new[]
                    {
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha + 1),
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna + 2, token.Anexadoem.Linha + 1)
                    }, true))
                    {
                        ValidMovimentList.Add(new ValidMoviment(token.Anexadoem,
                            BoardTabinColunaLinha(token.Anexadoem.Coluna, token.Anexadoem.Linha + 1), HintArrowDirection.Down));
                    }

                    if (token.CombinaCom(new[]
                        {
                            BoardTokenInColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha + 1),
                            BoardTokenInColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha + 1)
                        }) && BoardTokenInColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha + 1).CanMoveRight &&
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna + 1, token.Anexadoem.Linha + 1).CanMoveLeft)
                    {
                        ValidMovimentList.Add(new ValidMoviment(token.Anexadoem,
                            BoardTabinColunaLinha(token.Anexadoem.Coluna, token.Anexadoem.Linha + 1), HintArrowDirection.Down));
                    }

                    if (token.CombinaCom(new[]
                    {
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna - 1, token.Anexadoem.Linha + 1),
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna - 2, token.Anexadoem.Linha + 1)
                    }, false, true))
                    {
                        ValidMovimentList.Add(new ValidMoviment(token.Anexadoem,
                            BoardTabinColunaLinha(token.Anexadoem.Coluna, token.Anexadoem.Linha + 1), HintArrowDirection.Down));
                    }

                    if (token.CombinaCom(new[]
                    {
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna, token.Anexadoem.Linha + 2),
                        BoardTokenInColunaLinha(token.Anexadoem.Coluna, token.Anexadoem.Linha + 3)
                    }, false, false, true))
                    {
                        ValidMovimentList.Add(new ValidMoviment(token.Anexadoem,
                            BoardTabinColunaLinha(token.Anexadoem.Coluna, token.Anexadoem.Linha + 1), HintArrowDirection.Down));
                    }
                }
            }
        }

        // Sorting ascending and reversing leaves the largest QtdeMatch at index 0; List.Sort is
        // not stable, so the order among equal counts is not fixed.
        ValidMovimentList.Sort((a, b) => a.QtdeMatch.CompareTo(b.QtdeMatch));
        ValidMovimentList.Reverse();
    
        if (ValidMovimentList.Count > 0)
        {
            if (!onlyCheck)
            {
                LevelInterface.instance.HintArrow.Show(ValidMovimentList[0].HintArrowDirection, ValidMovimentList[0].Origem.transform.position);
            }

            return true;
        }
        
        else
        {
            // With no matching swap, any focusable power-up counts as a move, so a board with only
            // power-ups left is not reshuffled.
            foreach (var tab in board.Tabs)
            {
                if (!tab.Token)
                {
                    continue;
                }

                token = tab.Token;
                if (token.PodeFocar(true) && token.Info.IsPowerUp())
                {
                    if (!onlyCheck)
                    {
                        LevelInterface.instance.HintArrowPowerUp.transform.position = token.transform.position;
                        LevelInterface.instance.HintArrowPowerUp.gameObject.SetActive(true);
                    }

                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// A swap partner must exist, be able to fall, not be held by a pattern and be selectable; the
    /// Unity bool test after the null test also rejects destroyed tokens.
    /// </summary>
    private bool TemAlgoLivraParaMover(Token boardTokenInColunaLinha)
    {
        return boardTokenInColunaLinha != null && boardTokenInColunaLinha
               && boardTokenInColunaLinha.Info.PodeCair
               && boardTokenInColunaLinha.PresoPattern == TabObstacle.None
               && !boardTokenInColunaLinha.Info.NaoPodeSelecionar;
    }

    /// <summary>
    /// Each tab appears after 0.5 seconds plus a tenth of its distance from cell (5, 5), so the
    /// board grows from there: tab (5, 5) at 0.5 and tab (0, 0) at about 1.21 seconds. The UI stays
    /// blocked for the longest delay, measured over all tabs, and OnComplete runs when it ends.
    /// </summary>
    public void FadeIn(Action OnComplete)
    {
        BoardCamera.enabled = true;

        float TimeOfVisibility = 0.1f;
        float MaxTimeOfVisibility = 0;

        MasterAudio.PlaySound("City Builder - MFX 6 Board", 1, null, .5f);
        foreach (var t in Tabs)
        {
            TimeOfVisibility = 0.5f + Vector2.Distance(new Vector2(t.Coluna, t.Linha), new Vector2(5, 5)) / 10f;
            if (MaxTimeOfVisibility < TimeOfVisibility)
            {
                MaxTimeOfVisibility = TimeOfVisibility;
            }

            if (t.Visible)
            {
                t.FadeIn(TimeOfVisibility, 0.3f);
            }
        }

        Main.main.SetBlockedUITickCount(MaxTimeOfVisibility);
        DOVirtual.DelayedCall(MaxTimeOfVisibility, () => {
            OnComplete?.Invoke();
        });
    }

    /// <summary>
    /// Sets bsNotCompleted, then fades visible tabs with a delay of a tenth of their distance from
    /// (TotalColunas, 7); with 9 columns, tab (8, 7) goes after 0.1 seconds and tab (0, 0) after
    /// about 1.14.
    /// </summary>
    public void FadeOut()
    {
        Status = BoardStatus.bsNotCompleted;
        foreach (var t in Tabs)
        {
            if (t.Visible)
            {
                t.FadeOut(Vector2.Distance(new Vector2(t.Coluna, t.Linha), new Vector2(Info.TotalColunas, 7)) / 10f);
            }
        }
    }
    /// <summary>
    /// TrocaRepetidos runs twice because its backward sweep can create a new triple with cells it
    /// has already passed; the second sweep gets a chance to break it.
    /// </summary>
    public void StartGame()
    {
        Status = BoardStatus.bsPlaying;

        TrocaRepetidos();
        TrocaRepetidos();

        if (LevelInterface.instance)
        {
            LevelInterface.instance.Show();
        }
    }

    /// <summary>
    /// Refreshes statistics, marks spawn tabs from scratch and then fills every open cell with a
    /// token.
    /// </summary>
    public void StartBoard()
    {
        Statistics.Update();
        CreateSpawn();
        FillWithTokens();
    }

    /// <summary>
    /// Jumps straight to the completion wait, so Update detonates remaining power-ups and finishes
    /// as it does for a normal completion; Statistics.Skipped records that the level was skipped.
    /// </summary>
    public void Skip()
    {
        Statistics.Skipped = true;
        Status = BoardStatus.bsCompletedWaitFinish;
        JustCompletedEvents();
    }

    private Token RandomToken()
    {
        return Token.RandomToken();
    }

    /// <summary>
    /// Counts one move; the smoke countdown drops while smoke is on the board, or in Expert mode on
    /// a smoke level even after every smoke is cleared.
    /// </summary>
    public void FezMovimentoValido()
    {
        if (SmokeList.Count > 0 ||
            Main.main.player.SaveData.GameMode == GameMode.Expert && HasSmokeOnThisLevel)
        {
            MovementsToGrowSmoke--;
        }
        
        Statistics.Movements++;
    }

    /// <summary>
    /// Collects smokes still attached to visible tabs, or one random token if none remain, shuffles
    /// them and stops at the first whose CheckGrowSmoke succeeds, so each call grows smoke in at
    /// most one place.
    /// </summary>
    private void GrowSmokeNow()
    {
        var listOfTabsWithSmoke = new List<Token>();
        foreach (var smoke in SmokeList)
        {
            if (!smoke || !smoke.Anexadoem || smoke.Anexadoem.IsInvisible())
            {
                continue;
            }

            listOfTabsWithSmoke.Add(smoke);
        }

        if (listOfTabsWithSmoke.Count == 0)
        {
            listOfTabsWithSmoke.Add(RandomToken());
        }

        listOfTabsWithSmoke.Shuffle<Token>();
        foreach (var smoke in listOfTabsWithSmoke)
        {
            if (smoke && smoke.CheckGrowSmoke())
            {
                return;
            }
        }
    }

    
    /// <summary>
    /// Linear search by name over Sprites, then SpritesSmoke; an unknown id is logged and returned
    /// as null.
    /// </summary>
    public Sprite getTokenSprite(string spriteId)
    {
         
        var sprite = Sprites.FirstOrDefault(sprite => sprite.name == spriteId);
        if (!sprite)
        {
            sprite = SpritesSmoke.FirstOrDefault(sprite => sprite.name == spriteId);
        }

        if (!sprite)
        {
            Debug.LogError($"Sprite {spriteId} no found!");
        }
        
        return sprite;
    }

    /// <summary>
    /// Runs the shuffle as a coroutine on this board so it spans several seconds without blocking
    /// the frame.
    /// </summary>
    public void FazShuffle(TextAnimation _labelMessage)
    {
        StartCoroutine(FazShuffleNow(_labelMessage));
    }

    /// <summary>
    /// Blocks the UI for 4.5 seconds and pushes CheckNoMoreMoves to -5 and ParadoTickCount to -3 so
    /// the no-moves and smoke checks wait; attached, fall-capable, active plain tokens are shuffled
    /// with a seed taken from whole seconds of Time.time.
    /// </summary>
    private IEnumerator FazShuffleNow(TextAnimation _labelMessage)
    {
        MasterAudio.PlaySound("sfx_shuffle");

        Main.main.SetBlockedUITickCount(4.5f);
        var tokensToShuffle = new List<Token>();
        FazendoShuffle = true;

        CheckNoMoreMoves = -5;
        ParadoTickCount = -3;

        tokensToShuffle.AddRange(TokenList
            .Where(t => (t && t.Anexadoem && t.PodeCair() && (t.Info.TipoToken == TipoToken.Token) && t.isActiveAndEnabled)));
                
        tokensToShuffle.Shuffle(new System.Random((int)Time.time));

        _labelMessage.gameObject.SetActive(true);
        _labelMessage.StopAllAnimations(true);
        _labelMessage.PlayAnim(0);

        // Swinging Red Letters
        yield return new WaitForSeconds(1);

        // Pairs tokens from the end: with 7 tokens the pairs are 6 and 5, 4 and 3, 2 and 1,
        // leaving index 0; a pair is skipped when either token is already swapping.
        for (var c = tokensToShuffle.Count - 1; c >= 0; c -= 2)
        {
            var t1 = tokensToShuffle[c];
            Token t2 = null;
            if (c > 0)
            {
                t2 = tokensToShuffle[c - 1];
            }

            if (t1 && t2)
            {
                if (!t1.FazendoShuffleCom && !t2.FazendoShuffleCom)
                {
                    board.StartCoroutine(t1.FazShuffleCom(t2));
                }
            }
        }

        // The token at index 0 runs FazShuffleCom against itself unless it is already swapping,
        // which covers the one left over from an odd count.
        if (tokensToShuffle.Count > 0 && !tokensToShuffle[0].FazendoShuffleCom)
        {
            board.StartCoroutine(tokensToShuffle[0].FazShuffleCom(tokensToShuffle[0]));
        }

        // Swinging Exchanging Tokens
        yield return new WaitForSeconds(2);

        // The one-second label, two seconds of swaps and one second of exit animation total 4
        // seconds, inside the 4.5-second UI block.
        _labelMessage.PlayAnim(1);

        // Out Red Letter
        yield return new WaitForSeconds(1);
        _labelMessage.gameObject.SetActive(false);
        FazendoShuffle = false;
    }

    /// <summary>
    /// The board counts as still when every live token whose Info allows falling and that no
    /// pattern holds also returns true from PodeCair(); the first that returns false ends the scan
    /// with false.
    /// </summary>
    public bool EstaTudoRealmenteParado()
    {
        var ok = true;
        foreach (var t in board.TokenList)
        {
            if (t == null || !t.Info.PodeCair || t.PresoPattern != TabObstacle.None ||
                t.PodeCair() != false)
            {
                continue;
            }

            ok = false;
            break;
        }

        return ok;
    }

    public bool HasMovementsAvailable()
    {
        // Always true outside moves-limited games; otherwise true while a move remains, so a limit
        // of 20 with 19 used gives true and with 20 used gives false.
        return (Main.main.player.SaveData.GameType != GameType.MovesLimited || MovesLimit - board.Statistics.Movements > 0);
    }
    
    public bool HasTimeLeft()
    {
        // Always true outside timed games; otherwise compares against unrounded play time, so a
        // 60-second limit with 59.5 seconds played still gives true.
        return (Main.main.player.SaveData.GameType != GameType.Timed || TimeLimit - board.Statistics.TimePlaying > 0);
    }

    public bool IsReadyToPlay()
    {
        // Needs no UI block, bsPlaying status and the interface's Playing flag; unlike IsPlaying
        // it excludes bsCompletedWaitFinish.
        return !Main.main.IsUiBlocked && Status == BoardStatus.bsPlaying && LevelInterface.instance.Playing;
    }

    /// <summary>
    /// False when no LevelInterface instance exists; it includes bsCompletedWaitFinish so input and
    /// the fall loop keep running while the final explosions play out.
    /// </summary>
    public bool IsPlaying => (LevelInterface.instance?.Playing ?? false) && (Status == BoardStatus.bsPlaying || Status == BoardStatus.bsCompletedWaitFinish);
    
    public int MovesLimit
    {
        // Normal reads MovementsLimit, Expert reads MovementsLimitExpert and any other mode reads
        // MovementsLimitAdvanced.
        get => Main.main.player.SaveData.GameMode switch
        {
            GameMode.Normal => board.Info.MovementsLimit,
            GameMode.Expert => board.Info.MovementsLimitExpert,
            _ => board.Info.MovementsLimitAdvanced
        };
        // Writes the field of the current mode.
        set
        {
            if (Main.main.player.SaveData.GameMode == GameMode.Normal)
            {
                board.Info.MovementsLimit = value;
            }
            
            if (Main.main.player.SaveData.GameMode == GameMode.Expert)
            {
                board.Info.MovementsLimitExpert = value;
            }

            if (Main.main.player.SaveData.GameMode == GameMode.Advanced)
            {
                board.Info.MovementsLimitAdvanced = value;
            }
        }
    }    
    
    public int TimeLimit
    {
        // Picks the time limit by mode the same way MovesLimit picks moves, falling back to
        // TimeLimitAdvanced.
        get => Main.main.player.SaveData.GameMode switch
        {
            GameMode.Normal => board.Info.TimeLimit,
            GameMode.Expert => board.Info.TimeLimitExpert,
            _ => board.Info.TimeLimitAdvanced
        };
        // Writes the matching mode's field.
        set
        {
            if (Main.main.player.SaveData.GameMode == GameMode.Normal)
            {
                board.Info.TimeLimit = value;
            }
            
            if (Main.main.player.SaveData.GameMode == GameMode.Expert)
            {
                board.Info.TimeLimitExpert = value;
            }

            if (Main.main.player.SaveData.GameMode == GameMode.Advanced)
            {
                board.Info.TimeLimitAdvanced = value;
            }
        }
    }    
}
