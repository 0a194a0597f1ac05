/*
 * Each instance is one cell at (Coluna, Linha) on a grid owned by Board, reached through the
 * static Board.board; neighbour properties and column scans read other cells through that lookup
 * or Board.Tabs. Init places the cell, loads saved flags and creates its starting piece through
 * SpawnToken, which always removes any existing piece first. Every FixedUpdate counts down timers,
 * shows or hides the tile, gold markers and piece, and refills an empty spawn cell before asking
 * the board to recheck falls. Update runs the delayed firecracker explosion through
 * QuebraSeTiverAlgo and the gold tile, and copies blocker, gate and warp flags onto their sprites
 * every frame. The pool callbacks OnSpawned and OnDespawned reset flags and remove the piece, so a
 * reused cell starts clear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using DG.Tweening;
using TMPro;
using DarkTonic.MasterAudio;
using UnityEngine.EventSystems;

public class BoardTab : MonoBehaviour
{
	[Header("Editor")]
	public SpriteRenderer SpecialTokenSprite;
    public SpriteRenderer SpecialToken2Sprite;
    public SpriteRenderer WarpInSprite;
	public SpriteRenderer WarpOutSprite;
	public TextMeshPro WarpInNumber;
	public TextMeshPro WarpOutNumber;
	public SpriteRenderer TabSprite;
	public SpriteRenderer spriteFocused;
	public SpriteRenderer BlockLeftSprite;
	public SpriteRenderer BlockRightSprite;
	public SpriteRenderer BlockUpSprite;
	public SpriteRenderer BlockDownSprite;
	public SpriteRenderer CancelaSprite;
	public SpriteRenderer CancelaSprite2;
	public TextMeshPro labelEmptyEditor;
	public TextMeshPro labelNoSpawnEditor;
	public TextMeshPro EditorLabel;
	[Header("Config")]
	public float FallBlockedTickCount = 0;
	/// <summary>
	/// Drops by ten times fixedDeltaTime each physics step, so a value of 1 lasts about 0.1 s and
	/// the 0.1 set for signs lasts about 0.01 s. While it is positive, QuebraSeTiverAlgo returns
	/// false before the obstacle branches, though buildings and gates are checked before it.
	/// </summary>
	public float NaoPodeChecarQuebraAgora = 0f;
	[Header("BlockMatch")]
	public bool BlockLeft = false;
	public bool BlockRight = false;
	public bool BlockUp = false;
	public bool BlockDown = false;
	/// <summary>
	/// A value of 1 marks the gate cell that shows the gate sprite and takes hits. Any nonzero
	/// value makes PodeCairAqui false and ends the upward scan in PodeReceberEscorrendoLaterais
	/// with true.
	/// </summary>
	public int Cancela = 0;
	/// <summary>
	/// A positive value marks a warp cell. In the editor, keys 1 and 2 set an already positive
	/// value to 1 or 2, and the number is shown beside the sprite.
	/// </summary>
	public int WarpIn = 0;
	public int WarpOut = 0;
	[Header("Runtime")]
	public Transform CachedTransform;
	/// <summary>
	/// Linha grows downward, so Up is Linha - 1. At the edges the lookup can give null, which is
	/// why PrecisaVerificarPuloLinhasEmBranco and NaoTemComoEscorrerAqui guard these results with
	/// ?.
	/// </summary>
	public BoardTab Left => Board.board.BoardTabinColunaLinha(Coluna - 1, Linha);
	public BoardTab UpLeft => Board.board.BoardTabinColunaLinha(Coluna - 1, Linha - 1);
	public BoardTab Right => Board.board.BoardTabinColunaLinha(Coluna + 1, Linha);
	public BoardTab UpRight => Board.board.BoardTabinColunaLinha(Coluna + 1, Linha - 1);
	public BoardTab Up => Board.board.BoardTabinColunaLinha(Coluna, Linha - 1);
	public BoardTab Down => Board.board.BoardTabinColunaLinha(Coluna, Linha + 1);
	public BoardTab DownLeft => Board.board.BoardTabinColunaLinha(Coluna - 1, Linha + 1);
	public BoardTab DownRight => Board.board.BoardTabinColunaLinha(Coluna + 1, Linha + 1);

	public bool LeftisSmoke => isSmoke(Board.board.BoardTabinColunaLinha(Coluna - 1, Linha));
	public bool TopLeftisSmoke => isSmoke(Board.board.BoardTabinColunaLinha(Coluna - 1, Linha - 1));
	public bool RightisSmoke => isSmoke(Board.board.BoardTabinColunaLinha(Coluna + 1, Linha));
	public bool TopRightisSmoke => isSmoke(Board.board.BoardTabinColunaLinha(Coluna + 1, Linha - 1));
	public bool TopisSmoke => isSmoke(Board.board.BoardTabinColunaLinha(Coluna, Linha - 1));
	public bool DownisSmoke => isSmoke(Board.board.BoardTabinColunaLinha(Coluna, Linha + 1));
	public bool DownLeftisSmoke => isSmoke(Board.board.BoardTabinColunaLinha(Coluna - 1, Linha + 1));
	public bool DownRightisSmoke => isSmoke(Board.board.BoardTabinColunaLinha(Coluna + 1, Linha + 1));
	/// <summary>
	/// A missing neighbour or an empty one counts as not smoke.
	/// </summary>
	bool isSmoke(BoardTab tab){
		if (tab?.Token == null) return false;
		return tab.Token.IsSmoke();
	}

    public Board Board;

    /// <summary>
    /// PodeReceberEscorrendoLaterais reads WarpInTab of any cell with WarpOut &gt; 0 without a null
    /// check, so every exit cell that scan can reach needs it set.
    /// </summary>
    public BoardTab WarpInTab;
    public BoardTab WarpOutTab;

    [SerializeField]
	private Token _token;
    public Token Token
	{
		get { return _token; }
        set { _token = value; }
    }
    private bool _visible = false;	
	public bool NoSpawn = false;
	/// <summary>
	/// When set, FixedUpdate refills this cell whenever it is empty and Board.SpawnActive is true.
	/// Both column scans stop at a spawn cell.
	/// </summary>
	public bool Spawn { get; set; }
	public Color OldColor;
	public Sprite CurrentTileSprite = null;
	public bool KillBuldingIfFallHere = false;
	public bool Emptyatstart = false;
	public bool SpecialToken = false;
	public bool SpecialToken2 = false;
	public int Coluna = 0;
	public int Linha = 0;
	/// <summary>
	/// Seconds left before the firecracker goes off here. ShouldExplodeFireCrackCount is how many
	/// break attempts run when it reaches zero.
	/// </summary>
	public float ShouldExplodeFireCrack = 0;
	public int ShouldExplodeFireCrackCount = 0;
	/// <summary>
	/// Grows up to 0.2 s in Update. HitNaCancela ignores hits until 0.2 s have passed since the
	/// last accepted hit, so several breaks in one burst remove only one gate point.
	/// </summary>
	private float HitNaCancelaTickCount = 0;
	/// <summary>
	/// The setter ANDs the value with CanBeEdited, which always returns true here. In editor mode
	/// the renderer stays on and the sprite switches between tile and grid; in play the renderer is
	/// simply on or off.
	/// </summary>
	public bool Visible {
		get {
			return _visible;
		}
		set {
			_visible = CanBeEdited() & value;
			if (Board.board.EditorMode)
			{
				TabSprite.sprite = _visible ? GetTileSprite() : Board.board.getTokenSprite("tab_grid");
				TabSprite.GetComponent<Renderer>().enabled = true;
			} else {
				TabSprite.GetComponent<Renderer>().enabled = _visible;
			}
			if (!_visible)
			{
				_visible = false;
			}
		}
	}
	Sprite GetTileSprite()
	{
		return Board.board.getTokenSprite("tab");
	}

	bool EstaLivrePraCairEmBaixo => PodeCairAqui();

	public Vector2 ColunaLinhaVector2 => new Vector2(Coluna, Linha);

	public bool IsWarpInOut => WarpIn > 0 || WarpOut > 0;
	/// <summary>
	/// Stored on the board instance, so only one cell across the board holds focus at a time.
	/// </summary>
	public static BoardTab TabFocused
	{
		get
		{
			return Board.board.TabFocused;
		}
		set
		{
			Board.board.TabFocused = value;
		}
	}

	void Awake()
	{
		CachedTransform = transform;
	}

	void Update()
	{
		// Toggles the fixed flag on the focused cell's piece. Init(Board, BoardTabSave) reads that
		// flag to decide whether the saved sprite name is passed on when spawning.
		if (Input.GetKeyDown(KeyCode.F) && TabFocused == this && Token)
		{
			Token.TokenFixo = !Token.TokenFixo;
		}

		if (HitNaCancelaTickCount < 0.2f)
			HitNaCancelaTickCount += Time.deltaTime;

		if (ShouldExplodeFireCrack > 0)
		{
			// A moving piece sets the timer straight to zero, so the check below fires in this
			// same frame instead of waiting out the delay.
			if (Token && Token.EmMovimento > 0) ShouldExplodeFireCrack = 0;
			else ShouldExplodeFireCrack -= Time.deltaTime;

			if (ShouldExplodeFireCrack <= 0)
			{
				
				// Each pending count is one break attempt. The cooldown is cleared first so an
				// earlier hit cannot swallow it: with a count of 2 on a brick, both passes hit the
				// brick. If nothing broke, the gold tile is removed and an unblocked piece is
				// killed with effects.
				while (ShouldExplodeFireCrackCount > 0)
				{
					NaoPodeChecarQuebraAgora = 0;
					var breaked = QuebraSeTiverAlgo();
					if (breaked == false)
					{
						
						KillSpecialTokenIfPossible();
						
						if (Token && !Token.IsBlocked)
						{
							PoolManager.Pools["BoardItems"].Despawn(PoolManager.Pools["BoardItems"].Spawn("BombParticleExplode", transform.position, Quaternion.identity), 2);
							MasterAudio.PlaySound("sfx_firecrack_explode");
							// The first argument is true only in Casual game mode.
							Token.Mata(Main.main.player.SaveData.GameMode == GameMode.Casual, true);
							ShouldExplodeFireCrack = 0;
						}
					}
					else
					{
						ShouldExplodeFireCrack = 0;
					}
					ShouldExplodeFireCrackCount--;
				}
			}
		}

		// Synced every frame, so changing these flags needs no extra call. Only the cell with
		// Cancela equal to 1 shows the gate sprite.
		BlockLeftSprite.gameObject.SetActive(BlockLeft);
		BlockRightSprite.gameObject.SetActive(BlockRight);
		BlockUpSprite.gameObject.SetActive(BlockUp);
		BlockDownSprite.gameObject.SetActive(BlockDown);
		CancelaSprite.gameObject.SetActive(Cancela == 1);
		WarpInSprite.gameObject.SetActive(WarpIn > 0);
		WarpOutSprite.gameObject.SetActive(WarpOut > 0);

		if (Board.board.EditorMode)
		{
			WarpInNumber.text = WarpIn.ToString();
			WarpOutNumber.text = WarpOut.ToString();
			WarpInNumber.gameObject.SetActive(WarpIn > 0);
			WarpOutNumber.gameObject.SetActive(WarpOut > 0);
			if (spriteFocused.gameObject.activeSelf && Input.GetKeyDown(KeyCode.Alpha1))
			{
				if (WarpIn > 0) WarpIn = 1;
				if (WarpOut > 0) WarpOut = 1;
			}
			if (spriteFocused.gameObject.activeSelf && Input.GetKeyDown(KeyCode.Alpha2))
			{
				if (WarpIn > 0) WarpIn = 2;
				if (WarpOut > 0) WarpOut = 2;
			}
            // In the editor, a second gold layer always implies the first.
            if (SpecialToken2)
                SpecialToken = true;
		}
	}

	private void FixedUpdate()
	{
		NaoPodeChecarQuebraAgora -= Time.fixedDeltaTime * 10f;
		CheckFocoPoder();
		// IsInvisible is false for any occupied cell, so a piece keeps its cell shown even when
		// Visible is false.
		TabSprite.gameObject.SetActive(!IsInvisible());
		SpecialTokenSprite.gameObject.SetActive(SpecialToken && !IsInvisible());
		SpecialToken2Sprite.gameObject.SetActive(SpecialToken2 && !IsInvisible());
		if (Token)
			Token.gameObject.SetActive(!IsInvisible());
		if (FallBlockedTickCount > 0)
			FallBlockedTickCount -= Time.fixedDeltaTime;

		// Refills the spawn cell, then asks the board to recheck falls so the new piece can drop.
		if (Board.SpawnActive && Spawn && Token == null)
		{
			SpawnToken(true, TipoToken.Token);
			Board.board.VerificaQuedas();
		}

		UpdateColors();
		if (Board.EditorMode)
		{
			labelNoSpawnEditor.gameObject.SetActive(NoSpawn);
			labelEmptyEditor.gameObject.SetActive(Emptyatstart);
		}
	}

	/// <summary>
	/// A cell counts as visible whenever it holds a piece, whatever Visible says. IsBlocked, by
	/// contrast, reads only Visible.
	/// </summary>
	public bool IsInvisible()
	{
		if (Token != null)
			return false;
        return (Visible == false);
    }

    /// <summary>
    /// Copies the tile color, alpha included, onto every overlay sprite. Because FixedUpdate calls
    /// this every step, the overlays follow a fade tween on TabSprite as it runs.
    /// </summary>
    private void UpdateColors()
    {
        if (TabSprite.color != OldColor)
        {
            SpecialTokenSprite.color = TabSprite.color;
            SpecialToken2Sprite.color = TabSprite.color;
            spriteFocused.color = TabSprite.color;
            OldColor = TabSprite.color;
            BlockLeftSprite.color = TabSprite.color;
            BlockRightSprite.color = TabSprite.color;
            BlockUpSprite.color = TabSprite.color;
            BlockDownSprite.color = TabSprite.color;
            WarpInSprite.color = TabSprite.color;
            WarpOutSprite.color = TabSprite.color;
            CancelaSprite.color = TabSprite.color;
            CancelaSprite2.color = TabSprite.color;
        }
	}

	/// <summary>
	/// Outside the editor, hides the focus highlight once the board has no piece in focus.
	/// </summary>
	void CheckFocoPoder()
	{
		if (Board.board.EditorMode == false)
		{
			if (Board.board.TokenEmFoco == null && spriteFocused.gameObject.activeSelf)
			{
				spriteFocused.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Removes the current piece before creating a new one, marks the cell visible and resets the
	/// board's LastSpawnTickCount. It returns whatever the static Token.SpawnToken produces.
	/// </summary>
	public Token SpawnToken(bool fadeIn, TipoToken tipo, string tokenSprite = "", TabObstacle presopattern = TabObstacle.None, string obstaclesprite = "")
	{
		if (Token) Token.Extermina();
		Visible = true;
		Board.board.LastSpawnTickCount = 0;
		return Token.SpawnToken(this, fadeIn, tipo, tokenSprite, presopattern, obstaclesprite);
	}

	public void Init(Board _board, int _coluna, int _linha)
	{

		Board = _board;

		Coluna = _coluna;
		Linha = _linha;
		Emptyatstart = false;
		_visible = false;
		NoSpawn = false;

		// Width times column for x, and height times (13 - Linha) for y. Linha 0 sits 13 heights
		// up and Linha 13 sits at 0, so row 0 is the top.
		transform.localPosition = new Vector3((Board.Info.TabWidth * Coluna), (Board.Info.TabHeight * (13 - Linha)), 1f);
		name = "Tab" + Coluna + "_" + Linha;

		if (!Board.board.EditorMode)
		{
			// Outside the editor the tile starts fully transparent until FadeIn raises its alpha
			// to 1.
			TabSprite.color = new Color(1, 1, 1, 0);
		}
		Configure();
	}

	/// <summary>
	/// Runs the plain Init first, which clears Emptyatstart, NoSpawn and visibility, then applies
	/// the saved values. Configure runs again once SpecialToken is known.
	/// </summary>
	public void Init(Board _board, BoardTabSave _save)
	{
		Init(_board, _save.Coluna, _save.Linha);
		Emptyatstart = _save.EmptyAtStart;
		SpecialToken = _save.TokenSpecial;
		Visible = true;
		NoSpawn = _save.NoSpawn;

		Configure();

		Token t = null;
		if (_save.TipoToken != TipoToken.None)
		{
			// Only fixed pieces keep their saved sprite name; other pieces get an empty name.
			t = SpawnToken(false, _save.TipoToken, _save.TokenFixo ? _save.Token : "", _save.PresoPattern, _save.Obstacle);
		}
		if (t)
		{
			t.TokenFixo = _save.TokenFixo;
		}
		// Visible was set above, so both lines resolve to the tile sprite.
		CurrentTileSprite = _visible ? GetTileSprite() : Board.board.getTokenSprite("tab_grid");
		TabSprite.sprite = CurrentTileSprite ? GetTileSprite() : Board.board.getTokenSprite("tab_grid");
	}

	public void Configure()
	{
		// The first marker sprite also shows for a second-layer gold tile.
		SpecialTokenSprite.gameObject.SetActive((SpecialToken || SpecialToken2) && !IsInvisible());
		SpecialToken2Sprite.gameObject.SetActive(SpecialToken2 && !IsInvisible());
	}

	public void GlowGoldTile()
	{
		if (SpecialToken == false && SpecialToken2 == false) return;

		SpecialTokenSprite.gameObject.SetActive(true);
		SpecialTokenSprite.color = new Color(1, 1, 1, 0);
		// Fades the marker from alpha 0 to 0.7 over 2 s, then back again. Two yoyo loops last 4 s
		// in all and end transparent.
		DOTween.ToAlpha(()=> SpecialTokenSprite.color, x=> SpecialTokenSprite.color = x, 0.7f, 2).SetLoops(2, LoopType.Yoyo);
	}

	public bool TemTokenNaoPodeCair()
	{
		return Token != null && Token.PodeCair() == false;
	}

	/// <summary>
	/// Returns false for a hidden cell. Otherwise it walks from this row up to row 0, and the first
	/// rule that matches decides the result. An invisible cell, a gate, a brick, earth, sign or
	/// cone, or a piece that cannot fall or is locked gives true. A blocked piece, a fallable
	/// piece, a warp exit fed by a fallable token, or a spawn cell gives false. For example, empty
	/// cells with a brick two rows up give true, while a normal piece above gives false. The
	/// obstacle-type check comes before the blocked check, so a blocked brick still gives true.
	/// </summary>
	public bool PodeReceberEscorrendoLaterais()
	{
		if (!Visible) return false;

		for (int i = Linha; i >= 0; i--)
		{
			if (Board.Tabs[Coluna, i].IsInvisible()) return true;

			if (Board.Tabs[Coluna, i].Cancela > 0) return true;

			if (Board.Tabs[Coluna, i].WarpOut > 0 && Board.Tabs[Coluna, i].WarpInTab.TemToken() && Board.Tabs[Coluna, i].WarpInTab.Token.PodeCair()) return false;

			if (Board.Tabs[Coluna, i].Token)
			if (Board.Tabs[Coluna, i].Token.Info.TipoToken == TipoToken.Brick || Board.Tabs[Coluna, i].Token.Info.TipoToken == TipoToken.Earth || Board.Tabs[Coluna, i].Token.Info.TipoToken == TipoToken.Sign || Board.Tabs[Coluna, i].Token.Info.TipoToken == TipoToken.Cone) return true;

			if (Board.Tabs[Coluna, i].Token && Board.Tabs[Coluna, i].Token.IsBlocked) return false;

			if (Board.Tabs[Coluna, i].TemAlgo() && !Board.Tabs[Coluna, i].Token.Info.PodeCair) return true;

			if (Board.Tabs[Coluna, i].TemAlgo() && Board.Tabs[Coluna, i].Token.TemAlgumaTravaParaCair()) return true;

			if (Board.Tabs[Coluna, i].TemAlgo() && Board.Tabs[Coluna, i].Token.Info.PodeCair) return false;

			if (Board.Tabs[Coluna, i].Spawn)  return false;
		}
		return false;
	}

	/// <summary>
	/// True only for a visible, empty cell with no fall cooldown and no gate. With checkWarp set,
	/// warp entry and exit cells are refused as well.
	/// </summary>
	public bool PodeCairAqui(bool checkWarp=false)
	{		
		var r = Visible;
		r = r && (!IsInvisible());
		r = r && (Token == null);
		r = r && (!TemTokenNaoPodeCair());
		r = r && (FallBlockedTickCount <= 0);
		r = r && (Cancela == 0);
		if (checkWarp) r = r && (WarpIn <= 0 && !(WarpOut > 0));
		return r;
	}

	public bool TemAlgo()
	{
		return Token != null;
	}

	/// <summary>
	/// TemAlgo accepts any occupant; this one accepts only pieces of type Token.
	/// </summary>
	public bool TemToken()
	{
		return (Token != null && Token.Info.TipoToken == TipoToken.Token);
	}

	public void CheckCombinadosCom()
	{
		if (Token != null)
		{
			if (Token.GetPodeCombinar())
			{
				Token.CheckCombinandoCom();
			}
		}
	}

	/// <summary>
	/// Reads only Visible, unlike IsInvisible, which treats an occupied cell as visible.
	/// </summary>
	public bool IsBlocked()
	{
		return !Visible;
	}

	public bool HaveBlockage()
	{
		return BlockDown || BlockLeft || BlockRight || BlockUp;
	}

	/// <summary>
	/// Maps the cell from a board-camera screen point into world space of the interface camera, for
	/// placing interface effects over it.
	/// </summary>
	public Vector3 PositionCameraInterface()
	{
		Vector3 cell = Board.board.BoardCamera.WorldToScreenPoint(transform.position);
		cell = LevelInterface.instance.CameraInterface.ScreenToWorldPoint(cell);
		return cell;
	}

	/// <summary>
	/// Checks only the cells above this one and fails on the first spawn or hidden cell. For row 0
	/// the loop never runs, so it returns true.
	/// </summary>
	public bool PodeCairObjetoVerticalmente()
	{
		for (int i = Linha - 1; i >= 0; i--)
		{
			if (Board.Tabs[Coluna, i].Spawn)  return false;
			if (!Board.Tabs[Coluna, i].Visible) return false;
		}
		return true;
	}

	public bool TemObjectoPodePular()
	{
		return TemAlgo() && !Token.Info.PodeCair;
	}

	/// <summary>
	/// A true result means the hit was used up. Buildings and gates take the hit before the
	/// cooldown is checked. The BlockedID skip needs BlockedID &gt; 0, so the default blockedId of
	/// 0 never matches.
	/// </summary>
	public bool QuebraSeTiverAlgo(int blockedId = 0, bool kiilAllObstacle=false)
	{
        if (Token && Token.IsBulding)
        {
			return true;
        }

		if (Cancela == 1)
		{
			HitNaCancela();
			return true;
		}

		if (NaoPodeChecarQuebraAgora > 0 || ((Token != null && Token.BlockedID > 0 && Token.BlockedID == blockedId) || IsInvisible()))
		{
			return false;
		}

		if (Token?.Info.TipoToken == TipoToken.SnowFlake)
		{
			Token.ExplodeSnowFlake();
			return true;
		}

		if (Token?.Info.TipoToken == TipoToken.BeltTNT)
		{
			StartCoroutine(Token.ExplodeTNT());
			return true;
		}

		if (Token?.Info.TipoToken == TipoToken.Brick)
		{
			Token.BreakBrick(kiilAllObstacle);
			NaoPodeChecarQuebraAgora = 1;
			return true;
		}
		else if (Token?.Info.TipoToken == TipoToken.Earth)
		{
			// The sprite name holds the earth stage: earth1 becomes earth2, and earth2 becomes
			// earth3. A hit on earth3, or any hit with kiilAllObstacle, destroys the earth and
			// pays the coin reward.
			if (kiilAllObstacle == false && Token.tokenSprite.sprite.name == "earth1")
			{
				MasterAudio.PlaySound("sfx_earth");
				PoolManager.Pools["BoardItems"].Despawn(PoolManager.Pools["BoardItems"].Spawn("earth_break", transform.position, Quaternion.identity), 6);
				Token.tokenSprite.sprite = Board.board.getTokenSprite("earth2");
				Token.FadeOutObstacleFront("earth1");
			}
			else if (kiilAllObstacle == false && Token.tokenSprite.sprite.name == "earth2")
			{
				MasterAudio.PlaySound("sfx_earth");
				PoolManager.Pools["BoardItems"].Despawn(PoolManager.Pools["BoardItems"].Spawn("earth_break", transform.position, Quaternion.identity), 6);
				Token.tokenSprite.sprite = Board.board.getTokenSprite("earth3");
				Token.FadeOutObstacleFront("earth2");
			}
			else
			{
				MasterAudio.PlaySound("sfx_earth_break");
                CoinGemBonus.Spawn(5, 0, Board.board.BoardToInterfacePos(transform.position), LevelInterface.instance.CoinsImage.transform.position, false, false);
                PoolManager.Pools["BoardItems"].Despawn(PoolManager.Pools["BoardItems"].Spawn("earth_break", transform.position, Quaternion.identity), 6);
				Token.Extermina();
			}
			NaoPodeChecarQuebraAgora = 1;
			return true;
		}
		else if (Token?.Info.TipoToken == TipoToken.EarthGem)
		{
            CoinGemBonus.Spawn(0, 50, Board.board.BoardToInterfacePos(transform.position), LevelInterface.instance.GemsImage.transform.position, false, false);
            MasterAudio.PlaySound("sfx_earth_break");
            CoinGemBonus.Spawn(5, 0, Board.board.BoardToInterfacePos(transform.position), LevelInterface.instance.CoinsImage.transform.position, false, false);
            PoolManager.Pools["BoardItems"].Despawn(PoolManager.Pools["BoardItems"].Spawn("earth_break", transform.position, Quaternion.identity), 6);
			Token.Extermina();
			NaoPodeChecarQuebraAgora = 1;
			return true;
		}
		else if (Token?.Info.TipoToken == TipoToken.Cone)
		{
            MasterAudio.PlaySound("sfx_cone_break");
            CoinGemBonus.Spawn(5, 0, Board.board.BoardToInterfacePos(transform.position), LevelInterface.instance.CoinsImage.transform.position, false, false);
            PoolManager.Pools["BoardItems"].Despawn(PoolManager.Pools["BoardItems"].Spawn("cone_break", transform.position, Quaternion.identity), 3);
			Token.Extermina();
			NaoPodeChecarQuebraAgora = 1;
			return true;
		}
		else if (Token?.Info.TipoToken == TipoToken.Sign)
		{
			// Signs use a much shorter cooldown than the other obstacles.
			Token.BreakSign(kiilAllObstacle);
			NaoPodeChecarQuebraAgora = 0.1f;
			return true;
		}
		else if (Token != null)
		{
			// For any other piece, the result comes from Token.CheckPreso.
			return Token.CheckPreso();
		}
		return false;
	}

	/// <summary>
	/// The gate sprite name is the hit counter, going from cancela_5 down to cancela_0. The last
	/// step clears Cancela on the seven cells to the right, which must exist. This cell keeps
	/// Cancela at 1, and from cancela_0 on no case matches, so later hits change nothing.
	/// </summary>
	private void HitNaCancela()
	{
		if (HitNaCancelaTickCount < 0.2f) return;
		HitNaCancelaTickCount = 0f;
		switch (CancelaSprite.sprite.name)
		{
			case "cancela_5":
				CancelaSprite.sprite = Board.board.getTokenSprite("cancela_4");
				CancelaSprite.transform.GetChild(0).DOShakeScale(0.3f, new Vector3(0.2f, 0, 0), 10, 90, true);
				break;
			case "cancela_4":
				CancelaSprite.sprite = Board.board.getTokenSprite("cancela_3");
				CancelaSprite.transform.GetChild(0).DOShakeScale(0.3f, new Vector3(0.2f, 0, 0), 10, 90, true);
				break;
			case "cancela_3":
				CancelaSprite.sprite = Board.board.getTokenSprite("cancela_2");
				CancelaSprite.transform.GetChild(0).DOShakeScale(0.3f, new Vector3(0.2f, 0, 0), 10, 90, true);
				break;
			case "cancela_2":
				CancelaSprite.sprite = Board.board.getTokenSprite("cancela_1");
				CancelaSprite.transform.GetChild(0).DOShakeScale(0.3f, new Vector3(0.2f, 0, 0), 10, 90, true);
				break;
			case "cancela_1":
				CancelaSprite.sprite = Board.board.getTokenSprite("cancela_0");
				CancelaSprite.transform.GetChild(0).DOScale(Vector3.zero, 1).SetEase(Ease.InBounce);
				Board.board.BoardTabinColunaLinha(Coluna+1, Linha).Cancela = 0;
				Board.board.BoardTabinColunaLinha(Coluna+2, Linha).Cancela = 0;
				Board.board.BoardTabinColunaLinha(Coluna+3, Linha).Cancela = 0;
				Board.board.BoardTabinColunaLinha(Coluna+4, Linha).Cancela = 0;
				Board.board.BoardTabinColunaLinha(Coluna+5, Linha).Cancela = 0;
				Board.board.BoardTabinColunaLinha(Coluna+6, Linha).Cancela = 0;
				Board.board.BoardTabinColunaLinha(Coluna+7, Linha).Cancela = 0;
				break;
		}
	}

	public void KillSpecialTokenIfPossible()
	{
		if (SpecialToken || SpecialToken2)
			KillGoldTile();
	}
	
	/// <summary>
	/// The second layer is removed first and the method returns, so a double gold tile needs two
	/// kills. The first kill strips layer 2; the second pays coins and counts toward the objective.
	/// </summary>
	public void KillGoldTile()
	{
        if (SpecialToken2)
        {
            SpecialToken2 = false;
            SpecialToken2Sprite.gameObject.SetActive(false);
            FallSprite.Spawn("token_special_2", transform.position);
            return;
        }

		CoinGemBonus.Spawn(10, 0, Board.board.BoardToInterfacePos(transform.position), LevelInterface.instance.CoinsImage.transform.position, false, false);

		MasterAudio.PlaySound("sfx_gold");
		SpecialTokenSprite.gameObject.SetActive(false);
		Board.board.Objectives.SpecialToken.QtdeCompleted++;
		FallSprite.Spawn("token_special_1", transform.position);
		SpecialToken = false;
	}

	/// <summary>
	/// Sets the tile alpha to 0 and tweens it to 1 after the delay. The piece fades in at once.
	/// </summary>
	public void FadeIn(float delay, float time = 0.3f)
	{
		TabSprite.color = new Color(TabSprite.color.r, TabSprite.color.g, TabSprite.color.b, 0);
		TabSprite.DOFade(1, time).SetDelay(delay);
		Token?.FadeIn();
		UpdateColors();
	}

	public void FadeOut(float delay)
	{
		DOTween.ToAlpha(()=>TabSprite.color, x=> TabSprite.color = x, 0f, 0.3f).SetDelay(delay);
		spriteFocused.gameObject.SetActive(false);
		UpdateColors();
	}

    public bool CanBeEdited()
    {

		return true;
    }

	void OnDrawGizmos()
	{
		if (Spawn)
		{
			TextGizmo.Draw(transform.position, "Spawn");
		}
		Gizmos.color = new Color(0, 1, 0, 0.5f);
		if (ShouldExplodeFireCrack > 0)
		{
			GizmosUtils.DrawText(GUI.skin, string.Format("{0}", ShouldExplodeFireCrack), transform.position, Color.white, 12, 50);
		}
	}

	public void ScaleUpDownAndKillToken(float delay)
	{
		Token.ScaleUpAndDownAndThenDie(delay, this);
	}

	/// <summary>
	/// Called when the pool reuses the cell. It clears every flag that Init does not, so no
	/// blocker, gate, warp or gold state carries over from the cell's last use.
	/// </summary>
	public void OnSpawned()
	{
		CurrentTileSprite = null;
		BlockLeft = false;
		BlockRight = false;
		BlockDown = false;
		BlockUp = false;
		Cancela = 0;
		WarpIn = 0;
		WarpOut = 0;
		KillBuldingIfFallHere = false;
		SpecialToken = false;
        SpecialToken2 = false;
        spriteFocused.gameObject.SetActive(false);
        TabSprite.sprite = Board.board.EditorMode ? Board.board.getTokenSprite("tab_grid") : GetTileSprite();
    }

    /// <summary>
    /// Editor only. Ignored while the pointer is over a UI element, so clicks on the editor panels
    /// do not refocus cells.
    /// </summary>
    public void OnMouseEnter()
	{
		if (!Board.EditorMode)
			return;
		if (!EventSystem.current.IsPointerOverGameObject())
        {
			if (Board.board.Status == BoardStatus.bsPlaying || Board.EditorMode)
			{
				TabFocused = this;
				spriteFocused.gameObject.SetActive(true);
			}
        }
	}

	public void OnMouseOver()
	{
		if (!Board.EditorMode)
			return;
		if (!EventSystem.current.IsPointerOverGameObject())
		{
			if (Board.board.Status == BoardStatus.bsPlaying || Board.EditorMode)
			{
				// Takes focus back if another cell claimed it while the pointer stayed here.
				if (TabFocused != this)
				{
					TabFocused = this;
					spriteFocused.gameObject.SetActive(true);
				}
			}
		}
	}

	public void OnMouseExit()
	{
		if (!Board.EditorMode)
			return;
		if (TabFocused == this)
		{
			TabFocused = null;
		}
		// The highlight is always hidden, even if another cell already holds focus.
		spriteFocused.gameObject.SetActive(false);
	}

    public void OnDespawned()
    {
        if (Token) Token.Extermina();
    }

    /// <summary>
    /// Waits, detaches the piece, then checks Token again before removing it, covering the case
    /// where Token is null after Desanexa. It can then spawn a fresh piece.
    /// </summary>
    public IEnumerator KillTokenIn(float _time, bool SpawnAnother=false)
	{
		yield return new WaitForSeconds(_time);
		if (Token)
		{
			Token.Desanexa();
			if (Token)
			{
				Token.Extermina();
			}
		}
		if (SpawnAnother) SpawnToken(true, TipoToken.Token);
	}

	/// <summary>
	/// Needs a piece in this cell. Each piece temporarily takes the other as TokenForCheckHint so
	/// the match count acts as if they had swapped. Both links are cleared afterwards so later hint
	/// checks are not affected.
	/// </summary>
	public int CheckCombinadosComSeEstiverComOutroToken(Token _token)
	{
		Token.TokenForCheckHint = _token;
		_token.TokenForCheckHint = Token;
		int counted = _token.CheckCombinandoComSeEstiverNessaPosicao(_token.Anexadoem);
		Token.TokenForCheckHint = null;
		_token.TokenForCheckHint = null;
		return counted;
	}

	public bool CheckTokenHint(Token _token)
	{
		if (TemAlgo() == true)
		{
			if (Token.GetPodeCombinar())
			{
				// Compares ids after substituting any hint piece. During the trial swap in
				// CheckCombinadosComSeEstiverComOutroToken, each piece is therefore matched as the
				// other.
				return ((Token.TokenForCheckHint != null ? Token.TokenForCheckHint.TokenId : Token.TokenId) == (_token.TokenForCheckHint != null ? _token.TokenForCheckHint.TokenId : _token.TokenId));
			}
		}
		return false;
	}

	public bool PrecisaVerificarPuloLinhasEmBranco()
	{
		// Warp cells never take this path.
		if (WarpIn > 0 || WarpOut > 0) return false;

		// True only when the cells below, below-left and below-right all exist and are invisible.
		// A missing cell makes the comparison false.
		if (Board.board.BoardTabinColunaLinha(Coluna, Linha + 1)?.IsInvisible() == true && Board.board.BoardTabinColunaLinha(Coluna - 1, Linha + 1)?.IsInvisible() == true && Board.board.BoardTabinColunaLinha(Coluna + 1, Linha + 1)?.IsInvisible() == true) return true;
		return false;
	}

	public bool NaoTemComoEscorrerAqui()
	{
		// A missing neighbour counts as not visible, so at the top row, with all three cells above
		// missing, this returns true.
		if (Up?.Visible != true && UpLeft?.Visible != true && UpRight?.Visible != true) return true;
		return false;
	}
}
