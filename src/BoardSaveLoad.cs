/*
 * Converts the live board into a serializable snapshot and back again. The BoardSaveLoad
 * constructor captures the board's info, configuration and objectives, plus one BoardTabSave for
 * each visible tab. Save turns that snapshot into JSON, compresses it with CLZF2 and writes it as
 * a zero-padded numbered .bytes file in the free or premium folder. Load reads the same file from
 * the save folder when Main.main.Config.LevelEditor is set, or from a Resources TextAsset
 * otherwise, fills a new BoardSaveLoad and puts its data on Board.board. FinishLoading then clears
 * the old board through ClearCurrentBoard, spawns a full grid of pooled tabs, applies the saved
 * tabs and links warps and belt tokens across the grid.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Extensions;
using PathologicalGames;

/// <summary>
/// A flat copy of one tab that JsonUtility can serialize; the token and obstacle are stored by
/// sprite name, not by reference.
/// </summary>
[System.Serializable]
public class BoardTabSave 
{
    /// <summary>
    /// Stays empty when the tab has no token or the token has no sprite.
    /// </summary>
    public string Token = "";
    public string Obstacle = "";
    public int Coluna = 0;
    public bool EmptyAtStart = false;
    public int Linha = 0;
    public bool NoSpawn = false;
    public TabObstacle PresoPattern = TabObstacle.None;
    public TipoToken TipoToken = TipoToken.None;
    public bool TokenSpecial = false;
    public bool TokenSpecial2 = false;
    public bool BlockLeft = false;
    public bool BlockRight = false;
    public bool BlockDown = false;
    public bool BlockUp = false;
    public int Cancela = 0;
    public int WarpIn = 0;
    public int WarpOut = 0;
    public bool TokenFixo = false;

    public BoardTabSave() { }

    /// <summary>
    /// Tab flags are always copied. Token fields are filled only when the tab holds a token, so an
    /// empty tab keeps None, empty strings and false.
    /// </summary>
    public BoardTabSave(BoardTab _tab) 
    {
        this.Linha = _tab.Linha;
        this.Coluna = _tab.Coluna;
        this.NoSpawn = _tab.NoSpawn;
        this.EmptyAtStart = _tab.Emptyatstart;
        this.TokenSpecial = _tab.SpecialToken;
        this.TokenSpecial2 = _tab.SpecialToken2;
        this.BlockLeft = _tab.BlockLeft;
        this.BlockRight = _tab.BlockRight;
        this.BlockUp = _tab.BlockUp;
        this.BlockDown = _tab.BlockDown;
        this.Cancela = _tab.Cancela;
        this.WarpIn = _tab.WarpIn;
        this.WarpOut = _tab.WarpOut;

        if(_tab.Token)
        {
            this.TipoToken = _tab.Token.Info.TipoToken;
            if(_tab.Token.tokenSprite.sprite)
                this.Token = _tab.Token.tokenSprite.sprite.name;
            // The obstacle sprite name is kept only when a PresoPattern is set, so a leftover
            // sprite on a token with no pattern is not saved.
            if (_tab.Token.Obstacle.sprite && _tab.Token.PresoPattern != TabObstacle.None)
                this.Obstacle = _tab.Token.Obstacle.sprite.name;
            this.PresoPattern = _tab.Token.PresoPattern;
            this.TokenFixo = _tab.Token.TokenFixo;
        }
    }

    /// <summary>
    /// Every flag is written to the tab before Init is called with this save, so the restored
    /// values are already on the tab when Init runs.
    /// </summary>
    public void Load(BoardTab _tab) 
    {
        _tab.Linha = this.Linha;
        _tab.Coluna = this.Coluna;
        _tab.NoSpawn = this.NoSpawn;
        _tab.Emptyatstart= this.EmptyAtStart;
        _tab.BlockLeft = this.BlockLeft;
        _tab.BlockRight = this.BlockRight;
        _tab.BlockUp = this.BlockUp;
        _tab.BlockDown = this.BlockDown;
        _tab.SpecialToken = this.TokenSpecial;
        _tab.SpecialToken2 = this.TokenSpecial2;
        _tab.Cancela = this.Cancela;
        _tab.WarpIn = this.WarpIn;
        _tab.WarpOut = this.WarpOut;
        _tab.Init(Board.board, this);
    }
}

/// <summary>
/// Field names serve as the JSON keys, so renaming a field such as Objetives stops existing files
/// from filling it.
/// </summary>
public class BoardSaveLoad
{
    public BoardInfo Info;
    public BoardObjectives Objetives;
    public BoardConfiguration Configuration;
    public List<BoardTabSave> BoardTabs;

    public BoardSaveLoad() { }

    public BoardSaveLoad(Board _board) 
    {
        this.Info = _board.Info;
        this.Configuration = _board.Configuration;
        this.Objetives = _board.Objectives;
        this.BoardTabs = new List<BoardTabSave>();

        // Only visible tabs are saved; hidden cells come back as the default tabs that
        // FinishLoading spawns for every grid cell.
        foreach(BoardTab tab in _board.Tabs)
        {
            if (tab.Visible)
                this.BoardTabs.Add(new BoardTabSave(tab));
        }
    }

    public void Save() 
    {
        string path;
        // Free levels go to levelsftp/ and premium levels go to levels/. The number is padded to
        // three digits: level 7 becomes 007.bytes, 42 becomes 042.bytes and 150 stays 150.bytes.
        if (!BoardEditor.instance.Premium)
            path = Path.Combine(Main.main.SaveFolder, "levelsftp/") + (Info.Level < 10 ? "00" : Info.Level < 100 ? "0" : "") + Info.Level + ".bytes";
        else
            path = Path.Combine(Main.main.SaveFolder, "levels/") + (Info.Level < 10 ? "00" : Info.Level < 100 ? "0" : "") + Info.Level + ".bytes";

        // The data is encoded as JSON, then UTF-8, then compressed; Load undoes these steps in
        // reverse order.
        string json = JsonUtility.ToJson(this);
        byte[] data = Encoding.UTF8.GetBytes(json);

        data = CLZF2.Compress(data);
        // Any existing file for the slot is replaced. The save dialog creates the folder when it
        // opens.
        File.WriteAllBytes(path, data);
    }

    /// <summary>
    /// Returns false when no file is found in editor mode or the data is null; otherwise it
    /// rebuilds the board and returns true.
    /// </summary>
    public static bool Load(int _level) 
    {
        string path = "";

        // The free set is used only when an editor instance exists and is not premium; without an
        // editor, the premium paths are used.
        if (BoardEditor.instance && !BoardEditor.instance.Premium)
        {
            if (Main.main.Config.LevelEditor)
                path = Path.Combine(Main.main.SaveFolder, "levelsftp/") + (_level < 10 ? "00" : _level < 100 ? "0" : "") + _level + ".bytes";
            else
                path = "LevelsFTP/" + (_level < 10 ? "00" : _level < 100 ? "0" : "") + _level;
        }
        else
        {
            if (Main.main.Config.LevelEditor)
                path = Path.Combine(Main.main.SaveFolder, "levels/") + (_level < 10 ? "00" : _level < 100 ? "0" : "") + _level + ".bytes";
            else
                path = "Levels/" + (_level < 10 ? "00" : _level < 100 ? "0" : "") + _level;
        }
        // The player's current level is set before reading, even when the load fails afterwards.
        // FinishLoading later reads it to set IsReplayingLevel.
        Main.main.player.SaveData.Level = _level;


        byte[] data = new byte[0];
        if (Main.main.Config.LevelEditor)
        {
            // When the .bytes file is missing, a .txt file of the same name is tried and read
            // without decompressing.
            bool old = false;
            if (!File.Exists(path)){
                old = true;
                path = path.Replace(".bytes", ".txt");
            }
            if (!File.Exists(path))
            {
                return false;
            }
            data = File.ReadAllBytes(path);
            if(!old)
                data = CLZF2.Decompress(data);
        }
        else
		{
            // When the asset is missing, data stays the empty array created above.
            TextAsset txtAsset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
            if (txtAsset != null)
            {
                data = txtAsset.bytes;
            }
            data = CLZF2.Decompress(data);
        }
        // Only a null result stops the load here.
        if (data == null) return false;

        BoardSaveLoad saveLoad = new BoardSaveLoad();
        // Fields that the JSON lacks keep the defaults from the empty constructor.
        JsonUtility.FromJsonOverwrite(Encoding.UTF8.GetString(data, 0, data.Length), saveLoad);

        Board.board.Info = saveLoad.Info;
        Board.board.Configuration = saveLoad.Configuration;
        Board.board.Objectives = saveLoad.Objetives;
        // The normal limits are raised to 110% of the advanced limits when they are lower: a
        // movement limit of 20 with an advanced limit of 30 becomes 33.
        if (Board.board.Info.MovementsLimit < Board.board.Info.MovementsLimitAdvanced) Board.board.Info.MovementsLimit = (Mathf.RoundToInt(Board.board.Info.MovementsLimitAdvanced * 1.1f));
        if (Board.board.Info.TimeLimit < Board.board.Info.TimeLimitAdvanced) Board.board.Info.TimeLimit = (Mathf.RoundToInt(Board.board.Info.TimeLimitAdvanced * 1.1f));
        // The editor token list, the loaded notice and OnLoadLevel all run after the grid is
        // rebuilt, so they see the finished board.
        saveLoad.FinishLoading();

        if (Board.board.EditorMode && Board.board.Editor)
            Board.board.Editor.LoadAvailableTokens();

		if(Board.board.Editor)
			Board.board.Editor.ShowLevelLoaded();

		Board.board.OnLoadLevel?.Invoke();

		return true;
  

    }

    /// <summary>
    /// Every saved Coluna and Linha must lie inside TotalColunas by TotalLinhas; otherwise the
    /// indexing below throws.
    /// </summary>
    public void FinishLoading()
    {
        ClearCurrentBoard();

        // The grid is indexed as [column, row].
        Board.board.Tabs = new BoardTab[Info.TotalColunas, Info.TotalLinhas];
        for(int col = 0; col <= Info.TotalColunas-1; col++)
        {
            for(int lin=0; lin <= Info.TotalLinhas-1; lin++) 
            {
                // Every cell gets a pooled tab from BoardItems, so cells that were not saved still
                // exist as default tabs.
                BoardTab _tab = PoolManager.Pools["BoardItems"].Spawn("Tab").GetComponent<BoardTab>();
                _tab.transform.parent = Board.board.transform;
                _tab.Init(Board.board, col, lin);
                Board.board.Tabs[col, lin] = _tab;
            }
        }
        // Saved tabs are loaded onto their cells; if two entries share a cell, both load onto the
        // same tab in list order.
        foreach(BoardTabSave tabSave in BoardTabs)
        {
            BoardTab _tab = Board.board.Tabs[tabSave.Coluna, tabSave.Linha];
            tabSave.Load(_tab);
        }
        // The linking pass runs twice over the grid. Every step in it is an assignment, so
        // repeating it leaves one link per pair rather than duplicates.
        for (int h = 1; h <= 2; h++)
        {
            foreach (BoardTab _tab in Board.board.Tabs)
            {
                _tab.Token?.UpdateBuildingUpLayer();

                // A tab with WarpIn n links to each tab with WarpOut n. For example, WarpIn 3 on A
                // and WarpOut 3 on B give A.WarpOutTab = B and B.WarpInTab = A. With several
                // matches, the last one found wins. A value of 0 means no warp.
                if (_tab.WarpIn > 0) 
                {
                    foreach(BoardTab _tabOut in Board.board.Tabs) 
                    {
                        if(_tabOut.WarpOut == _tab.WarpIn) 
                        {
                            _tab.WarpOutTab = _tabOut;
                            _tabOut.WarpInTab = _tab;
                        }
                    }
                }

                // Adjacent BeltBomb tokens point to this BeltTNT, and a belt sprite is shown
                // toward each side that has a bomb or TNT neighbour.
                if (_tab.Token?.Info.TipoToken == TipoToken.BeltTNT)
                {
                    if (_tab.Right?.Token?.Info.TipoToken == TipoToken.BeltBomb)
                        _tab.Right.Token.BeltTNT = _tab.Token;
                    if (_tab.Left?.Token?.Info.TipoToken == TipoToken.BeltBomb)
                        _tab.Left.Token.BeltTNT = _tab.Token;
                    if (_tab.Down?.Token?.Info.TipoToken == TipoToken.BeltBomb)
                        _tab.Down.Token.BeltTNT = _tab.Token;
                    if (_tab.Up?.Token?.Info.TipoToken == TipoToken.BeltBomb)
                        _tab.Up.Token.BeltTNT = _tab.Token;

                    if (_tab.Right?.Token?.Info.IsBombOrTNT == true)
                        _tab.Token.SpriteBeltRight.gameObject.SetActive(true);
                    if (_tab.Left?.Token?.Info.IsBombOrTNT == true)
                        _tab.Token.SpriteBeltLeft.gameObject.SetActive(true);
                    if (_tab.Up?.Token?.Info.IsBombOrTNT == true)
                        _tab.Token.SpriteBeltUp.gameObject.SetActive(true);
                    if (_tab.Down?.Token?.Info.IsBombOrTNT == true)
                        _tab.Token.SpriteBeltDown.gameObject.SetActive(true);
                }
                if (_tab.Token?.Info.TipoToken == TipoToken.BeltBomb)
                {
                    if (_tab.Right?.Token?.Info.IsBombOrTNT == true)
                        _tab.Token.SpriteBeltRight.gameObject.SetActive(true);
                    if (_tab.Left?.Token?.Info.IsBombOrTNT == true)
                        _tab.Token.SpriteBeltLeft.gameObject.SetActive(true);
                    if (_tab.Up?.Token?.Info.IsBombOrTNT == true)
                        _tab.Token.SpriteBeltUp.gameObject.SetActive(true);
                    if (_tab.Down?.Token?.Info.IsBombOrTNT == true)
                        _tab.Token.SpriteBeltDown.gameObject.SetActive(true);
                    // A BeltBomb with no link yet takes the first BeltTNT in TokenList, or stays
                    // null if there is none. If the bomb is visited before its adjacent TNT, the
                    // TNT branch later overwrites this fallback.
                    if (!_tab.Token.BeltTNT)
                        _tab.Token.BeltTNT = Board.board.TokenList.FirstOrDefault(t => t && t.Info.TipoToken == TipoToken.BeltTNT);
                }
            }
        }

        Board.board.LoadBackground();

        // Uses the level that Load stored in the player's save data.
        Board.board.IsReplayingLevel = Main.main.player.SaveData.LevelInfo(Main.main.player.SaveData.Level).Completed;
    }

    /// <summary>
    /// Returns all tabs and tokens to the BoardItems pool and empties the board lists. Tokens may
    /// be held by both a tab and TokenList, and the IsSpawned checks stop them from being despawned
    /// twice.
    /// </summary>
    public static void ClearCurrentBoard() 
    {
        if (Board.board.Tabs != null) 
        {
            for(int col = 0; col < Board.board.Tabs.GetLength(0); col++) 
            {
                for(int lin = 0;lin < Board.board.Tabs.GetLength(1); lin++) 
                {
                    BoardTab _tab = Board.board.Tabs[col, lin];
                    if (_tab.Token && PoolManager.Pools["BoardItems"].IsSpawned(_tab.Token.transform))
                        PoolManager.Pools["BoardItems"].Despawn(_tab.Token.transform);
                    PoolManager.Pools["BoardItems"].Despawn(_tab.transform);
                }
            }
            Board.board.Tabs = null;
        }
        // Walks the list backwards and skips null entries; the list is cleared afterwards.
        for (int t = Board.board.TokenList.Count-1; t >= 0;t--) 
        {
            if (Board.board.TokenList[t] == null) continue;
            if (PoolManager.Pools["BoardItems"].IsSpawned(Board.board.TokenList[t].transform))
                PoolManager.Pools["BoardItems"].Despawn(Board.board.TokenList[t].transform);
        }
        Board.board.TokenList.Clear();

        // SmokeList is only cleared; nothing in it is despawned here.
        Board.board.SmokeList.Clear();
	}
}
