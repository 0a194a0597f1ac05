/*
 * Runs one piece on the match-three board, whether it is a plain token, a power-up or an obstacle
 * piece. Each frame, Update slides the piece toward the cell it is attached to and fades it in or
 * out through Alpha, and UpdateRoutines handles warps, building collapse, belt bombs and editor
 * state. Touches call TrocaPosicoes, which swaps two adjacent pieces. When the move tween ends,
 * AcabouSwap rescans runs with CheckCombinandoCom and then resolves a match through FazCombinacao,
 * fires power-ups or swaps back. Hits go through Mata, which lets the piece's obstacle or the cell
 * absorb them before the piece fades and returns to the "BoardItems" pool. OnSpawned and Init set
 * up a pooled instance, OnDespawned spawns any pending power-up and counts objectives, and flags
 * such as EmMovimento, AnimandoTween, BlockedReason, Morrendo and Aparecendo decide which actions
 * are allowed at a given moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Thinksquirrel.CShake;
using DarkTonic.MasterAudio;
using DG.Tweening;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Info.TipoToken decides which of the behaviours below apply: plain tokens match, power-ups
/// explode, and obstacle types break in stages.
/// </summary>
public class Token : MonoBehaviour
{
    /// <summary>
    /// Shared target scale for tokenSprite: OnSpawned resets to it and the power-up grow tween in
    /// Init ends on it.
    /// </summary>
    public static Vector3 DefaultTokenScale = new Vector3(1f, 1f, 1f);

    /// <summary>
    /// Holds the piece type, sprite name and the PodeMorrer, PodeCair and NaoPodeSelecionar flags
    /// that most checks in this class read.
    /// </summary>
    [Header("Config")] public TokenInfo Info;

    public SpriteRenderer tokenSprite;

    public SpriteRenderer tokenSpriteUpLayer;

    /// <summary>
    /// Only one of the three snowflake sprites is active at a time, chosen by SnowFlakeLife in
    /// UpdateSmokeSnowFlakeSprites (3, 2 or 1).
    /// </summary>
    public SpriteRenderer SnowFlakeSprite3;

    public SpriteRenderer SnowFlakeSprite2;

    public SpriteRenderer SnowFlakeSprite1;

    public SpriteRenderer SpriteTNT;

    /// <summary>
    /// Shown only for BeltBomb pieces; Init toggles it from the piece type.
    /// </summary>
    public SpriteRenderer SpriteBelt;

    public SpriteRenderer SpriteBeltUp;

    public SpriteRenderer SpriteBeltDown;

    public SpriteRenderer SpriteBeltLeft;

    public SpriteRenderer SpriteBeltRight;

    /// <summary>
    /// Shows TNTCurrentPower for BeltBomb pieces, refreshed every frame in UpdateRoutines.
    /// </summary>
    public TextMeshPro BeltNumber;

    /// <summary>
    /// Used while ice forms: FadeInIce drives its liquify value from 1 to 0 and then swaps it for
    /// the Obstacle sprite; IceHideEffect does the reverse in FadeOut.
    /// </summary>
    [Header("Effects")] public SpriteRenderer IceEffect;

    public SpriteRenderer IceHideEffect;

    /// <summary>
    /// Filled by CheckCombinandoComSeEstiverNessaPosicao with same-kind pieces left and right of a
    /// candidate cell; cleared when it holds fewer than two.
    /// </summary>
    [Header("Combinando")] [SerializeField]
    private List<Token> _combinandoComHintColuna = new List<Token>();

    /// <summary>
    /// Same as the list above but for pieces above and below the candidate cell.
    /// </summary>
    [SerializeField] private List<Token> _combinandoComHintLinha = new List<Token>();

    /// <summary>
    /// FocoPoderTop and NotValid are toggled each frame in UpdateRoutines from the power-up bar
    /// state; LabelDebug is shown in editor mode when TokenFixo is set.
    /// </summary>
    [Header("Editor")] public GameObject FocoPoder;
    public GameObject FocoPoderTop;
    public GameObject NotValid;
    public TextMeshPro EditorLabel;
    public TextMeshPro LabelDebug;
    public Animator ObstacleAnimator;

    /// <summary>
    /// Endless squash loop started in Init for power-ups; OnDisable kills it so a pooled instance
    /// does not keep animating.
    /// </summary>
    [NonSerialized] public Tweener tokenSpriteTween;

    /// <summary>
    /// Endless wobble rotation loop started alongside tokenSpriteTween and killed in OnDisable the
    /// same way.
    /// </summary>
    [NonSerialized] public Tweener tokenSpriteTween2;

    [Header("Obstacles")] public SpriteRenderer Obstacle;
    public SpriteRenderer ObstacleFront;
    public SpriteRenderer Smoke;

    /// <summary>
    /// Pieces this one currently lines up with, the union of the row and column runs found by the
    /// last CheckCombinandoCom; its Count is CombinandoComTotal.
    /// </summary>
    [SerializeField] private List<Token> _combinandoCom;

    /// <summary>
    /// Index of the sprite name in Board.board.Info.AvailableTokens for plain tokens, -1 for every
    /// other type; two pieces match only when these ids are equal.
    /// </summary>
    [Header("Runtime")] public int TokenId;
    /// <summary>
    /// For BeltBomb pieces, the BeltTNT piece whose countdown they show; ExplodeTNT finds its belt
    /// pieces by scanning for this reference.
    /// </summary>
    public Token BeltTNT;
    /// <summary>
    /// Countdown of a BeltTNT piece: OnSpawned sets it to 5, each ExplodeTNT run lowers it by one,
    /// and at 0 the linked belt pieces and the TNT explode.
    /// </summary>
    public int BeltTNTPower = 0;

    /// <summary>
    /// Backing field of Anexadoem; TrocaPosicoes and OnDespawned write it directly to skip the
    /// setter's side effects.
    /// </summary>
    [SerializeField] private BoardTab _anexadoem;

    /// <summary>
    /// The cell held before the last change of Anexadoem. It stays set after Despawn detaches the
    /// piece, so OnDespawned can still spawn a pending power-up there.
    /// </summary>
    [SerializeField] private BoardTab _lastanexasdoem;

    /// <summary>
    /// Backing field of PresoPattern, the obstacle sitting over this piece.
    /// </summary>
    [SerializeField] private TabObstacle _presoPattern;
    

    /// <summary>
    /// Any value other than None makes IsBlocked true, which stops sliding, selection, falling and
    /// Mata.
    /// </summary>
    public TokenBlockedReason BlockedReason ;
    

    /// <summary>
    /// True while fading in; Update raises Alpha until it reaches 1, then clears this flag.
    /// </summary>
    public bool Aparecendo = true;

    /// <summary>
    /// Multiplied with the cell sprite's alpha each frame to get the alpha of every sprite on this
    /// piece.
    /// </summary>
    public float Alpha = 1;

    /// <summary>
    /// True while a DOTween move owned by this piece runs; Update then skips its own position
    /// catch-up so the two do not fight.
    /// </summary>
    public bool AnimandoTween;

    public bool TokenFixo;

    /// <summary>
    /// Set by Derruba when the piece starts falling; the frame it lands it arms the bounce through
    /// NeedCheckPrecisaQuicar.
    /// </summary>
    public bool Caindo;

    /// <summary>
    /// Fade-out in progress; ExplodePowerUp also uses it as a guard so a power-up explodes at most
    /// once per spawn.
    /// </summary>
    public bool Morrendo = false;

    /// <summary>
    /// Passed to QuebraSeTiverAlgo on the four neighbouring cells when this piece hits its sides.
    /// </summary>
    public int BlockedID;

    /// <summary>
    /// Frame countdown, lowered by one per Update while playing. The Anexadoem setter sets it to 5,
    /// spawning sets 2 and sliding keeps it at 1; PodeFocar needs it at 0, so a piece is never
    /// selectable for a few frames after it moves.
    /// </summary>
    public int EmMovimento;

    /// <summary>
    /// Seconds counter lowered in UpdateRoutines; while positive the piece can neither combine nor
    /// fall.
    /// </summary>
    private float BlockedMatchTickCount;

    /// <summary>
    /// Seconds spent detached in UpdateRoutines; once past 3 the piece removes itself.
    /// </summary>
    private float DesanexadoTickCount;

    /// <summary>
    /// Hits a snowflake has left: Init sets 1, 2 or 3 from the game mode, and BreakSnowFlake lowers
    /// it.
    /// </summary>
    public float SnowFlakeLife = 3;

    /// <summary>
    /// Countdown value last shown by a BeltBomb; when it differs from BeltTNT.BeltTNTPower,
    /// UpdateRoutines plays the flash and takes the new value.
    /// </summary>
    public int TNTCurrentPower = -1;

    /// <summary>
    /// Scales the fade-out speed applied to Alpha in Update while Morrendo is set.
    /// </summary>
    public float FadeOutMultiplier = 1f;

    /// <summary>
    /// Pieces found left and right of this one in the same row by CheckCombinandoCom, kept only
    /// when there are at least two.
    /// </summary>
    [Header("RuntimeConfig")] private List<Token> CombinandoComColuna;

    /// <summary>
    /// Pieces found above and below this one in the same column by CheckCombinandoCom, kept only
    /// when there are at least two.
    /// </summary>
    private List<Token> CombinandoComLinha;

    /// <summary>
    /// Partner during a shuffle, set both ways by FazShuffleCom; UpdateRoutines drops it once the
    /// partner is inactive or no longer points back.
    /// </summary>
    public Token FazendoShuffleCom;

    /// <summary>
    /// Partner during a player swap, set both ways by TrocaPosicoes and cleared at the end of
    /// AcabouSwap; while set, Update does not slide the piece.
    /// </summary>
    public Token FazendoSwapCom;

    /// <summary>
    /// Power-up type that OnDespawned spawns in the last cell; set on the target piece of a 4+
    /// match or a power-up combo.
    /// </summary>
    public TipoToken SpawnAoMorrer = TipoToken.None;

    /// <summary>
    /// Frames left before the landing bounce check in Update; set to 4 when a falling piece reaches
    /// its cell, reset to 0 by Derruba.
    /// </summary>
    private int NeedCheckPrecisaQuicar;

    public Token TokenForCheckHint;

    private TokenSelecionadoEffect _TokenSelecionadoEffect;

    private Transform _transform;

    private bool JaQuebrouCoisasEmbaixo;

    /// <summary>
    /// Grows with time while EmMovimento is positive and shrinks back otherwise; the landing bounce
    /// plays only when it is above 0.05 s, so short nudges do not bounce.
    /// </summary>
    private float MovimentoTime = 0f;

    /// <summary>
    /// Extra z rotation, set through TweenRotation, added to the counter-rotation applied in
    /// UpdateRoutines.
    /// </summary>
    private float Rotation;

    /// <summary>
    /// Seconds since the piece last moved. Sliding resets it to 0 and a swap sets it to -1, so
    /// swapped pieces have the smallest value when FazCombinacao picks the cell that receives a
    /// power-up. UpdateRoutines also uses it to give PodeCair back after 1 s.
    /// </summary>
    public float TempoParado;

    /// <summary>
    /// Reset at the start of every Update; set by QuebraAnexadoLaterais so CheckCorners hits the
    /// neighbours at most once per frame.
    /// </summary>
    public bool JaChecouLaterais;

    /// <summary>
    /// Set by FazCombinacao on matched pieces and cleared at the start of UpdateRoutines; while it
    /// is set, sliding does not reset TempoParado.
    /// </summary>
    private bool Combinando;

    /// <summary>
    /// True during the landing bounce tween, so Update's hover scale easing leaves the scale alone.
    /// </summary>
    private bool Quicando;

    public Transform cashedTransform;


    /// <summary>
    /// Keeps the piece and its cell pointing at each other. The old cell is remembered in
    /// _lastanexasdoem and loses its Token link only when the new value is a different cell. The
    /// new cell gets this piece, EmMovimento is set to 5 and the board's movement timer restarts.
    /// </summary>
    public BoardTab Anexadoem
    {
        get => _anexadoem;
        set
        {
            if (_anexadoem)
            {
                _lastanexasdoem = _anexadoem;
            }

            if (value == null && Info.TipoToken == TipoToken.RollingRock) value = null;
            // Without the inequality check, assigning the same cell again would clear that cell's
            // Token right before setting it back.
            if (_anexadoem != null && _anexadoem != value)
            {
                _anexadoem.Token = null;
            }

            _anexadoem = value;
            if (_anexadoem != null)
            {
                _anexadoem.Token = this;
                _anexadoem.OldColor = Color.black;
                // Five frames of EmMovimento keep the piece out of PodeFocar right after it
                // changes cell.
                EmMovimento = 5;
                Board.board.LastMovementTickCount = 0;
            }
        }
    }


    /// <summary>
    /// Shows the Obstacle sprite for every obstacle except smoke, which has its own renderer. Bar
    /// and Ice start from their first-stage sprites, and Ice also resets Board.board.TemIce. Smoke
    /// recomputes the smoke borders around the cell, which needs Anexadoem to be set first, so Init
    /// assigns the cell before this property.
    /// </summary>
    public TabObstacle PresoPattern
    {
        get => _presoPattern;
        set
        {
            _presoPattern = value;
            Obstacle.gameObject.SetActive(_presoPattern != TabObstacle.None &&
                                          _presoPattern != TabObstacle.Smoke);
            Smoke.gameObject.SetActive(_presoPattern == TabObstacle.Smoke);

            switch (_presoPattern)
            {
                case TabObstacle.Bar:
                    Obstacle.sprite = Board.board.getTokenSprite("bar0");
                    break;
                case TabObstacle.Ice:
                    Obstacle.sprite = Board.board.getTokenSprite("ice04");
                    Board.board.TemIce = 0;
                    break;
                case TabObstacle.Smoke:
                    UpdateSmokeBorders();
                    break;
            }
        }
    }

    /// <summary>
    /// Each smoke sprite depends on which neighbours are smoke. When this piece gains or loses
    /// smoke, all eight surrounding pieces and this one pick their sprites again.
    /// </summary>
    private void UpdateSmokeBorders()
    {
        if (Anexadoem.Left)
            if (Anexadoem.Left.Token)
                Anexadoem.Left.Token.UpdateSmokeSnowFlakeSprites();
        if (Anexadoem.UpLeft)
            if (Anexadoem.UpLeft.Token)
                Anexadoem.UpLeft.Token.UpdateSmokeSnowFlakeSprites();
        if (Anexadoem.Up)
            if (Anexadoem.Up.Token)
                Anexadoem.Up.Token.UpdateSmokeSnowFlakeSprites();
        if (Anexadoem.UpRight)
            if (Anexadoem.UpRight.Token)
                Anexadoem.UpRight.Token.UpdateSmokeSnowFlakeSprites();
        if (Anexadoem.Right)
            if (Anexadoem.Right.Token)
                Anexadoem.Right.Token.UpdateSmokeSnowFlakeSprites();
        if (Anexadoem.DownRight)
            if (Anexadoem.DownRight.Token)
                Anexadoem.DownRight.Token.UpdateSmokeSnowFlakeSprites();
        if (Anexadoem.Down)
            if (Anexadoem.Down.Token)
                Anexadoem.Down.Token.UpdateSmokeSnowFlakeSprites();
        if (Anexadoem.DownLeft)
            if (Anexadoem.DownLeft.Token)
                Anexadoem.DownLeft.Token.UpdateSmokeSnowFlakeSprites();

        UpdateSmokeSnowFlakeSprites();
    }

    /// <summary>
    /// Runs once per pooled instance, so the lists allocated here are reused and only cleared
    /// between spawns.
    /// </summary>
    private void Awake()
    {
        cashedTransform = transform;
        _TokenSelecionadoEffect = gameObject.GetComponent<TokenSelecionadoEffect>();
        _combinandoCom = new List<Token>();
        CombinandoComLinha = new List<Token>();
        CombinandoComColuna = new List<Token>();
        _transform = transform;
    }

    /// <summary>
    /// Hands this cell to SnowFlakeExplode and always returns true; AcabouSwap uses the result to
    /// know a snowflake went off.
    /// </summary>
    public bool ExplodeSnowFlake()
    {
        SnowFlakeExplode.Explode(Anexadoem);
        return true;
    }

    /// <summary>
    /// Fires this power-up once; Morrendo makes later calls return false. An AllOfAKind piece
    /// swapped with a partner goes to UseAllOfAKind instead. Otherwise it builds the list of hit
    /// cells for the type, spawns a staggered particle per visible target, then scales and kills
    /// this cell's piece and plays camera effects.
    /// </summary>
    private bool ExplodePowerUp(TipoToken tipoToken = TipoToken.NoToken, Token token = null)
    {
        if (Morrendo) return false;
        Morrendo = true;

        // With the default argument the piece explodes as its own type; callers pass a different
        // type, as ExplodeTNT does with Bomb.
        if (tipoToken == TipoToken.NoToken) tipoToken = Info.TipoToken;
        if (Info.TipoToken == TipoToken.AllOfAKind && token)
            return UseAllOfAKind(token);

        List<BoardTab> targets = new List<BoardTab>();
        switch (tipoToken)
        {
            // Bomb hits the eight surrounding cells.
            case TipoToken.Bomb:
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna, Anexadoem.Linha - 1));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna, Anexadoem.Linha + 1));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna - 1, Anexadoem.Linha));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna - 1, Anexadoem.Linha - 1));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna - 1, Anexadoem.Linha + 1));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna + 1, Anexadoem.Linha));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna + 1, Anexadoem.Linha - 1));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna + 1, Anexadoem.Linha + 1));
                break;
            // Dynamite hits 20 cells: the 5x5 square around the piece minus its centre and the
            // four cells one column and two rows away.
            case TipoToken.Dynamite:
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna, Anexadoem.Linha - 1));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna, Anexadoem.Linha + 1));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna, Anexadoem.Linha - 2));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna, Anexadoem.Linha + 2));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna - 1, Anexadoem.Linha));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna - 1, Anexadoem.Linha - 1));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna - 1, Anexadoem.Linha + 1));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna + 1, Anexadoem.Linha));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna + 1, Anexadoem.Linha - 1));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna + 1, Anexadoem.Linha + 1));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna - 2, Anexadoem.Linha));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna - 2, Anexadoem.Linha - 1));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna - 2, Anexadoem.Linha + 1));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna - 2, Anexadoem.Linha - 2));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna - 2, Anexadoem.Linha + 2));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna + 2, Anexadoem.Linha));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna + 2, Anexadoem.Linha - 1));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna + 2, Anexadoem.Linha + 1));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna + 2, Anexadoem.Linha - 2));
                targets.Add(Board.board.BoardTabinColunaLinha(Anexadoem.Coluna + 2, Anexadoem.Linha + 2));
                break;
            // FireCrack sends four projectiles out from this cell and removes the piece at once,
            // so it skips the particle and camera code below.
            case TipoToken.FireCrack:
                MasterAudio.PlaySound("sfx_firecrack");
                FireCrack.Spawn(FireCrackDirection.Left, Anexadoem);
                FireCrack.Spawn(FireCrackDirection.Right, Anexadoem);
                FireCrack.Spawn(FireCrackDirection.Up, Anexadoem);
                FireCrack.Spawn(FireCrackDirection.Down, Anexadoem);
                Extermina();
                return true;
        }


        // Each target gets a delay from a counter for its side, chosen column first, then row.
        // Each counter grows by 0.015 s per hit. For a Bomb the three cells in the column at
        // Coluna + 1 get 0.015, 0.03 and 0.045 s, and the single cells directly above and below
        // get 0.015 s each.
        float incremental = 0.015f;
        float left = incremental;
        float right = incremental;
        float top = incremental;
        float down = incremental;
        float delay = 0;
        foreach (BoardTab tab in targets)
        {
            // Null or invisible cells get no particle and do not advance any counter.
            if (tab && !tab.IsInvisible())
            {
                if (Anexadoem.Coluna < tab.Coluna)
                {
                    delay = left;
                    left += incremental;
                }
                else if (Anexadoem.Coluna > tab.Coluna)
                {
                    delay = right;
                    right += incremental;
                }
                else if (Anexadoem.Linha > tab.Linha)
                {
                    delay = top;
                    top += incremental;
                }
                else if (Anexadoem.Linha < tab.Linha)
                {
                    delay = down;
                    down += incremental;
                }

                BombParticle.Spawn(tab, delay, transform.position);
            }
        }

        BombExplosion.Spawn(transform.position);
        // delay holds the value given to the last visible target in the list, 0.045 s for a Bomb
        // with all neighbours present.
        Anexadoem.ScaleUpDownAndKillToken(delay);
        CameraPlay.CurrentCamera = Board.board.BoardCamera;
        // Bomb gets a smaller pinch and shockwave; every other type that reaches here gets the
        // larger one.
        if (tipoToken == TipoToken.Bomb)
        {
            CameraPlay.Pinch(CameraPlay.PosScreenX(transform.position), CameraPlay.PosScreenY(transform.position), 0.2f,
                0.05f);
            CameraPlay.Shockwave(CameraPlay.PosScreenX(transform.position), CameraPlay.PosScreenY(transform.position),
                1, 0.25f);
        }
        else
        {
            CameraPlay.Pinch(CameraPlay.PosScreenX(transform.position), CameraPlay.PosScreenY(transform.position), 0.2f,
                0.2f);
            CameraPlay.Shockwave(CameraPlay.PosScreenX(transform.position), CameraPlay.PosScreenY(transform.position),
                1, 1);
        }

        CameraShake.ShakeAll();

        return true;
    }

    /// <summary>
    /// Replaces the list contents with every plain token on the board whose TokenId equals that of
    /// _token, _token included if it is plain.
    /// </summary>
    public void AllSimilarTokens(ref List<Token> tokensList, Token _token)
    {
        tokensList.Clear();
        tokensList.AddRange(Board.board.TokenList.Where(t =>
            t.TokenId == _token.TokenId && t.Info.TipoToken == TipoToken.Token));
    }

    /// <summary>
    /// Spawns the AllOfAKind effect over the same-kind pieces, in shuffled order, from this piece's
    /// position, then makes this piece killable and removes it. Returns false and keeps the piece
    /// when no such pieces exist.
    /// </summary>
    private bool UseAllOfAKind(Token token)
    {
        List<Token> similarTokens = new List<Token>();
        AllSimilarTokens(ref similarTokens, token);

        if (similarTokens.Count > 0)
        {
            similarTokens.Shuffle();
            AllOfAKind.Spawn(ref similarTokens, _transform.position);

            Info.PodeMorrer = true;
            Extermina();
            return true;
        }

        return false;
    }

    /// <summary>
    /// True for the five building piece types; also used when shaping the building overlay and in
    /// ExplodeBeltBulding.
    /// </summary>
    public bool IsBulding => Info.TipoToken == TipoToken.building_window ||
                             Info.TipoToken == TipoToken.building_nowindow ||
                             Info.TipoToken == TipoToken.broke_window0 ||
                             Info.TipoToken == TipoToken.broke_window1 ||
                             Info.TipoToken == TipoToken.broke_window2;

    public bool PodeSerMorto()
    {
        return Info.PodeMorrer;
    }

    /// <summary>
    /// Removes the piece from the board's token list and kills the idle tweens, so a disabled
    /// pooled instance no longer affects the board or animates.
    /// </summary>
    public void OnDisable()
    {
        Board.board.TokenList.Remove(this);
        if (tokenSpriteTween != null)
        {
            tokenSpriteTween.Kill();
            tokenSpriteTween = null;
        }

        if (tokenSpriteTween2 != null)
        {
            tokenSpriteTween2.Kill();
            tokenSpriteTween2 = null;
        }
    }


    /// <summary>
    /// Pooled instances keep every field from their last use, so this resets visuals, flags and
    /// timers to a fresh state. It registers the piece in Board.board.TokenList last. The
    /// type-specific setup happens later in Init.
    /// </summary>
    public void OnSpawned()
    {
        tokenSpriteTween = null;
        tokenSpriteTween2 = null;
        FazendoShuffleCom = null;
        FazendoSwapCom = null;
        tokenSpriteUpLayer.transform.localPosition = Vector3.zero;
        tokenSpriteUpLayer.transform.gameObject.SetActive(false);
        SpriteTNT.gameObject.SetActive(false);
        SpriteBeltRight.gameObject.SetActive(false);
        SpriteBeltLeft.gameObject.SetActive(false);
        SpriteBeltUp.gameObject.SetActive(false);
        SpriteBeltDown.gameObject.SetActive(false);
        SpriteBelt.gameObject.SetActive(false);
        tokenSpriteUpLayer.gameObject.SetActive(false);
        Smoke.gameObject.SetActive(false);
        BeltTNTPower = 5;
        IceEffect.gameObject.SetActive(false);
        IceHideEffect.gameObject.SetActive(false);

        // Sorting order 5 is the normal layer; FazShuffleCom raises it to 1000 for the duration of
        // a shuffle and EndShuffle puts it back.
        tokenSprite.enabled = true;
        tokenSprite.transform.localScale = DefaultTokenScale;
        tokenSprite.color = Color.white;
        tokenSprite.sortingOrder = 5;
        SnowFlakeSprite3.color = Color.white;
        SnowFlakeSprite3.sortingOrder = 5;
        SnowFlakeSprite2.color = Color.white;
        SnowFlakeSprite2.sortingOrder = 5;
        SnowFlakeSprite1.color = Color.white;
        SnowFlakeSprite1.sortingOrder = 5;
        SnowFlakeSprite1.gameObject.SetActive(false);
        SnowFlakeSprite2.gameObject.SetActive(false);
        SnowFlakeSprite3.gameObject.SetActive(false);
        SnowFlakeLife = 3;

        Quicando = false;
        Obstacle.transform.localScale = Vector3.one;

        ObstacleFront.gameObject.SetActive(false);
        TokenFixo = false;
        JaChecouLaterais = false;
        PresoPattern = TabObstacle.None;
        BlockedID = 0;
        Info.PodeCair = true;
        transform.eulerAngles = new Vector3(0, 0, 0);
        FadeOutMultiplier = 1;
        transform.localScale = new Vector3(1, 1, 1);
        Board.board.ParadoTickCount = 0;
        // EmMovimento 2 and Aparecendo true keep a new piece unselectable until it has faded in
        // and settled.
        EmMovimento = 2;
        TempoParado = 0;
        Aparecendo = true;
        AnimandoTween = false;
        Morrendo = false;
        BlockedReason = TokenBlockedReason.None;
        JaQuebrouCoisasEmbaixo = false;
        SpawnAoMorrer = TipoToken.None;
        Rotation = 0;
        PresoPattern = TabObstacle.None;

        Board.board.TokenList.Add(this);
    }

    /// <summary>
    /// Despawn has already detached the piece, so the cell it left is found through
    /// _lastanexasdoem, with the current cell used only when nothing was remembered. A pending
    /// SpawnAoMorrer power-up is created there and recorded as the board's PowerUpGenerated.
    /// </summary>
    public void OnDespawned()
    {
        BoardTab boardToSpawn = _lastanexasdoem;
        if (!boardToSpawn)
            boardToSpawn = Anexadoem;

        if (boardToSpawn)
        {
            switch (SpawnAoMorrer)
            {
                case TipoToken.Bomb:
                    Board.board.PowerUpGenerated = TipoToken.Bomb;
                    Board.board.Tabs[boardToSpawn.Coluna, boardToSpawn.Linha].SpawnToken(true, TipoToken.Bomb);
                    break;
                case TipoToken.Dynamite:
                    Board.board.PowerUpGenerated = TipoToken.Dynamite;
                    Board.board.Tabs[boardToSpawn.Coluna, boardToSpawn.Linha].SpawnToken(true, TipoToken.Dynamite);
                    break;
                case TipoToken.FireCrack:
                    Board.board.PowerUpGenerated = TipoToken.FireCrack;
                    Board.board.Tabs[boardToSpawn.Coluna, boardToSpawn.Linha].SpawnToken(true, TipoToken.FireCrack);
                    break;
                case TipoToken.AllOfAKind:
                    Board.board.PowerUpGenerated = TipoToken.AllOfAKind;
                    Board.board.Tabs[boardToSpawn.Coluna, boardToSpawn.Linha].SpawnToken(true, TipoToken.AllOfAKind);
                    break;
            }
        }

        // When the piece is still attached, the cell's link is cleared only if the cell still
        // points to this piece; otherwise only the piece's own reference is dropped, so another
        // piece's link survives.
        if (Anexadoem)
        {
            if (Anexadoem.Token == this)
                Anexadoem = null;
            else
                _anexadoem = null;
        }

        _combinandoCom.Clear();
        CombinandoComColuna.Clear();
        CombinandoComLinha.Clear();
        Board.board.TokenList.Remove(this);

        // Plain tokens are counted in statistics on every despawn, whether or not a match caused
        // it.
        if (Info.TipoToken == TipoToken.Token) Board.board.Statistics.Tokens++;
        if (Info.TipoToken == TipoToken.Token) Board.board.TotalTokensLivres--;

        // Objective counters for bricks, signs and earth move only while a level is in play.
        if (Board.board.IsPlaying)
        {
            switch (Info.TipoToken)
            {
                case TipoToken.Brick:
                    Board.board.Objectives.Brick.QtdeCompleted++;
                    break;
                case TipoToken.Sign:
                    Board.board.Objectives.Sign.QtdeCompleted++;
                    break;
                case TipoToken.Earth:
                    Board.board.Objectives.Earth.QtdeCompleted++;
                    break;
            }
        }
    }

    /// <summary>
    /// Picks one plain token at random among those that can fall right now; returns null when there
    /// is none.
    /// </summary>
    public static Token RandomToken()
    {
        List<Token> tokens = new List<Token>();
        foreach (Token token in Board.board.TokenList)
            if (token && token.PodeCair() && token.Info.TipoToken == TipoToken.Token)
                tokens.Add(token);

        if (tokens.Count > 0)
            return tokens[UnityEngine.Random.Range(0, tokens.Count)];

        return null;
    }

    /// <summary>
    /// Prefers, at random, any non-plain piece that is idle and unblocked. If there are none, it
    /// falls back to plain tokens under an obstacle or sitting on a cell with a special token.
    /// Returns null when both groups are empty.
    /// </summary>
    public static Token RandomTokenPreso()
    {
        List<Token> tokens = new List<Token>();
        List<Token> tokenscomObstaculo = new List<Token>();
        foreach (Token token in Board.board.TokenList)
        {
            if (token && token.Info.TipoToken != TipoToken.Token)
            {
                if (!token.Aparecendo && !token.AnimandoTween && !token.Morrendo && !token.IsBlocked &&
                    token.BlockedMatchTickCount <= 0 && !DOTween.IsTweening(token.transform))
                {
                    tokens.Add(token);
                }
            }
            else if (token && token.Info.TipoToken == TipoToken.Token)
            {
                if (token.PresoPattern != TabObstacle.None || token.Anexadoem.SpecialToken ||
                    token.Anexadoem.SpecialToken2)

                    tokenscomObstaculo.Add(token);
            }
        }

        if (tokens.Count > 0)
            return tokens[UnityEngine.Random.Range(0, tokens.Count)];

        if (tokenscomObstaculo.Count > 0)
            return tokenscomObstaculo[UnityEngine.Random.Range(0, tokenscomObstaculo.Count)];

        return null;
    }


    /// <summary>
    /// The click sound plays before any of the checks below, so rejected touches still make a
    /// sound.
    /// </summary>
    public void OnTokenTouch(ref Token lastTokenTouched)
    {
        PlayTokenSfx();

        if (Board.board.Status != BoardStatus.bsPlaying || Main.main.BlockedUiTickCount > 0) return;
        if (!Board.board.HasMovementsAvailable()) return;
        if (EventSystem.current.IsPointerOverGameObject()) return;
        // Tapping an already selected power-up again makes it explode; it is then Morrendo, so
        // PodeFocar fails and the selection is left alone.
        if (Info.IsPowerUp() && lastTokenTouched == this)
            ExplodePowerUp();

        if (PodeFocar())
        {
            // A touch next to the current selection swaps the two pieces and clears the selection.
            if (EstaDoLadinho(lastTokenTouched))
            {
                TrocaPosicoes(lastTokenTouched);
                lastTokenTouched = null;
                return;
            }

            // Otherwise the touch toggles selection: a new piece becomes the selection, and
            // touching the selected piece again clears it.
            lastTokenTouched = lastTokenTouched != this ? this : null;
        }
    }

    /// <summary>
    /// An obstacle over the piece picks the sound first; otherwise the piece type does, and any
    /// other type falls through to the default click.
    /// </summary>
    private void PlayTokenSfx()
    {
        switch (PresoPattern)
        {
            case TabObstacle.Bar:
                MasterAudio.PlaySound("sfx_metal");
                return;
            case TabObstacle.Smoke:
                MasterAudio.PlaySound("sfx_smoke_grow");
                return;
            case TabObstacle.Ice:
                MasterAudio.PlaySound("sfx_ice");
                return;
        }

        switch (Info.TipoToken)
        {
            case TipoToken.Brick:
                MasterAudio.PlaySound("sfx_brick");
                return;
            case TipoToken.RollingRock:
            case TipoToken.Sign:
                MasterAudio.PlaySound("sfx_metal");
                return;
            case TipoToken.Cone:
                MasterAudio.PlaySound("sfx_wood_squeak");
                return;
            case TipoToken.Earth:
            case TipoToken.EarthGem:
                MasterAudio.PlaySound("sfx_earth");
                return;
            case TipoToken.SnowFlake:
            case TipoToken.Bomb:
            case TipoToken.Dynamite:
            case TipoToken.FireCrack:
                MasterAudio.PlaySound("sfx_token_click");
                return;
        }

        MasterAudio.PlaySound("sfx_token_click");
    }

    /// <summary>
    /// Drag-over path: swaps with the selected piece when it is adjacent, without the board status,
    /// UI or move checks that OnTokenTouch makes.
    /// </summary>
    public void OnTokenTouchEnter(ref Token _LastTokenTouched)
    {
        if (PodeFocar() && _LastTokenTouched != null)
        {
            if (EstaDoLadinho(_LastTokenTouched))
            {
                TrocaPosicoes(_LastTokenTouched);
                _LastTokenTouched = null;
                return;
            }
        }
    }

    /// <summary>
    /// Swaps the cells of two pieces right away, then tweens them over 0.2 s. Only the forward swap
    /// calls AcabouSwap when its tween ends; the swap back with Voltando set only animates, so a
    /// failed move does not loop.
    /// </summary>
    private void TrocaPosicoes(Token trocaCom, bool Voltando = false)
    {
        if (!Board.board.HasMovementsAvailable()) return;
        // -1 makes both swapped pieces the ones with the smallest TempoParado, so a power-up made
        // by this move appears at one of them.
        trocaCom.TempoParado = -1;
        TempoParado = -1;
        Board.board.ParadoTickCount = 0;

        FazendoSwapCom = trocaCom;
        trocaCom.FazendoSwapCom = this;
        BoardTab _hisBoardTab = trocaCom.Anexadoem;
        BoardTab _myBoardTab = Anexadoem;

        if (!_hisBoardTab || !_myBoardTab) return;
        // Both backing fields are cleared first so the setter does not unlink cells. Without this,
        // assigning trocaCom's new cell would clear _hisBoardTab.Token, which by then already
        // points to this piece.
        trocaCom._anexadoem = null;
        _anexadoem = null;

        Anexadoem = _hisBoardTab;
        trocaCom.Anexadoem = _myBoardTab;


        if (!Voltando)
        {
            transform.DOMove(trocaCom.transform.position, 0.2f)
                .SetEase(Ease.OutSine)
                .OnStart(() => { AnimandoTween = true; })
                .OnComplete(() =>
                {
                    AnimandoTween = false;
                    AcabouSwap();
                });
        }
        else
        {
            transform.DOMove(trocaCom.transform.position, 0.2f)
                .SetEase(Ease.OutSine)
                .OnStart(() => { AnimandoTween = true; })
                .OnComplete(() => { AnimandoTween = false; });
        }

        // The partner tween reads this piece's position before this piece has moved, because
        // DOTween starts moving on later frames.
        trocaCom.transform.DOMove(transform.position, 0.2f)
            .SetEase(Ease.OutSine)
            .OnStart(() => { trocaCom.AnimandoTween = true; })
            .OnComplete(() => { trocaCom.AnimandoTween = false; });


        MasterAudio.PlaySound("sfx_token_swap");
        MasterAudio.PlaySound("sfx_token_move");
    }

    /// <summary>
    /// Runs when the forward swap tween ends. It recomputes both pieces' runs, finishes pending
    /// tweens, then handles, in order, power-up combos, moves with no run on either side, and moves
    /// where a run formed.
    /// </summary>
    private void AcabouSwap()
    {
        Board.board.ParadoTickCount = 0;
        Board.board.CheckNoMoreMoves = 0;
        AnimandoTween = false;
        FazendoSwapCom.AnimandoTween = false;
        TempoParado = 0;
        FazendoSwapCom.TempoParado = 0;
        CheckCombinandoCom();
        FazendoSwapCom.CheckCombinandoCom();
        transform.DOKill(true);
        FazendoSwapCom.transform.DOKill(true);

        //Todos os modos de combinacao do poder
        if (Info.TipoToken == TipoToken.Bomb && FazendoSwapCom.Info.TipoToken == TipoToken.Bomb)
        {
            Board.board.FezMovimentoValido();
            SpawnAoMorrer = TipoToken.Dynamite;
            FazendoSwapCom.GeneratePowerUpAnimation(this);
            GeneratePowerUpAnimation(this);
            MasterAudio.PlaySound("sfx_generatesuperpowerup");
            return;
        }
        else if (Info.TipoToken == TipoToken.Bomb && FazendoSwapCom.Info.TipoToken == TipoToken.FireCrack ||
                 Info.TipoToken == TipoToken.FireCrack && FazendoSwapCom.Info.TipoToken == TipoToken.Bomb)
        {
            Board.board.FezMovimentoValido();
            SpawnAoMorrer = TipoToken.AllOfAKind;
            FazendoSwapCom.GeneratePowerUpAnimation(this);
            GeneratePowerUpAnimation(this);
            MasterAudio.PlaySound("sfx_generatesuperpowerup");
            return;
        }

        // With no run on either side, snowflakes explode first, then power-ups, and plain pieces
        // swap back.
        if (CombinandoComTotal == 0 && FazendoSwapCom.CombinandoComTotal == 0)
        {
            if (Info.TipoToken == TipoToken.SnowFlake)
            {
                ExplodeSnowFlake();

                if (FazendoSwapCom.Info.TipoToken == TipoToken.SnowFlake)
                {
                    FazendoSwapCom.ExplodeSnowFlake();
                }
            }
            else if (FazendoSwapCom.Info.TipoToken == TipoToken.SnowFlake)
            {
                FazendoSwapCom.ExplodeSnowFlake();
            }
            else if (Info.IsPowerUp())
            {
                ExplodePowerUp(Info.TipoToken, FazendoSwapCom);
                if (FazendoSwapCom.Info.IsPowerUp())
                    FazendoSwapCom.ExplodePowerUp(FazendoSwapCom.Info.TipoToken, this);
            }
            else if (FazendoSwapCom.Info.IsPowerUp())
            {
                FazendoSwapCom.ExplodePowerUp(FazendoSwapCom.Info.TipoToken, this);
            }
            else
            {
                TrocaPosicoes(FazendoSwapCom, true);
                MasterAudio.PlaySound("sfx_token_swapback");
            }

            FazendoSwapCom.FazendoSwapCom = null;
            FazendoSwapCom = null;
        }
        else
        {
            bool snowflake = false;
            if (Info.TipoToken == TipoToken.SnowFlake)
            {
                snowflake = ExplodeSnowFlake();
            }

            if (FazendoSwapCom.Info.TipoToken == TipoToken.SnowFlake)
            {
                snowflake = FazendoSwapCom.ExplodeSnowFlake();
            }

            // FazendoSwapCom.FazendoSwapCom is this piece here, so the explosion uses this piece's
            // own type.
            if (Info.IsPowerUp())
                snowflake = ExplodePowerUp(FazendoSwapCom.FazendoSwapCom.Info.TipoToken, FazendoSwapCom);

            if (FazendoSwapCom.Info.IsPowerUp())
                snowflake = FazendoSwapCom.ExplodePowerUp(FazendoSwapCom.Info.TipoToken, this);

            // Any non-zero total is at least 2, since each axis list is dropped below two.
            // Refreshing each partner's runs lets FazCombinacao also gather runs that cross at the
            // partner, which is how L and T shapes join.
            if (CombinandoComTotal > 1)
            {
                foreach (var token in _combinandoCom)
                {
                    token.CheckCombinandoCom();
                }

                FazCombinacao();
            }

            if (FazendoSwapCom.CombinandoComTotal > 1)
            {
                foreach (var token in FazendoSwapCom._combinandoCom)
                {
                    token.CheckCombinandoCom();
                }

                FazendoSwapCom.FazCombinacao();
            }

            FazendoSwapCom._combinandoCom.Clear();
            _combinandoCom.Clear();
            FazendoSwapCom.FazendoSwapCom = null;
            FazendoSwapCom = null;
            // snowflake holds the result of the last explosion call above, and the move is
            // reported as valid here only when that result is false.
            if (!snowflake)
                Board.board.FezMovimentoValido();
        }
    }


    /// <summary>
    /// True when the selected piece is directly above, left, below or right of this one, checked in
    /// that order, and neither cell has a wall on the shared side. For example, a piece at Linha -
    /// 1 counts only if this cell has no BlockUp and the other has no BlockDown.
    /// </summary>
    private bool EstaDoLadinho(Token tokenSelecionado)
    {
        if (tokenSelecionado == null || !tokenSelecionado.Anexadoem)
            return false;
        if (!(tokenSelecionado.Anexadoem.Coluna == Anexadoem.Coluna &&
              tokenSelecionado.Anexadoem.Linha == Anexadoem.Linha - 1 &&
              !Anexadoem.BlockUp && !tokenSelecionado.Anexadoem.BlockDown))
        {
            if (!(tokenSelecionado.Anexadoem.Coluna == Anexadoem.Coluna - 1 &&
                  tokenSelecionado.Anexadoem.Linha == Anexadoem.Linha &&
                  !Anexadoem.BlockLeft && !tokenSelecionado.Anexadoem.BlockRight))
            {
                if (!(tokenSelecionado.Anexadoem.Coluna == Anexadoem.Coluna &&
                      tokenSelecionado.Anexadoem.Linha == Anexadoem.Linha + 1 &&
                      !Anexadoem.BlockDown && !tokenSelecionado.Anexadoem.BlockUp))
                {
                    return tokenSelecionado.Anexadoem.Coluna == Anexadoem.Coluna + 1 &&
                           tokenSelecionado.Anexadoem.Linha == Anexadoem.Linha && !Anexadoem.BlockRight &&
                           !tokenSelecionado.Anexadoem.BlockLeft;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Uses the short PodeFocar check, which ignores obstacles and PodeCair, so pieces under ice or
    /// bars still count in runs. FazCombinacao's TemPreso then stops such runs from making a
    /// power-up.
    /// </summary>
    public bool GetPodeCombinar()
    {
        return PodeFocar(false) && BlockedMatchTickCount <= 0 && Info.TipoToken == TipoToken.Token;
    }

    /// <summary>
    /// The base check needs the piece attached, settled (EmMovimento 0), not dying, blocked, fading
    /// in or tweening, and selectable by type. The full check also needs no obstacle and PodeCair.
    /// </summary>
    public bool PodeFocar(bool _ChecagemCompleta = true)
    {
        bool ok = EmMovimento == 0 && !Morrendo && Anexadoem != null &&
                  !IsBlocked && !Aparecendo &&
                  !AnimandoTween && !Info.NaoPodeSelecionar;

        if (_ChecagemCompleta)
            ok = ok && PresoPattern == TabObstacle.None && Info.PodeCair;

        return ok;
    }

    /// <summary>
    /// Always returns false.
    /// </summary>
    public bool NoFocoDoPoder()
    {
        return false;
    }


    /// <summary>
    /// Per-frame logic that Update runs before movement: warps, building collapse, belt bomb
    /// display, the detached timeout, shuffle cleanup, editor state, the match cooldown, power-up
    /// highlights, selection effect and rotation.
    /// </summary>
    public void UpdateRoutines()
    {
        // StartCoroutine runs TeleportToWarpOut up to its first wait at once, and that sets
        // AnimandoTween, so the next frame does not start a second teleport.
        if (Info.PodeCair)
            if (Anexadoem && Anexadoem.WarpIn > 0 && !AnimandoTween)
                if (Anexadoem.WarpOutTab?.PodeCairAqui(false) == true)
                {
                    StartCoroutine(TeleportToWarpOut(Anexadoem.WarpOutTab, Anexadoem));
                }

        // A building that reaches a cell marked by ExplodeBeltBulding explodes: falls into the
        // cell pause for 1 s, the piece detaches, so this branch does not run again, and it fades
        // out before it is removed.
        if (Anexadoem && Anexadoem.KillBuldingIfFallHere && IsBulding)
        {
            SpawnPool pool;
            PoolManager.Pools.TryGetValue("BoardItems", out pool);
            pool.Spawn("BuldingExplosion", Anexadoem.CachedTransform.position, Quaternion.identity);
            MasterAudio.PlaySound("sfx_explosion");
            Anexadoem.FallBlockedTickCount = 1;
            Desanexa();
            tokenSpriteUpLayer.DOFade(0, 0.25f).SetEase(Ease.InSine);
            tokenSprite.DOFade(0, 0.5f).SetEase(Ease.InSine).OnComplete(() => { Extermina(); });
        }


        Combinando = false;
        UpdateSmokeSnowFlakeSprites();

        // When the linked TNT's countdown changes, the belt bomb flashes an overlay and stretches
        // briefly, then shows the new number.
        if (Info.TipoToken == TipoToken.BeltBomb)
        {
            if (TNTCurrentPower != BeltTNT.BeltTNTPower)
            {
                TNTCurrentPower = BeltTNT.BeltTNTPower;
                tokenSpriteUpLayer.gameObject.SetActive(true);
                tokenSpriteUpLayer.sprite = Board.board.getTokenSprite("beltbomb02");
                tokenSpriteUpLayer.color = new Color(1, 1, 1, 1);

                tokenSpriteUpLayer.DOFade(0, 0.2f)
                    .OnComplete(() => { tokenSpriteUpLayer.gameObject.SetActive(false); });
                tokenSpriteUpLayer.transform.DOScale(new Vector3(1, 1.2f, 1), 0.4f)
                    .SetLoops(2, LoopType.Yoyo)
                    .SetEase(Ease.OutBounce);
            }

            BeltNumber.text = TNTCurrentPower.ToString();
        }


        // DesanexadoTickCount builds up over every frame the piece spends without a cell; past 3 s
        // in total the piece removes itself.
        if (!Anexadoem)
        {
            DesanexadoTickCount += Time.deltaTime;
            if (DesanexadoTickCount > 3)
                Extermina();
        }

        if (FazendoShuffleCom != null)
            if (!FazendoShuffleCom.gameObject.activeSelf || FazendoShuffleCom.FazendoShuffleCom != this)
                FazendoShuffleCom = null;


        // In editor mode colliders are off, and a piece whose cell already holds a different piece
        // despawns and deactivates, so each cell keeps one piece.
        if (Board.board.EditorMode)
        {
            LabelDebug.gameObject.SetActive(TokenFixo);
            GetComponent<Collider2D>().enabled = false;
            if (Anexadoem != null && Anexadoem.Token != this)
            {
                if (PoolManager.Pools["BoardItems"].IsSpawned(transform))
                    PoolManager.Pools["BoardItems"].Despawn(transform);

                gameObject.SetActive(false);
                return;
            }

            EditorLabel.gameObject.SetActive(false);
        }

        if (BlockedMatchTickCount > 0)
        {
            BlockedMatchTickCount -= Time.deltaTime;
        }

        // A plain token that lost PodeCair regains it after standing still for 1 s.
        if (Info.TipoToken == TipoToken.Token)
            if (!Info.PodeCair && TempoParado >= 1)
                Info.PodeCair = true;


        // With no power-up active in the bar, both highlights are hidden. Otherwise pieces in
        // TokensAfetados get the focus marker, and the hovered piece shows NotValid when it is not
        // in that set.
        if (LevelInterface.instance?.LevelPowerUpBar.ActivePowerUp == null)
        {
            FocoPoderTop.gameObject.SetActive(false);
            NotValid.gameObject.SetActive(false);
        }
        else
        {
            var hasBonusHighlighted =
                LevelInterface.instance.LevelPowerUpBar.TokensAfetados.Contains(this);
            FocoPoderTop.gameObject.SetActive(hasBonusHighlighted);
            NotValid.gameObject.SetActive(Board.board.TokenMouseOver == this && !hasBonusHighlighted);
        }

        _TokenSelecionadoEffect.Active = Anexadoem != null &&
                                         (Board.board.TokenTouch1 == this ||
                                          Board.board.TokenTouch2 == this);
        // Sets the inverse of the board transform's angles plus Rotation on z, cancelling the
        // board's rotation on this piece.
        _transform.localEulerAngles =
            -new Vector3(Board.board.cachedTrasnform.localEulerAngles.x, Board.board.cachedTrasnform.localEulerAngles.y,
                Board.board.cachedTrasnform.localEulerAngles.z + Rotation);

        VerificaCoisasChegaramNoFinalDaTela();
    }

    /// <summary>
    /// Teleports through a warp: the piece sinks 50 units and shrinks, particles play at both ends,
    /// and it reappears 70 units above the exit cell and slides in. It is attached to the exit cell
    /// 0.2 s in and released 0.05 s later. The exit cell blocks falls for 0.25 s, so nothing lands
    /// there during the sequence.
    /// </summary>
    private IEnumerator TeleportToWarpOut(BoardTab boardTabOut, BoardTab boardTabIn)
    {
        boardTabOut.FallBlockedTickCount = 0.25f;
        AnimandoTween = true;
        _transform.DOMove(GameUtils.Translate(Anexadoem.transform.position, 0, -50, 0), 0.2f).SetEase(Ease.InSine);
        _transform.DOScale(Vector3.zero, 0.1f).SetDelay(0.1f).SetEase(Ease.InSine);
        PoolManager.Pools["BoardItems"].Spawn("TeleportParticle", GameUtils.Translate(boardTabIn.transform.position, 0, -50, 0), Quaternion.identity);
        yield return new WaitForSeconds(0.1f);
        PoolManager.Pools["BoardItems"].Spawn("TeleportParticle", GameUtils.Translate(boardTabOut.transform.position, 0, +50, 0), Quaternion.identity);
        yield return new WaitForSeconds(0.1f);
        _transform.position = GameUtils.Translate(boardTabOut.transform.position, 0, 70, 0);
        _transform.DOScale(Vector3.one, 0.05f).SetEase(Ease.InSine);
        _transform.DOMove(boardTabOut.transform.position, 0.05f).SetEase(Ease.InSine);
        Anexadoem = boardTabOut;
        yield return new WaitForSeconds(0.05f);
        AnimandoTween = false;
       
    }

    /// <summary>
    /// Snowflakes and rolling rocks that settle with no visible cell below them leave the board; a
    /// rolling rock also shows its objective popup at its position.
    /// </summary>
    private void VerificaCoisasChegaramNoFinalDaTela()
    {
        if (Info.TipoToken == TipoToken.SnowFlake && ChegouNoFinalDaTela() && EmMovimento == 0 &&
            !FazendoSwapCom)
        {
            Despawn();
            MasterAudio.PlaySound("sfx_ice_break");
            SpawnPool pool;
            PoolManager.Pools.TryGetValue("BoardItems", out pool);
            pool.Spawn("ice_break", transform.position, Quaternion.identity);
        }

        if (Info.TipoToken == TipoToken.RollingRock && ChegouNoFinalDaTela() && EmMovimento == 0 &&
            !FazendoSwapCom)
        {
            Despawn();
            LevelObjectiveCompleted.Show(Board.board.Objectives.RollingRock.LevelObjective,
                Board.board.BoardToInterfacePos(transform.position), tokenSprite.sprite);
        }
    }

    /// <summary>
    /// True when this cell is not a warp entrance and every cell below it in the column (higher
    /// Linha) is invisible and not a warp entrance. A piece in the last row skips the loop and
    /// returns true.
    /// </summary>
    private bool ChegouNoFinalDaTela()
    {
        if (!Anexadoem)
            return false;


        bool chegou = true;

        if (_anexadoem.WarpIn > 0)
            return false;
        
        for (int _linha = Anexadoem.Linha + 1; _linha <= Board.board.Info.TotalLinhas - 1; _linha++)
        {
            if (!Board.board.Tabs[Anexadoem.Coluna, _linha].IsInvisible())
            {
                chegou = false;
            }

            if (Board.board.Tabs[Anexadoem.Coluna, _linha].WarpIn > 0)
                chegou = false;
        }

        return chegou;
    }

    /// <summary>
    /// Runs every frame. It syncs the sprite alpha with the cell and handles hover scaling, timers,
    /// the landing bounce, fade-in and fade-out, and then slides the piece toward its cell.
    /// </summary>
    private void Update()
    {
        JaChecouLaterais = false;
        UpdateRoutines();
        if (this.Anexadoem != null)
        {
            // Every sprite on the piece follows the cell sprite's alpha times Alpha, so pieces
            // fade along with their cell.
            tokenSprite.color = new Color(tokenSprite.color.r, tokenSprite.color.g, tokenSprite.color.b,
                Anexadoem.TabSprite.color.a * Alpha);
            Obstacle.color = tokenSprite.color;
            Smoke.color = tokenSprite.color;

            SnowFlakeSprite3.color = tokenSprite.color;
            SnowFlakeSprite2.color = tokenSprite.color;
            SnowFlakeSprite1.color = tokenSprite.color;


            SpriteTNT.color = tokenSprite.color;
            SpriteBelt.color = tokenSprite.color;
            SpriteBeltDown.color = tokenSprite.color;
            SpriteBeltLeft.color = tokenSprite.color;
            SpriteBeltUp.color = tokenSprite.color;
            SpriteBeltRight.color = tokenSprite.color;

            tokenSpriteUpLayer.color = tokenSprite.color;
            BeltNumber.color = GameUtils.ChangeAlpha(BeltNumber.color, tokenSprite.color.a);
            if (!Morrendo && !IsBlocked && !Aparecendo && !AnimandoTween && cashedTransform.parent)
            {
                // Hovered or power-up-targeted pieces grow by 0.5 per second up to 1.1, reaching
                // it in 0.2 s from 1. Others shrink back to 1 at the same rate unless a bounce is
                // running.
                if ((Board.board.TokenMouseOver == this && PodeFocar()) || EstaNoFocoDoPoder())
                {
                    cashedTransform.localScale += Vector3.one * (Time.deltaTime / 2);
                    if (cashedTransform.localScale.x > 1.1f)
                        cashedTransform.localScale = Vector3.one * 1.1f;
                }
                else if (!Quicando)
                {
                    if (cashedTransform.localScale != Vector3.one)
                    {
                        cashedTransform.localScale -= Vector3.one * (Time.deltaTime / 2);
                        if (cashedTransform.localScale.x < 1f)
                            cashedTransform.localScale = Vector3.one;
                    }
                }
            }
        }

        TempoParado += Time.deltaTime;
        if (EmMovimento > 0)
            MovimentoTime += Time.deltaTime;
        else if (MovimentoTime > 0)
            MovimentoTime -= Time.deltaTime;
        else
            MovimentoTime = 0;

        // Everything below runs only while a level is in play.
        if (!Board.board.IsPlaying) return;

        // Four frames after a fall lands, the piece squashes to 1.15 high and back over 0.2 s, but
        // only if it had been moving for more than 0.05 s.
        if (NeedCheckPrecisaQuicar > 0)
        {
            NeedCheckPrecisaQuicar--;
            if (NeedCheckPrecisaQuicar == 0 && MovimentoTime > 0.05f)
            {
                transform.DOScale(new Vector3(1, 1.15f, 1), 0.1f).SetEase(Ease.Linear)
                    .SetLoops(2, LoopType.Yoyo)
                    .OnStart(() => { Quicando = true; })
                    .OnComplete(() => { Quicando = false; });
            }
        }

        if (EmMovimento > 0)
            EmMovimento--;

        // Fading out: a piece that may not die is brought back with Alpha 1; otherwise Alpha drops
        // at FadeOutSpeed times FadeOutMultiplier per second and the piece is removed at 0.
        if (Morrendo)
        {
            if (!Info.PodeMorrer)
            {
                Morrendo = false;
                Alpha = 1f;
            }

            Alpha -= Time.deltaTime * Board.board.Configuration.FadeOutSpeed * FadeOutMultiplier;
            if (Alpha <= 0)
            {
                Extermina();
            }
        }

        // Fading in: when Alpha passes 1 the piece is fully shown, and the board rechecks falls
        // because this piece can now fall.
        if (Aparecendo)
        {
            Alpha += Time.deltaTime * Board.board.AparecendoSpeed;
            if (Alpha > 1)
            {
                Alpha = 1;
                Aparecendo = false;
                Board.board.VerificaQuedas();
            }
        }

        // Pieces that are detached, blocked, shuffling, tweening or swapping keep their position
        // and do not slide.
        if (Anexadoem == null || IsBlocked || FazendoShuffleCom || AnimandoTween || FazendoSwapCom)
            return;

        if (!Mathf.Approximately(_transform.position.y, Anexadoem.CachedTransform.position.y) ||
            !Mathf.Approximately(_transform.position.x, Anexadoem.CachedTransform.position.x))
        {
            if (!Mathf.Approximately(_transform.position.y, Anexadoem.CachedTransform.position.y))
            {
                // Above the cell the piece falls at QuedaSpeed and snaps onto the cell when it
                // passes it. A landing after Derruba arms the bounce and plays the move sound.
                if (_transform.position.y > Anexadoem.CachedTransform.position.y)
                {
                    _transform.Translate(0, -Time.deltaTime * Board.board.Configuration.QuedaSpeed, 0);
                    Board.board.ParadoTickCount = 0;
                    if (_transform.position.y < Anexadoem.CachedTransform.position.y)
                    {
                        _transform.position = new Vector3(_transform.position.x, Anexadoem.CachedTransform.position.y,
                            _transform.position.z);
                        if (Caindo)
                        {
                            NeedCheckPrecisaQuicar = 4;
                        }

                        Caindo = false;
                        MasterAudio.PlaySound("sfx_token_move");
                    }
                }
                else
                {
                    // Below the cell it rises at a fixed 300 units per second and stops at 30
                    // above the cell, from where the falling branch brings it down. The result is
                    // a small overshoot.
                    _transform.Translate(0, Time.deltaTime * 300, 0);
                    Board.board.ParadoTickCount = 0;
                    if (_transform.position.y >
                        Anexadoem.CachedTransform.position.y + 30f)
                    {
                        _transform.position = new Vector3(_transform.position.x,
                            Anexadoem.CachedTransform.position.y + 30f,
                            _transform.position.z);
                    }
                }


                if (!IsBlocked && !Combinando) TempoParado = 0;
                EmMovimento = 1;
            }
        }

        // Sideways moves go at twice QuedaSpeed and snap onto the cell's x when they pass it.
        if (!Mathf.Approximately(_transform.position.x, Anexadoem.CachedTransform.position.x))
        {
            if (_transform.position.x < Anexadoem.CachedTransform.position.x)
            {
                _transform.Translate(Time.deltaTime * Board.board.Configuration.QuedaSpeed * 2, 0, 0);
                Board.board.ParadoTickCount = 0;
                if (_transform.position.x > Anexadoem.CachedTransform.position.x)
                {
                    _transform.position = new Vector3(Anexadoem.CachedTransform.position.x,
                        _transform.position.y, _transform.position.z);
                }
            }
            else
            {
                _transform.Translate(-Time.deltaTime * Board.board.Configuration.QuedaSpeed * 2, 0, 0);
                Board.board.ParadoTickCount = 0;
                if (_transform.position.x < Anexadoem.CachedTransform.position.x)
                {
                    _transform.position = new Vector3(Anexadoem.CachedTransform.position.x,
                        _transform.position.y, _transform.position.z);
                }
            }


            EmMovimento = 1;
            Board.board.LastMovementTickCount = 0;

            if (!IsBlocked && !Combinando) TempoParado = 0;
        }
    }

    /// <summary>
    /// True only when the active power-up targets a group and this piece is among the affected
    /// pieces.
    /// </summary>
    private bool EstaNoFocoDoPoder()
    {
        return LevelInterface.instance.LevelPowerUpBar.ActivePowerUp?.FocoPoderEmGrupo() == true &&
               LevelInterface.instance.LevelPowerUpBar.TokensAfetados.Contains(this);
    }


    /// <summary>
    /// Counts this piece toward each of the five token objectives whose sprite matches its own.
    /// </summary>
    private void CheckObjectiveParticle()
    {
        SpawnParticleIfCan(Board.board.Objectives.Token1);
        SpawnParticleIfCan(Board.board.Objectives.Token2);
        SpawnParticleIfCan(Board.board.Objectives.Token3);
        SpawnParticleIfCan(Board.board.Objectives.Token4);
        SpawnParticleIfCan(Board.board.Objectives.Token5);
    }

    /// <summary>
    /// Counts one unit toward the objective when it exists, is not yet complete and uses this
    /// piece's sprite.
    /// </summary>
    public void SpawnParticleIfCan(BoardObjective _objective)
    {
        if (_objective.ExistsAndNotCompleted())
            if (Info.TokenSprite == _objective.spriteId)
            {
                _objective.QtdeCompleted++;
            }
    }

    /// <summary>
    /// Sets up a freshly spawned piece. The order matters: the cell comes first, because the
    /// position and the smoke border code read it, and Info.Configure comes before every type
    /// check. The piece starts 10 units in front of the cell on z and fades in unless fadeIn is
    /// false.
    /// </summary>
    public void Init(BoardTab startat, bool fadeIn, TipoToken tipo, string spriteToken,
        TabObstacle presopattern = TabObstacle.None, string obstaclesprite = "")
    {
        tokenSprite.sprite = null;
        Alpha = 0;
        base.gameObject.transform.localScale = Vector3.one;
        Anexadoem = startat;
        base.transform.position = new Vector3(Anexadoem.transform.position.x, Anexadoem.transform.position.y,
            Anexadoem.transform.position.z - 10);
        base.gameObject.transform.SetParent(Board.board.transform);
        Info.Configure(tipo);
        if (Info.TipoToken == TipoToken.SnowFlake)
        {
            // Snowflake hits scale with the game mode: Casual 1, Advanced 2, Expert 3.
            switch (Main.main.player.SaveData.GameMode)
            {
                case GameMode.Casual:
                    SnowFlakeLife = 1;
                    break;
                case GameMode.Advanced:
                    SnowFlakeLife = 2;
                    break;
                case GameMode.Expert:
                    SnowFlakeLife = 3;
                    break;
            }

            UpdateSmokeSnowFlakeSprites();
        }

        tokenSprite.gameObject.SetActive(Info.TipoToken != TipoToken.SnowFlake &&
                                         Info.TipoToken != TipoToken.BeltBomb);
        SpriteTNT.gameObject.SetActive(Info.TipoToken == TipoToken.BeltTNT);
        SpriteBelt.gameObject.SetActive(Info.TipoToken == TipoToken.BeltBomb);

        TrocaTipo(spriteToken);
        PresoPattern = presopattern;
        // A non-empty obstaclesprite replaces the stage sprite that the PresoPattern setter
        // picked.
        if (obstaclesprite != "")
            Obstacle.sprite = Board.board.getTokenSprite(obstaclesprite);

        if (PresoPattern == TabObstacle.Smoke)
        {
            Board.board.HasSmokeOnThisLevel = true;
            GrowSmokeAnimation();
            Board.board.SmokeList.Add(this);
        }

        // Only plain tokens without an obstacle count as free when they spawn; bars and ice add to
        // the count when they break.
        if (Info.TipoToken == TipoToken.Token && PresoPattern == TabObstacle.None)
            Board.board.TotalTokensLivres++;

        // Power-ups grow from zero over 0.5 s while AnimandoTween keeps them unselectable, then
        // start their endless idle loops. The activeSelf check keeps a piece despawned meanwhile
        // from starting them.
        if (Info.IsPowerUp())
        {
            AnimandoTween = true;
            tokenSprite.transform.localScale = Vector3.zero;
            tokenSprite.transform.DOScale(DefaultTokenScale, 0.5f).SetEase(Ease.OutQuad)
                .OnComplete(() =>
                {
                    if (this.gameObject.activeSelf)
                    {
                        AnimandoTween = false;
                        tokenSpriteTween = tokenSprite.transform.DOScale(new Vector3(0.9f, 1.15f, 1f), 0.5f)
                            .SetDelay(Random.Range(0f, 1f))
                            .SetEase(Ease.InBounce)
                            .SetLoops(-1, LoopType.Yoyo);

                        tokenSpriteTween2 = tokenSprite.transform.DOLocalRotate(new Vector3(0, 0, -10), 1f)
                            .SetDelay(Random.Range(0f, 1f))
                            .SetEase(Ease.InBounce)
                            .SetRelative()
                            .SetLoops(-1, LoopType.Yoyo);
                    }
                });
        }

        if (tokenSprite.sprite != null)
            this.name = tipo + (tipo == TipoToken.Token ? "_" + tokenSprite.sprite.name : "");
        Aparecendo = true;

        // With fadeIn false, Alpha starts at 1; Aparecendo stays set until the next Update pushes
        // Alpha past 1 and clears it, which also triggers VerificaQuedas.
        if (!fadeIn)
            Alpha = 1;
        if (Info.IsPowerUp())
            Board.board.PowerUpGenerated = Info.TipoToken;
    }

    /// <summary>
    /// Picks the single overlay sprite that closes the edge of a block of buildings. Later checks
    /// override earlier ones, so a building with no building above, left or right ends with
    /// finishing_top_right at x = 6.
    /// </summary>
    public void UpdateBuildingUpLayer()
    {
        if (!IsBulding) return;

        if (Anexadoem.Left?.Token?.IsBulding != true)
        {
            tokenSpriteUpLayer.gameObject.SetActive(true);
            tokenSpriteUpLayer.sprite = Board.board.getTokenSprite("finishing_left");
            tokenSpriteUpLayer.transform.localPosition = new Vector3(-10f, 0, -1);
        }

        if (Anexadoem.Right?.Token?.IsBulding != true)
        {
            tokenSpriteUpLayer.gameObject.SetActive(true);
            tokenSpriteUpLayer.sprite = Board.board.getTokenSprite("finishing_right");
            tokenSpriteUpLayer.transform.localPosition = new Vector3(10f, 0, -1);
        }

        if (Anexadoem.Up?.Token?.IsBulding != true)
        {
            tokenSpriteUpLayer.gameObject.SetActive(true);
            tokenSpriteUpLayer.sprite = Board.board.getTokenSprite("building_top");
            tokenSpriteUpLayer.transform.localPosition = Vector3.zero;

            if (Anexadoem.Left?.Token?.IsBulding != true)
            {
                tokenSpriteUpLayer.sprite = Board.board.getTokenSprite("finishing_top_left");
                tokenSpriteUpLayer.transform.localPosition = new Vector3(-6f, 0, -1);
            }

            if (Anexadoem.Right?.Token?.IsBulding != true)
            {
                tokenSpriteUpLayer.sprite = Board.board.getTokenSprite("finishing_top_right");
                tokenSpriteUpLayer.transform.localPosition = new Vector3(6f, 0, -1);
            }
        }
    }

    /// <summary>
    /// True when anything at all keeps the piece from falling: a block, PodeCair off or an
    /// obstacle.
    /// </summary>
    public bool TemAlgumaTravaParaCair()
    {
        return IsBlocked || !Info.PodeCair || PresoPattern != TabObstacle.None;
    }

    /// <summary>
    /// The piece may fall only when it is attached, idle, free of obstacles and partners, past any
    /// match cooldown, and its cell is not blocking falls; a detached piece returns false.
    /// </summary>
    public bool PodeCair()
    {
        return !Aparecendo && !AnimandoTween && !Morrendo && !IsBlocked && Info.PodeCair
               && PresoPattern == TabObstacle.None && BlockedMatchTickCount <= 0 && FazendoShuffleCom == null &&
               FazendoSwapCom == null &&
               (Anexadoem && Anexadoem.FallBlockedTickCount <= 0);
    }

    /// <summary>
    /// Drops a cell that points to another piece, so that piece keeps its link; otherwise clears
    /// the cell's link first, then the piece's, and the setter keeps the old cell in
    /// _lastanexasdoem for OnDespawned.
    /// </summary>
    public void Desanexa()
    {
        if (_anexadoem && _anexadoem.Token != this)
            _anexadoem = null;
        if (_anexadoem)
            _anexadoem.Token = null;
        Anexadoem = null;
    }

    /// <summary>
    /// Resolves a match found by CheckCombinandoCom. It gathers this piece, its run partners and
    /// their partners, so crossing runs merge. It picks the piece with the smallest TempoParado
    /// that has no obstacle as the target. A group of 4 or more with no power-up and no obstacle
    /// fuses into a power-up; otherwise every piece is killed.
    /// </summary>
    public void FazCombinacao()
    {
        if (HintArrow.instance != null)
            HintArrow.instance.Hide();

        List<Token> tokensAMatar = new List<Token>();

        tokensAMatar.Add(this);

        Token mostOldToken = this;
        foreach (var t in _combinandoCom)
        {
            t.Combinando = true;
            if (t.TempoParado < mostOldToken.TempoParado && t.PresoPattern == TabObstacle.None)
                mostOldToken = t;

            if (!tokensAMatar.Contains(t))
                tokensAMatar.Add(t);

            foreach (var t2 in t._combinandoCom)
            {
                t2.Combinando = true;
                if (t2.TempoParado < mostOldToken.TempoParado && t2.PresoPattern == TabObstacle.None)
                    mostOldToken = t2;

                if (!tokensAMatar.Contains(t2))
                    tokensAMatar.Add(t2);
            }
        }

        Board.board.Statistics.Matchs++;


        _combinandoCom.Clear();
        // A straight run of four with no power-ups or obstacles makes a Bomb. An L or T shape of
        // five makes a FireCrack, chosen by TemMatchEmL.
        bool podeGerarPowerUp = tokensAMatar.Count >= 4 && !TemPowerUp(tokensAMatar) && !TemPreso(tokensAMatar);
        if (podeGerarPowerUp)
        {
            foreach (var token in tokensAMatar)
                token.GeneratePowerUpAnimation(mostOldToken);

            mostOldToken.SpawnAoMorrer = TemMatchEmL(tokensAMatar) ? TipoToken.FireCrack : TipoToken.Bomb;
            MasterAudio.PlaySound("sfx_generate_powerup");
            // The coin reward is the group size times the current bonus multiplier, rounded; for
            // example 4 pieces at 1.5 give 6 coins.
            CoinGemBonus.Spawn(Mathf.RoundToInt(tokensAMatar.Count * Board.board.Statistics.BonusMultiplier), 0,
                Board.board.BoardToInterfacePos(mostOldToken.Anexadoem.transform.position),
                LevelInterface.instance.CoinsImage.transform.position);
            Board.board.Statistics.AddBonusMultiplier();
        }
        else
        {
            MasterAudio.PlaySound("sfx_token_match");
            Board.board.Statistics.AddBonusMultiplier();

            foreach (var token in tokensAMatar)
                token.KillMatch();
        }
    }

    /// <summary>
    /// True when any two pieces differ in both column and row. For (2,3), (3,3), (4,3), (4,4) the
    /// pair (2,3) and (4,4) makes it true; a straight run never does.
    /// </summary>
    private static bool TemMatchEmL(List<Token> tokensAMatar)
    {
        foreach (Token a in tokensAMatar)
        {
            foreach (Token b in tokensAMatar)
            {
                if (b.Anexadoem.Coluna != a.Anexadoem.Coluna && b.Anexadoem.Linha != a.Anexadoem.Linha)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Blocks the piece and lets a bar on it, or otherwise the cell's specials and neighbours, take
    /// a hit. It then grows to 1.2 for 0.3 s while flying into the target from 0.2 s to 0.6 s,
    /// shrinks to zero from 0.3 s, and despawns at the end.
    /// </summary>
    private void GeneratePowerUpAnimation(Token tokenQueFezMatch)
    {
        _combinandoCom.Clear();
        CombinandoComLinha.Clear();
        CombinandoComColuna.Clear();

        BlockedReason = TokenBlockedReason.BonusPowerUp;

        if (!CheckPresoMatch())
            CheckCornersAndSpecialToken();

        transform.DOMove(tokenQueFezMatch.transform.position, 0.4f).SetDelay(0.2f).SetEase(Ease.OutSine);
        transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.3f).SetEase(Ease.InOutBounce);
        transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetDelay(0.3f).SetEase(Ease.InBack)
            .OnComplete(Despawn);
    }

    /// <summary>
    /// Hits the four orthogonal neighbour cells with BlockedID and marks this frame as done for
    /// CheckCorners.
    /// </summary>
    public void QuebraAnexadoLaterais()
    {
        JaChecouLaterais = true;
        Anexadoem?.Left?.QuebraSeTiverAlgo(BlockedID);
        Anexadoem?.Right?.QuebraSeTiverAlgo(BlockedID);
        Anexadoem?.Up?.QuebraSeTiverAlgo(BlockedID);
        Anexadoem?.Down?.QuebraSeTiverAlgo(BlockedID);
    }

    /// <summary>
    /// True when any piece in the list is a power-up, which stops a match from creating another
    /// one.
    /// </summary>
    private bool TemPowerUp(List<Token> tokensAMatar)
    {
        foreach (Token t in tokensAMatar)
            if (t.Info.IsPowerUp())
                return true;
        return false;
    }

    /// <summary>
    /// True when any piece in the list has an obstacle, which also stops power-up creation.
    /// </summary>
    private bool TemPreso(List<Token> tokensAMatar)
    {
        foreach (Token t in tokensAMatar)
            if (t.PresoPattern != TabObstacle.None)
                return true;

        return false;
    }

    /// <summary>
    /// Stores the extra rotation that UpdateRoutines applies every frame.
    /// </summary>
    public void TweenRotation(float Value)
    {
        Rotation = Value;
    }

    /// <summary>
    /// Returns the piece with the smallest TempoParado; ties go to the later entry because of the
    /// &lt;=. An empty list throws when index 0 is read.
    /// </summary>
    private Token TokenAcabouMover(List<Token> tokensAMatar)
    {
        Token Mais_Antigo = tokensAMatar[0];
        foreach (Token Atual in tokensAMatar)
        {
            if (Atual.TempoParado <= Mais_Antigo.TempoParado)
            {
                Mais_Antigo = Atual;
            }
        }

        return Mais_Antigo;
    }

    /// <summary>
    /// Kills one piece of a match. A bar absorbs the hit and keeps the piece, and an already
    /// blocked piece is left alone. Otherwise the piece hits its cell and neighbours, blocks
    /// itself, fades and shrinks over 0.4 s, then despawns while a match effect plays at its cell.
    /// </summary>
    private void KillMatch()
    {
        _combinandoCom.Clear();
        CombinandoComLinha.Clear();
        CombinandoComColuna.Clear();

        if (CheckPresoMatch())
            return;
        
        if (IsBlocked)
            return;
        
        CheckCornersAndSpecialToken();
        BlockedReason = TokenBlockedReason.KillMatch;
        tokenSprite.DOFade(0, 0.4f);

        transform.DOScale(new Vector3(0f, 0f, 1f), 0.4f).SetEase(Ease.InBack).OnComplete(Despawn);
        PoolManager.Pools["BoardItems"].Spawn("TokenMatchEffect", Anexadoem.transform.position, Quaternion.identity);
    }

    /// <summary>
    /// Bars break in stages, bar0 to bar1 to bar2 and then off, with a cross-fade between sprites;
    /// destroyAll goes straight to removal. Any bar returns true, so the caller treats the hit as
    /// absorbed even when the bar only cracked. Removal frees the piece, rewards 5 coins and counts
    /// the bar objective.
    /// </summary>
    public bool CheckPresoMatch(bool destroyAll = false)
    {
        if (PresoPattern == TabObstacle.Bar)
        {
            MasterAudio.PlaySound("sfx_bar_break");
            
            ObstacleFront.sprite = Obstacle.sprite;
            ObstacleAnimator.SetTrigger("AnimateScale");
            if (!destroyAll && Obstacle.sprite.name == "bar0")
            {
                Obstacle.sprite = Board.board.getTokenSprite("bar1");
                ObstacleFront.gameObject.SetActive(true);
                ObstacleFront.DOFade(0, 1f).OnComplete(() => { ObstacleFront.gameObject.SetActive(false); });

                Obstacle.color = new Color(1, 1, 1, 0);
                Obstacle.DOFade(1, 1f);
            }
            else if (!destroyAll && Obstacle.sprite.name == "bar1")
            {
                Obstacle.sprite = Board.board.getTokenSprite("bar2");
                Obstacle.color = new Color(1, 1, 1, 0);
                Obstacle.DOFade(1, 1f);
                ObstacleFront.gameObject.SetActive(true);
                ObstacleFront.DOFade(0, 1f).OnComplete(() => { ObstacleFront.gameObject.SetActive(false); });
            }
            else
            {
                PresoPattern = TabObstacle.None;
                CoinGemBonus.Spawn(5, 0, transform.position,
                    LevelInterface.instance.CoinsImage.transform.position);
                Board.board.Objectives.Bar.QtdeCompleted++;
                Board.board.TotalTokensLivres++;
                FallSprite.Spawn(Obstacle.sprite.name, this.transform.position);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Lets the obstacle over the piece absorb a hit and returns true when it does. Bars are
    /// skipped because only matches break them. Smoke is removed at once. Ice cracks on the first
    /// hit, from ice04 to a random icebreak sprite numbered 1 to 3, and melts on the next hit or
    /// with destroyAll.
    /// </summary>
    public bool CheckPreso(bool destroyAll = false)
    {
        if (!Anexadoem)
            return false;


        if (PresoPattern == TabObstacle.None)
            return false;

        if (IsPresoWithTokenWithNeedMatch)
            return false;


        switch (this.PresoPattern)
        {
            case TabObstacle.Smoke:
                KillSmoke();
                break;
            case TabObstacle.Ice:
                ObstacleFront.sprite = Obstacle.sprite;
                MasterAudio.PlaySound("sfx_ice_break");
                SpawnPool pool;
                PoolManager.Pools.TryGetValue("BoardItems", out pool);
                pool.Spawn("ice_break", transform.position, Quaternion.identity);

                if (!destroyAll && Obstacle.sprite.name == "ice04")
                {
                    Obstacle.sprite = Board.board.getTokenSprite($"icebreak{Random.Range(0, 3) + 1}");
                    FadeOutObstacleFront();
                }
                else
                {
                    FadeOut();
                }

                // Marks the cell so it does not also run its own break check for this hit.
                Anexadoem.NaoPodeChecarQuebraAgora = 1;
                return true;
        }

        JaQuebrouCoisasEmbaixo = true;

        return true;
    }

    /// <summary>
    /// An empty name gives a plain token a random available sprite and keeps the current sprite for
    /// other types. TokenId becomes the sprite's index in AvailableTokens, or -1 for non-plain
    /// pieces or names not in the list.
    /// </summary>
    public void TrocaTipo(string tokenname = "")
    {
        if (tokenname == "")
            tokenname = Info.TipoToken == TipoToken.Token
                ? Board.board.Info.AvailableTokens[Random.Range(0, Board.board.Info.AvailableTokens.Count)]
                : Info.TokenSprite;

        Info.TokenSprite = tokenname;
        // Snowflakes keep tokenSprite untouched; their look comes from the three snowflake
        // sprites.
        if (Info.TipoToken != TipoToken.SnowFlake)
            tokenSprite.sprite = Board.board.getTokenSprite(Info.TokenSprite);

        TokenId = Info.TipoToken == TipoToken.Token ? Board.board.Info.AvailableTokens.IndexOf(tokenname) : -1;
    }

    /// <summary>
    /// Moves the piece to the given cell and marks it as falling, so Update slides it down and
    /// bounces it on landing; the board's no-moves check restarts.
    /// </summary>
    public void Derruba(int col, int row)
    {
        Anexadoem = Board.board.Tabs[col, row];
        Board.board.Tabs[col, row].Token = this;
        NeedCheckPrecisaQuicar = 0;
        Board.board.CheckNoMoreMoves = 0;
        Caindo = true;
    }

    /// <summary>
    /// Shuffles two pieces: the cells are exchanged at once, and both cells block falls for delay +
    /// 1.4 s, which covers the whole animation. After a random delay of up to 0.4 s both pieces
    /// drop 1000 units, wait 1 s, fly into each other's old positions over 0.4 s, and EndShuffle
    /// clears the link.
    /// </summary>
    public IEnumerator FazShuffleCom(Token token2)
    {
        if (!Anexadoem || !token2.Anexadoem)
            yield break;

        FazendoShuffleCom = token2;
        token2.FazendoShuffleCom = this;

        var originalPos = transform.position;
        var originalToken2Pos = token2.transform.position;

        float delay = Random.Range(0f, 0.4f);
        Anexadoem.FallBlockedTickCount = delay + 1f + 0.4f;
        FazendoShuffleCom.Anexadoem.FallBlockedTickCount = delay + 1f + 0.4f;
        // Sorting order 1000 draws both pieces above the board while they fly.
        tokenSprite.sortingOrder = 1000;
        token2.tokenSprite.sortingOrder = 1000;
        TrocaPosicaoCom(FazendoShuffleCom);
        yield return new WaitForSeconds(delay);
        transform.DOLocalMoveY(-1000, 0.4f).SetRelative().SetEase(Ease.InSine);
        token2.transform.DOLocalMoveY(-1000, 0.4f).SetRelative().SetEase(Ease.InSine);

        yield return new WaitForSeconds(1f);

        transform.DOMove(originalToken2Pos, 0.4f).SetEase(Ease.OutSine);
        token2.transform.DOMove(originalPos, 0.4f).SetEase(Ease.OutSine);

        yield return new WaitForSeconds(0.4f);

        EndShuffle();
    }

    /// <summary>
    /// Puts both pieces back at sorting order 5 and clears the shuffle link on both sides.
    /// </summary>
    private void EndShuffle()
    {
        tokenSprite.sortingOrder = 5;
        if (FazendoShuffleCom)
        {
            FazendoShuffleCom.tokenSprite.sortingOrder = 5;
            FazendoShuffleCom.FazendoShuffleCom = null;
        }

        FazendoShuffleCom = null;
    }


    /// <summary>
    /// Detaches both pieces, then each takes the other's old cell if it is empty and is removed
    /// otherwise. The second detach goes through FazendoShuffleCom, so this has to run after
    /// FazShuffleCom has set that link.
    /// </summary>
    public void TrocaPosicaoCom(Token _token)
    {
        BoardTab _myBoardTab = Anexadoem;
        BoardTab _hisBoardTab = _token.Anexadoem;

        Desanexa();
        FazendoShuffleCom.Desanexa();

        if (_hisBoardTab.Token == null)
        {
            Anexadoem = _hisBoardTab;
        }
        else
        {
            Extermina();
        }

        if (_token.Anexadoem == null)
        {
            _token.Anexadoem = _myBoardTab;
        }
        else
        {
            _token.Extermina();
        }
    }

    /// <summary>
    /// True when every given piece exists, is a plain token with this TokenId, and passes the wall
    /// checks asked for; an empty array returns true. In help-swap mode the first success also
    /// lifts the pieces and the hint arrow to the UIGlobal layer and places the help form at y =
    /// 220 or -220 from this piece's height, then turns the mode off.
    /// </summary>
    public bool CombinaCom(Token[] boardTokens, bool checkBlockLeft = false,
        bool checkBlockRight = false, bool checkBlockUp = false, bool checkBlockDown = false)
    {
        foreach (Token t in boardTokens)
        {
            if (!t)
                return false;

            if (checkBlockLeft && !t.CanMoveLeft)
                return false;
            if (checkBlockRight && !t.CanMoveRight)
                return false;
            if (checkBlockUp && !t.CanMoveUp)
                return false;
            if (checkBlockDown && !t.CanMoveDown)
                return false;

            if (t.Info.TipoToken != TipoToken.Token || t.TokenId != TokenId)
                return false;
        }


        if (Board.board.ShowingHelpSwapMode)
        {
            Board.board.ShowingHelpSwapMode = false;
            foreach (Token t in boardTokens)
            {
                LevelInterface.instance.formHelp.HelpTokens.Add(t);
                t.tokenSprite.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
            }

            LevelInterface.instance.formHelp.HelpTokens.Add(this);
            tokenSprite.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
            LevelInterface.instance.formHelp.GetComponent<RectTransform>().anchoredPosition =
                transform.localPosition.y < 500
                    ? new Vector2(27, 220)
                    : new Vector2(27, -220);
            LevelInterface.instance.HintArrow.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
        }

        return true;
    }

    /// <summary>
    /// Shakes for 1/speed seconds and loops 3*speed times, truncated: speed 1 gives 1 s and 3
    /// loops, speed 2 gives 0.5 s and 6 loops.
    /// </summary>
    public void Treme(float speed = 1f)
    {
        transform.DOShakeRotation(1f / speed, new Vector3(0, 0, 15), 10, 90, true)
            .SetLoops((int)(3f * speed), LoopType.Yoyo);
    }

    /// <summary>
    /// True when the piece sits on its cell's x and y; needs the piece to be attached.
    /// </summary>
    public bool NaPosicaoAnexado()
    {
        return Mathf.Approximately(_transform.position.x, Anexadoem.CachedTransform.position.x) &&
               Mathf.Approximately(_transform.position.y, Anexadoem.CachedTransform.position.y);
    }

    /// <summary>
    /// Walks left, right, up and down from this cell and collects matchable pieces with the same
    /// TokenId. A scan stops at the first cell that fails and after any piece with a wall on its
    /// far side. Each axis is kept only with at least two partners, which with this piece makes a
    /// run of three. For A A [A] B the left scan finds two and the row is kept.
    /// </summary>
    public void CheckCombinandoCom()
    {
        _combinandoCom.Clear();
        CombinandoComColuna.Clear();
        CombinandoComLinha.Clear();

        if (!Anexadoem)
            return;

        if (CanMoveLeft)
        {
            for (int _coluna = Anexadoem.Coluna - 1; _coluna >= 0; _coluna--)
            {
                BoardTab _tab = Board.board.Tabs[_coluna, Anexadoem.Linha];
                if (!_tab.TemAlgo() || !_tab.Token.GetPodeCombinar() ||
                    _tab.Token.TokenId != TokenId)
                {
                    break;
                }

                CombinandoComColuna.Add(_tab.Token);
                if (_tab.Token.Aparecendo)
                    _tab.Token.Aparecendo = false;
                if (!_tab.Token.CanMoveLeft)
                    break;
            }
        }

        if (CanMoveRight)
        {
            for (int _coluna = Anexadoem.Coluna + 1;
                 _coluna <= Board.board.Info.TotalColunas - 1;
                 _coluna++)
            {
                BoardTab _tab = Board.board.Tabs[_coluna, Anexadoem.Linha];
                if (!_tab.TemAlgo() || !_tab.Token.GetPodeCombinar() || !_tab.Token ||
                    _tab.Token.TokenId != TokenId)
                {
                    break;
                }

                CombinandoComColuna.Add(_tab.Token);
                if (_tab.Token.Aparecendo)
                    _tab.Token.Aparecendo = false;

                if (!_tab.Token.CanMoveRight)
                    break;
            }
        }

        // A single partner in the row is not a match, so the row list is dropped.
        if (CombinandoComColuna.Count < 2) CombinandoComColuna.Clear();

        if (CanMoveUp)
        {
            for (int _Linha = Anexadoem.Linha - 1; _Linha >= 0; _Linha--)
            {
                BoardTab _tab = Board.board.Tabs[Anexadoem.Coluna, _Linha];
                if (!_tab.TemAlgo() || !_tab.Token.GetPodeCombinar() ||
                    _tab.Token.TokenId != TokenId)
                {
                    break;
                }

                CombinandoComLinha.Add(_tab.Token);
                if (_tab.Token.Aparecendo)
                    _tab.Token.Aparecendo = false;

                if (!_tab.Token.CanMoveUp)
                    break;
            }
        }

        if (CanMoveDown)
        {
            for (int _Linha = Anexadoem.Linha + 1; _Linha <= Board.board.Info.TotalLinhas - 1; _Linha++)
            {
                BoardTab _tab = Board.board.Tabs[Anexadoem.Coluna, _Linha];
                if (!_tab.TemAlgo() ||
                    !_tab.Token.GetPodeCombinar() || _tab.Token.TokenId != TokenId)
                {
                    break;
                }

                CombinandoComLinha.Add(_tab.Token);
                if (_tab.Token.Aparecendo)
                    _tab.Token.Aparecendo = false;

                if (!_tab.Token.CanMoveDown)
                    break;
            }
        }

        // The same rule for the column: one partner above or below is dropped.
        if (CombinandoComLinha.Count < 2) CombinandoComLinha.Clear();


        _combinandoCom.AddRange(CombinandoComColuna);
        _combinandoCom.AddRange(CombinandoComLinha);
    }


    /// <summary>
    /// True when a neighbouring cell, as judged by the board's grow-smoke check, lets smoke spread
    /// into this piece; false while the piece is dying or any tween runs on its transform.
    /// </summary>
    public bool CheckGrowSmoke()
    {
        if (Morrendo)
            return false;

        if (DOTween.IsTweening(transform))
            return false;


        return Board.board.BoardTokenInColunaLinhaGrowSmoke(
                   Anexadoem.Coluna, Anexadoem.Linha - 1) ||
               Board.board.BoardTokenInColunaLinhaGrowSmoke(
                   Anexadoem.Coluna, Anexadoem.Linha + 1) ||
               Board.board.BoardTokenInColunaLinhaGrowSmoke(
                   Anexadoem.Coluna - 1, Anexadoem.Linha) ||
               Board.board.BoardTokenInColunaLinhaGrowSmoke(
                   Anexadoem.Coluna + 1, Anexadoem.Linha);
    }

    /// <summary>
    /// Only an idle, free, plain token on a visible cell turns into smoke; it joins the board's
    /// smoke list and the smoke fades in.
    /// </summary>
    public bool GrowSmoke()
    {
        if (Anexadoem.IsInvisible())
            return false;

        if (Info.TipoToken != TipoToken.Token || !PodeFocar())
            return false;

        PresoPattern = TabObstacle.Smoke;
        Board.board.SmokeList.Add(this);
        FadeIn();

        return true;
    }

    /// <summary>
    /// Starts the Update fade-out; the piece is removed when Alpha reaches 0, unless it may not
    /// die.
    /// </summary>
    public void Burn()
    {
        Morrendo = true;
    }

    /// <summary>
    /// Clears smoke from this piece: 2 coins, the smoke objective and the effect, which the pool
    /// takes back after 3 s. The second border update runs after the pattern is cleared, so
    /// neighbours redraw without this smoke.
    /// </summary>
    public void KillSmoke()
    {
        CoinGemBonus.Spawn(2, 0, Board.board.BoardToInterfacePos(transform.position),
            LevelInterface.instance.CoinsImage.transform.position);
        UpdateSmokeBorders();
        PresoPattern = TabObstacle.None;
        UpdateSmokeBorders();
        PoolManager.Pools["BoardItems"].Despawn(PoolManager.Pools["BoardItems"].Spawn("smoke_kill",
            transform.position, Quaternion.identity), 3);
        MasterAudio.PlaySound("sfx_smoke_kill");
        Board.board.Objectives.Smoke.QtdeCompleted++;
        Board.board.SmokeList.Remove(this);
    }
    
    /// <summary>
    /// Takes a pooled piece and runs Init on it with the given cell, type, sprite and obstacle.
    /// </summary>
    public static Token SpawnToken(BoardTab boardTab, bool fadeIn, TipoToken tipo, string tokenSprite,
        TabObstacle presopattern = TabObstacle.None, string obstaclesprite = "")
    {
        var newToken = PoolManager.Pools["BoardItems"].Spawn("Token").gameObject.GetComponent<Token>();
        newToken.Init(boardTab, fadeIn, tipo, tokenSprite, presopattern, obstaclesprite);
        return newToken;
    }

    /// <summary>
    /// Hits the cell specials and neighbours, remembers the cell, blocks falls into it for 1 s plus
    /// the given delay, then kills the piece without a second corner check.
    /// </summary>
    public void ScaleUpAndDownAndThenDie(float delay, BoardTab anexadoEm)
    {
        CheckCornersAndSpecialToken();

        _lastanexasdoem = anexadoEm;
        _lastanexasdoem.FallBlockedTickCount = 1 + delay;
        Mata(false);
    }

    public bool IsSmoke()
    {
        return PresoPattern == TabObstacle.Smoke;
    }

    /// <summary>
    /// A snowflake shows the sprite for its SnowFlakeLife, at scale 1, 0.9 or 0.8; at 0 none is
    /// shown. A smoke piece picks its sprite from which orthogonal neighbours are smoke: left and
    /// right only gives horizontal, all four gives smoke05. With no orthogonal smoke but a smoke
    /// diagonal, no branch matches and the sprite stays as it was.
    /// </summary>
    public void UpdateSmokeSnowFlakeSprites()
    {
        if (Info.TipoToken == TipoToken.SnowFlake && BlockedReason != TokenBlockedReason.SnowFlakeExplode)
        {
            SnowFlakeSprite3.gameObject.SetActive(Mathf.Approximately(SnowFlakeLife, 3));
            SnowFlakeSprite2.gameObject.SetActive(Mathf.Approximately(SnowFlakeLife, 2));
            SnowFlakeSprite1.gameObject.SetActive(Mathf.Approximately(SnowFlakeLife, 1));
            SnowFlakeSprite3.transform.localScale = Vector3.one;
            SnowFlakeSprite2.transform.localScale = Vector3.one * 0.9f;
            SnowFlakeSprite1.transform.localScale = Vector3.one * 0.8f;
        }

        if (PresoPattern != TabObstacle.Smoke)
            return;

        if (Anexadoem.LeftisSmoke && Anexadoem.RightisSmoke && !Anexadoem.DownisSmoke &&
            !Anexadoem.TopisSmoke) //horizontal
        {
            SetSmokeSprite("smoke_columnhorizontal");
        }
        else if (!Anexadoem.LeftisSmoke && Anexadoem.RightisSmoke && !Anexadoem.DownisSmoke &&
                 !Anexadoem.TopisSmoke) //corner left
        {
            SetSmokeSprite("smoke_cornerleft");   
        }
        else if (!Anexadoem.LeftisSmoke && !Anexadoem.RightisSmoke && Anexadoem.DownisSmoke &&
                 Anexadoem.TopisSmoke) //vertical
        {
            SetSmokeSprite("smoke_columnvertical");
        }
        else if (Anexadoem.LeftisSmoke && !Anexadoem.RightisSmoke && !Anexadoem.DownisSmoke &&
                 !Anexadoem.TopisSmoke) //corner right
        {
            SetSmokeSprite("smoke_cornerright");
        }
        else if (!Anexadoem.LeftisSmoke && !Anexadoem.RightisSmoke && !Anexadoem.DownisSmoke &&
                 Anexadoem.TopisSmoke) //corner down
        {
            SetSmokeSprite("smoke_cornerdown");
        }
        else if (!Anexadoem.LeftisSmoke && !Anexadoem.RightisSmoke && Anexadoem.DownisSmoke &&
                 !Anexadoem.TopisSmoke) //corner up
        {
            SetSmokeSprite("smoke_cornerup");
        }
        else if (Anexadoem.LeftisSmoke && Anexadoem.TopisSmoke && Anexadoem.RightisSmoke &&
                 Anexadoem.DownisSmoke)
        {
            SetSmokeSprite("smoke05");
        }
        else if (Anexadoem.LeftisSmoke && Anexadoem.RightisSmoke && Anexadoem.DownisSmoke && !Anexadoem.TopisSmoke)
        {
            SetSmokeSprite("smoke02");
        }
        else if (Anexadoem.DownisSmoke && Anexadoem.TopisSmoke && Anexadoem.RightisSmoke && !Anexadoem.LeftisSmoke)
        {
            SetSmokeSprite("smoke04");
        }
        else if (Anexadoem.DownisSmoke && Anexadoem.TopisSmoke && Anexadoem.LeftisSmoke && !Anexadoem.RightisSmoke)
        {
            SetSmokeSprite("smoke06");
        }
        else if (Anexadoem.LeftisSmoke && Anexadoem.RightisSmoke && Anexadoem.TopisSmoke && !Anexadoem.DownisSmoke)
        {
            SetSmokeSprite("smoke08");
        }
        else if (!Anexadoem.LeftisSmoke && !Anexadoem.RightisSmoke && !Anexadoem.TopisSmoke
                 && !Anexadoem.TopRightisSmoke && !Anexadoem.TopLeftisSmoke && !Anexadoem.DownLeftisSmoke
                 && !Anexadoem.DownisSmoke && !Anexadoem.DownRightisSmoke)
        {
            SetSmokeSprite("smoke_single");
        }
        else if (Anexadoem.DownisSmoke && Anexadoem.RightisSmoke && !Anexadoem.TopisSmoke && !Anexadoem.LeftisSmoke)
        {
            SetSmokeSprite("smoke01");
        }
        else if (Anexadoem.DownisSmoke && Anexadoem.LeftisSmoke && !Anexadoem.TopisSmoke && !Anexadoem.RightisSmoke)
        {
            SetSmokeSprite("smoke03");
        }
        else if (Anexadoem.TopisSmoke && Anexadoem.RightisSmoke && !Anexadoem.LeftisSmoke && !Anexadoem.DownisSmoke)
        {
            SetSmokeSprite("smoke07");
        }
        else if (Anexadoem.TopisSmoke && Anexadoem.LeftisSmoke && !Anexadoem.RightisSmoke && !Anexadoem.DownisSmoke)
        {
            SetSmokeSprite("smoke09");
        }
    }

    private void SetSmokeSprite(string smoke)
    {
        Smoke.sprite = Board.board.getTokenSprite(smoke);
    }


    /// <summary>
    /// Counts how many same-kind pieces would line up with this piece if it stood at _boardTab,
    /// using each cell's CheckTokenHint. An axis counts only with two or more; two matches to the
    /// left and one above gives 2.
    /// </summary>
    public int CheckCombinandoComSeEstiverNessaPosicao(BoardTab _boardTab)
    {
        _combinandoComHintColuna.Clear();
        _combinandoComHintLinha.Clear();

        if (!_boardTab)
            return 0;


        for (int _coluna = _boardTab.Coluna - 1; _coluna >= 0; _coluna--)
        {
            BoardTab _tab = Board.board.Tabs[_coluna, _boardTab.Linha];
            if (!_tab.CheckTokenHint(this))
            {
                break;
            }

            _combinandoComHintColuna.Add(_tab.Token);
        }

        for (int _coluna = _boardTab.Coluna + 1;
             _coluna <= Board.board.Info.TotalColunas - 1;
             _coluna++)
        {
            BoardTab _tab = Board.board.Tabs[_coluna, _boardTab.Linha];
            if (!_tab.CheckTokenHint(this))
            {
                break;
            }

            _combinandoComHintColuna.Add(_tab.Token);
        }

        if (_combinandoComHintColuna.Count < 2)
            _combinandoComHintColuna.Clear();

        for (int _Linha = _boardTab.Linha - 1; _Linha >= 0; _Linha--)
        {
            BoardTab _tab = Board.board.Tabs[_boardTab.Coluna, _Linha];
            if (!_tab.CheckTokenHint(this))
            {
                break;
            }

            _combinandoComHintLinha.Add(_tab.Token);
        }

        for (int _Linha = _boardTab.Linha + 1;
             _Linha <= Board.board.Info.TotalLinhas - 1;
             _Linha++)
        {
            BoardTab _tab = Board.board.Tabs[_boardTab.Coluna, _Linha];
            if (!_tab.CheckTokenHint(this))
            {
                break;
            }

            _combinandoComHintLinha.Add(_tab.Token);
        }

        if (_combinandoComHintLinha.Count < 2)
            _combinandoComHintLinha.Clear();

        return _combinandoComHintLinha.Count + _combinandoComHintColuna.Count;
    }

    /// <summary>
    /// Each direction is open when neither this cell nor the neighbour has a wall on the shared
    /// side; a missing neighbour counts as open. The piece must be attached.
    /// </summary>
    public bool CanMoveDown => !Anexadoem.BlockDown && Anexadoem.Down?.BlockUp != true;

    public bool CanMoveUp => !Anexadoem.BlockUp && Anexadoem.Up?.BlockDown != true;

    public bool CanMoveLeft => !Anexadoem.BlockLeft && Anexadoem.Left?.BlockRight != true;

    public bool CanMoveRight => !Anexadoem.BlockRight && Anexadoem.Right?.BlockLeft != true;


    public bool IsBlocked => BlockedReason != TokenBlockedReason.None;

    public int CombinandoComTotal => _combinandoCom.Count;

    /// <summary>
    /// Only plain tokens with no obstacle can freeze, and the only block allowed is an ongoing
    /// freeze.
    /// </summary>
    public bool CanFreeze => Info.TipoToken == TipoToken.Token
                             && PresoPattern == TabObstacle.None
                             && (!IsBlocked || BlockedReason == TokenBlockedReason.Freeze);

    /// <summary>
    /// Bars are the only obstacle that needs a match; CheckPreso passes them through for that
    /// reason.
    /// </summary>
    public bool IsPresoWithTokenWithNeedMatch => PresoPattern == TabObstacle.Bar;


    public void CongelaSePuder()
    {
        if (!CanFreeze)
            return;
        StartCoroutine(FreezeNow());
    }
    

    /// <summary>
    /// Covers the piece in ice, plays the forming effect and stays blocked for 2 s before
    /// unblocking.
    /// </summary>
    private IEnumerator FreezeNow()
    {
        PresoPattern = TabObstacle.Ice;
        FadeIn();
        BlockedReason = TokenBlockedReason.Freeze;
        PoolManager.Pools["BoardItems"].Despawn(PoolManager.Pools["BoardItems"].Spawn("ice_smoke_create",
            transform.position, Quaternion.identity), 2);
        yield return new WaitForSeconds(2f);
        BlockedReason = TokenBlockedReason.None;
    }

    /// <summary>
    /// Shows the given sprite in front and fades it out over 1.5 s.
    /// </summary>
    public void FadeOutObstacleFront(string sprite)
    {
        ObstacleFront.gameObject.SetActive(true);
        ObstacleFront.sprite = Board.board.getTokenSprite(sprite);
        ObstacleFront.color = Color.white;
        ObstacleFront.DOFade(0, 1.5f).OnComplete(() => { ObstacleFront.gameObject.SetActive(false); });
    }

    /// <summary>
    /// Plays a 0.2 s bounce while blocked. A first hit on an intact sign swaps it to the damaged
    /// sprite; a damaged sign, or any sign when kiilAllObstacle is set, rewards 5 coins and is
    /// removed.
    /// </summary>
    public void BreakSign(bool kiilAllObstacle = false)
    {
        BlockedReason = TokenBlockedReason.Kill;
        tokenSprite.DOKill(true);
        tokenSprite.transform.DOScale(Vector3.one * 1.2f, 0.1f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutBounce)
            .OnComplete(() =>
            {
                MasterAudio.PlaySound("sfx_sign_break");

                SpawnPool pool;
                PoolManager.Pools.TryGetValue("BoardItems", out pool);

                BlockedReason = TokenBlockedReason.None;
                if (!kiilAllObstacle && tokenSprite.sprite.name == "sign")
                {
                    pool.Spawn("sign_break", transform.position, Quaternion.identity);
                    tokenSprite.sprite = Board.board.getTokenSprite("sign2");
                }
                else
                {
                    CoinGemBonus.Spawn(5, 0, transform.position,
                        LevelInterface.instance.CoinsImage.transform.position);
                    pool.Spawn("sign_break", transform.position, Quaternion.identity);
                    Extermina();
                }
            });
    }

    /// <summary>
    /// Empty; Init still calls it for smoke pieces.
    /// </summary>
    public void GrowSmokeAnimation()
    {
    }

    /// <summary>
    /// Starts the forming animation for smoke or ice; other obstacles have none.
    /// </summary>
    public void FadeIn()
    {
        switch (PresoPattern)
        {
            case TabObstacle.Smoke:
                StartCoroutine(FadeInSmoke());
                break;
            case TabObstacle.Ice:
                StartCoroutine(FadeInIce());
                break;
        }
    }

    /// <summary>
    /// Blocks falls into the cell for 2 s and hides the smoke until the board is ready. The
    /// distortion alpha then rises from 0 to 1 over 2 s while the particles play.
    /// </summary>
    public IEnumerator FadeInSmoke()
    {
        Anexadoem.FallBlockedTickCount = 2;
        Smoke.GetComponent<_2dxFX_Distortion>()._Alpha = 0;
        Smoke.GetComponentInChildren<ParticleSystem>().Stop();

        yield return new WaitUntil(Board.board.IsReadyToPlay);
        Smoke.GetComponentInChildren<ParticleSystem>().Play();
        MasterAudio.PlaySound("sfx_smoke_grow");

        DOTween.To(() => Smoke.GetComponent<_2dxFX_Distortion>()._Alpha,
            x => Smoke.GetComponent<_2dxFX_Distortion>()._Alpha = x, 1, 2);
        Smoke.GetComponentInChildren<ParticleSystem>().Play();
    }

    /// <summary>
    /// Shows the liquify effect in place of the ice sprite. Once the board is ready it solidifies
    /// over 3 s and then swaps back to the Obstacle sprite, and falls into the cell are blocked for
    /// 2 s from that point.
    /// </summary>
    public IEnumerator FadeInIce()
    {
        Obstacle.gameObject.SetActive(false);
        IceEffect.gameObject.SetActive(true);
        IceEffect.GetComponent<_2dxFX_Liquify>().TurnToLiquid = 1;

        yield return new WaitUntil(Board.board.IsReadyToPlay);
        
        SpawnPool pool;
        PoolManager.Pools.TryGetValue("BoardItems", out pool);
        pool.Despawn(pool.Spawn("ice_smoke_create", transform.position, Quaternion.identity), 3);
        
        MasterAudio.PlaySound("sfx_ice_create");


        DOTween.To(() => IceEffect.GetComponent<_2dxFX_Liquify>().TurnToLiquid, 
            x => IceEffect.GetComponent<_2dxFX_Liquify>().TurnToLiquid = x, 0, 3)
            .SetEase(Ease.OutSine)
            .OnComplete(() =>
            {
                IceEffect.gameObject.SetActive(false);
                Obstacle.gameObject.SetActive(true);
            });
        Anexadoem.FallBlockedTickCount = 2;
    }

    /// <summary>
    /// Only ice melts here: the ice sprite hides and the liquify effect runs from 0 to 1 over 2 s.
    /// At the end the obstacle is cleared, 5 coins spawn, the objective and free-token counters
    /// rise and onComplete runs. For other obstacles nothing happens and onComplete is not called.
    /// </summary>
    public void FadeOut(Action onComplete = null)
    {
        if (PresoPattern == TabObstacle.Ice)
        {
            IceHideEffect.GetComponent<_2dxFX_Liquify>().TurnToLiquid = 0;
            IceHideEffect.gameObject.SetActive(true);
            Obstacle.DOFade(0, 0.1f).OnComplete(() => { Obstacle.gameObject.SetActive(false); });
            MasterAudio.PlaySound("sfx_ice_kill");

            DOTween.To(() => IceHideEffect.GetComponent<_2dxFX_Liquify>().TurnToLiquid,
                    x => IceHideEffect.GetComponent<_2dxFX_Liquify>().TurnToLiquid = x, 1,
                    2)
                .SetEase(Ease.OutSine)
                .OnComplete(() =>
                {
                    IceHideEffect.gameObject.SetActive(false);
                    Obstacle.color = Color.white;
                    PresoPattern = TabObstacle.None;

                    CoinGemBonus.Spawn(5, 0, transform.position,
                        LevelInterface.instance.CoinsImage.transform.position);
                    Board.board.Objectives.Bar.QtdeCompleted++;
                    Board.board.TotalTokensLivres++;
                    
                    onComplete?.Invoke();
                });
        }
    }

    /// <summary>
    /// Cross-fades stages over 1 s: the front renderer, holding the previous sprite, fades out
    /// while the new Obstacle sprite fades in.
    /// </summary>
    public void FadeOutObstacleFront()
    {
        Obstacle.color = new Color(1, 1, 1, 0);
        ObstacleFront.gameObject.SetActive(true);
        ObstacleFront.color = Color.white;
        ObstacleFront.DOFade(0, 1f).OnComplete(() => { ObstacleFront.gameObject.SetActive(false); });
        Obstacle.DOFade(1, 1f);
    }

    /// <summary>
    /// Shakes for 0.2 s, then steps the brick: unbroken goes to broken1, broken1 to broken2, and
    /// broken2 to broken3. Any other sprite, or kiilAllObstacle, explodes the brick for 5 coins and
    /// removes it.
    /// </summary>
    public void BreakBrick(bool kiilAllObstacle = false)
    {
        MasterAudio.PlaySound("sfx_brick_break");
        tokenSprite.transform.DOShakeRotation(0.1f, new Vector3(0, 0, 5), 10, 90, true)
            .SetLoops(2, LoopType.Yoyo)
            .OnComplete(() =>
            {
                if (!kiilAllObstacle && tokenSprite.sprite.name == "brick_unbroken")
                {
                    MasterAudio.PlaySound("sfx_brick");
                    PoolManager.Pools["BoardItems"].Spawn("brick_break", transform.position,
                        Quaternion.identity);
                    tokenSprite.sprite = Board.board.getTokenSprite("brick_broken1");
                }
                else if (!kiilAllObstacle && tokenSprite.sprite.name == "brick_broken1")
                {
                    MasterAudio.PlaySound("sfx_brick");
                    PoolManager.Pools["BoardItems"].Spawn("brick_break2", transform.position,
                        Quaternion.identity);
                    tokenSprite.sprite = Board.board.getTokenSprite("brick_broken2");
                }
                else if (!kiilAllObstacle && tokenSprite.sprite.name == "brick_broken2")
                {
                    MasterAudio.PlaySound("sfx_brick");
                    PoolManager.Pools["BoardItems"].Spawn("brick_break2", transform.position,
                        Quaternion.identity);
                    tokenSprite.sprite = Board.board.getTokenSprite("brick_broken3");
                }
                else
                {
                    MasterAudio.PlaySound("sfx_brick_explode");
                    CoinGemBonus.Spawn(5, 0, transform.position,
                        LevelInterface.instance.CoinsImage.transform.position);
                    PoolManager.Pools["BoardItems"].Spawn("brick_break2", transform.position,
                        Quaternion.identity);
                    Extermina();
                }
            });
    }


    /// <summary>
    /// Main hit entry point. It refuses pieces that are fading in, tweening mid-move or blocked,
    /// then blocks the piece while it works so nested hits return false. It returns false when
    /// something absorbs the hit and true when the hit reached the piece.
    /// </summary>
    public bool Mata(bool checkCorners = true, bool isPowerUp = false, bool checkQuebra = true, bool kiilAllObstacle = false)
    {
        if (Aparecendo || (EmMovimento > 0 && AnimandoTween) || IsBlocked)
            return false;


        BlockedReason = TokenBlockedReason.Kill;
        if (Anexadoem)
        {
            _lastanexasdoem = Anexadoem;
            // The piece's own obstacle absorbs first; for power-up hits a bar can also absorb.
            if (!CheckPreso(kiilAllObstacle))
                if (!isPowerUp || !CheckPresoMatch(kiilAllObstacle))
                {
                    // The cell's breakable content absorbs next, leaving the piece in place.
                    if (checkQuebra && Anexadoem.QuebraSeTiverAlgo(0, kiilAllObstacle))
                    {
                        BlockedReason = TokenBlockedReason.None;
                        return false;
                    }

                    // A hit power-up explodes. A plain piece hits its cell specials and neighbours
                    // as the flags ask, and fades out only if it may die.
                    if (Info.IsPowerUp())
                        ExplodePowerUp();
                    else
                    {
                        if (checkQuebra) CheckSpecialToken();
                        if (checkCorners) CheckCorners();

                        if (Info.PodeMorrer)
                            FadeOutAndDespawn();
                    }

                    BlockedReason = TokenBlockedReason.None;
                    return true;
                }
        }
        else if (Info.PodeMorrer)
        {
            Despawn();
        }

        BlockedReason = TokenBlockedReason.None;
        return false;
    }

    /// <summary>
    /// Blocks the piece and shrinks it to zero over 0.3 s before it despawns.
    /// </summary>
    private void FadeOutAndDespawn()
    {
        BlockedReason = TokenBlockedReason.FadeOut;
        tokenSprite.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).OnComplete(Despawn);
    }

    /// <summary>
    /// Lets the cell kill its special content and counts this piece toward any matching token
    /// objective.
    /// </summary>
    public void CheckSpecialToken()
    {
        Anexadoem?.KillSpecialTokenIfPossible();
        CheckObjectiveParticle();
        JaQuebrouCoisasEmbaixo = true;
    }

    /// <summary>
    /// Restarts the board's hint timer; plain tokens also hit their four neighbours, at most once
    /// per frame.
    /// </summary>
    public void CheckCorners()
    {
        Board.board.HintTickCount = 0;
        if (Info.TipoToken == TipoToken.Token && !JaChecouLaterais)
            QuebraAnexadoLaterais();
    }


    private void CheckCornersAndSpecialToken()
    {
        CheckSpecialToken();
        CheckCorners();
    }

    /// <summary>
    /// Optionally runs the cell and neighbour hits first, then removes the piece only if PodeMorrer
    /// allows it.
    /// </summary>
    public void Extermina(bool geraScore = false, bool quebraEmBaixo = false, bool quebraLaterais = false)
    {
        if (quebraEmBaixo)
            CheckSpecialToken();
        if (quebraLaterais)
            CheckCorners();
        if (Info.PodeMorrer)
            Despawn();
    }

    /// <summary>
    /// Removes the piece whether or not PodeMorrer allows it.
    /// </summary>
    public void ExterminaDeQualquerManeira()
    {
        Despawn();
    }

    /// <summary>
    /// Returns early when the pool does not hold this instance as spawned, so double despawns are
    /// ignored. Detaching first keeps the last cell for OnDespawned.
    /// </summary>
    public void Despawn()
    {
        if (!PoolManager.Pools["BoardItems"].IsSpawned(transform))
            return;

        Desanexa();
        Anexadoem = null;
        PoolManager.Pools["BoardItems"].Despawn(transform);
    }

    /// <summary>
    /// One hit on a snowflake; at life 0 none of its three sprites is shown.
    /// </summary>
    public void BreakSnowFlake()
    {
        SnowFlakeLife--;
        UpdateSmokeSnowFlakeSprites();
    }

    /// <summary>
    /// Bobs the TNT sprite for 1 s and then lowers the countdown by one. At 0, every BeltBomb
    /// linked to this TNT explodes after 0.1 s per unit of ColunaLinhaVector2 distance, 0.3 s for
    /// one three cells away, and the TNT goes off as a Bomb.
    /// </summary>
    public IEnumerator ExplodeTNT()
    {
        Vector2 pos = Anexadoem.ColunaLinhaVector2;

        SpriteTNT.transform.DOLocalMoveY(-14f, 0.5f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.InOutSine);

        yield return new WaitForSeconds(0.5f);
        MasterAudio.PlaySound("sfx_tnt");
        yield return new WaitForSeconds(0.5f);
        MasterAudio.PlaySound("sfx_bombnumber");
        BeltTNTPower--;

        if (BeltTNTPower <= 0)
        {
            BeltTNTPower = 0;
            foreach (BoardTab tab in Board.board.Tabs)
            {
                if (tab.Token != this)
                {
                    if (tab.Token?.BeltTNT == this)
                    {
                        tab.StartCoroutine(tab.Token?.ExplodeBeltBulding(
                            Vector2.Distance(pos, tab.Token.Anexadoem.ColunaLinhaVector2)));
                    }
                }
            }

            Info.PodeMorrer = true;
            ExplodePowerUp(TipoToken.Bomb);
        }
    }

    /// <summary>
    /// After the distance delay it plays the explosion, makes every building in this column from
    /// Linha - 1 up to row 1 killable and able to fall, and marks this cell so a building falling
    /// into it explodes in UpdateRoutines. Then it despawns.
    /// </summary>
    private IEnumerator ExplodeBeltBulding(float distance, bool BigExplosion = true)
    {
        yield return new WaitForSeconds(distance * 0.1f);

        SpawnPool pool;
        PoolManager.Pools.TryGetValue("BoardItems", out pool);
        pool.Spawn("BuldingExplosion", Anexadoem.CachedTransform.position, Quaternion.identity);

        MasterAudio.PlaySound("sfx_explosion");

        BoardTab tab = Anexadoem;
        if (tab != null)
        {
            for (int y = tab.Linha - 1; y >= 1; y--)
            {
                BoardTab down = Board.board.BoardTabinColunaLinha(tab.Coluna, y);
                if (down && down.Token && down.Token.IsBulding)
                {
                    down.Token.Info.PodeMorrer = true;
                    down.Token.Info.PodeCair = true;
                }
            }

            tab.KillBuldingIfFallHere = true;
        }

        Despawn();

        CameraPlay.Pinch(CameraPlay.PosScreenX(transform.position), CameraPlay.PosScreenY(transform.position), 0.2f,
            0.05f);
        CameraPlay.Shockwave(CameraPlay.PosScreenX(transform.position), CameraPlay.PosScreenY(transform.position),
            1, 0.25f);
    }


    public bool IsEarth()
    {
        return Info.TipoToken == TipoToken.Earth || Info.TipoToken == TipoToken.EarthGem;
    }

    /// <summary>
    /// False for the five building types, the same set as IsBulding.
    /// </summary>
    public bool PodeEscorrerPraLateral()
    {
        return Info.TipoToken != TipoToken.building_window && 
               Info.TipoToken != TipoToken.building_nowindow &&
               Info.TipoToken != TipoToken.broke_window0 && 
               Info.TipoToken != TipoToken.broke_window1 && 
               Info.TipoToken != TipoToken.broke_window2;
    }

    /// <summary>
    /// Editor gizmo: green when the piece can fall right now, red when it cannot.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = PodeCair() ? Color.green : Color.red;
        Gizmos.DrawSphere(transform.position, 10);
    }
}
