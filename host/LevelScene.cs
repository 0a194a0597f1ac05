// The match-three level: the "level" and "levelftp" scenes (the same objects), the prefabs of their
// "BoardItems" pool and Resources, and what `screen` shows of a level: the board row by row, the
// limit in use, the hint, the bar's power-ups, the objectives and the screen pixel of each column
// and row.
using System;
using System.Collections.Generic;
using System.Linq;
using I2.TextAnimation;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public static partial class Scenes
{
    // The tokens' art; a level picks its own among them.
    public static readonly string[] Tokens = { "red", "green", "blue", "yellow", "purple", "orange" };

    // Every other sprite name that the board, its pieces and its dialogs ask the atlas for.
    static readonly string[] BoardSprites = ("tab tab_grid bar0 bar1 bar2 ice04 icebreak1 icebreak2 icebreak3 earth1 earth2 earth3 "
        + "earth_02 earth_gem sign sign2 cone brick_unbroken brick_broken1 brick_broken2 brick_broken3 rolling_rock snowflake bomb "
        + "dynamite special_bomb vertical_horizontal tnt_barrel_vertical all_of_kind all_of_kind_opened beltbomb01 beltbomb02 tnt0 "
        + "building_window building_nowindow broke_window0 broke_window1 broke_window2 finishing_left finishing_right "
        + "finishing_top_left finishing_top_right building_top cancela_0 cancela_1 cancela_2 cancela_3 cancela_4 cancela_5 "
        + "token_special_1 token_special_2 box rock_01 chain ice_01 gold_nugget_big powerup_breaker powerup_shuffle "
        + "poweup_all_of_a_kind").Split(' ');

    static readonly string[] SmokeSprites = ("smoke01 smoke02 smoke03 smoke04 smoke05 smoke06 smoke07 smoke08 smoke09 smoke_single "
        + "smoke_columnhorizontal smoke_columnvertical smoke_cornerleft smoke_cornerright smoke_cornerdown smoke_cornerup").Split(' ');

    // The "BoardItems" pool: the board's cells and pieces, the pop-ups and the effects.
    static readonly string[] BoardItems = ("Tab Token TokenMatchEffect CoinGemBonus BombExplosion BombParticle BombParticleExplode "
        + "FireCrack AllOfAKind LetterPowerUp BonusPowerUp FallSprite LevelObjectiveCompleted snowflake_explode TeleportParticle "
        + "BuldingExplosion brick_break brick_break2 sign_break cone_break earth_break ice_break ice_smoke_create smoke_kill").Split(' ');

    static Sprite[] Blank(IEnumerable<string> names) => names.Select(n => new Sprite { name = n }).ToArray();

    static Camera CameraObj(Builder b, string name, Vector3 position, params Type[] components)
    {
        var camera = b.Obj(name, components.Prepend(typeof(Camera)).ToArray());
        camera.transform.position = position;
        camera.GetComponent<Camera>().orthographicSize = 540;
        return camera.GetComponent<Camera>();
    }

    // The board with its cameras and its "BoardItems" pool, as the level and the editor hold them.
    static Board BoardScene(Builder b)
    {
        // One unit a pixel; the board camera looks at the middle of a 13x11 board of 80-unit cells.
        var boardCamera = CameraObj(b, "BoardCamera", new Vector3(-130, -50, -100), typeof(BoardCamera));
        var interfaceCamera = CameraObj(b, "InterfaceCamera", new Vector3(0, 0, -100));
        var background = CameraObj(b, "CameraBackground", new Vector3(0, 0, -100));
        b.Child(background.gameObject, "Background");

        var board = b.Obj("Board", typeof(Board)).GetComponent<Board>();
        board.transform.position = new Vector3(-610, -690, -1);
        board.SpriteAtlas = new SpriteAtlas(Blank(Tokens.Concat(BoardSprites)));
        board.SpritesSmoke = Blank(SmokeSprites);
        board.BoardCamera = boardCamera;
        board.InterfaceCamera = interfaceCamera;
        board.CameraBackground = background;
        var pool = b.Obj("BoardItems", typeof(SpawnPool)).GetComponent<SpawnPool>();
        pool.poolName = "BoardItems";
        foreach (var item in BoardItems)
            pool.prefabs.Add(((GameObject)Engine.LoadPrefab("BoardItems/" + item)).transform);
        return board;
    }

    static void LevelScene(Builder b)
    {
        var interfaceCamera = BoardScene(b).InterfaceCamera;
        // After the board, whose Start empties its token list before the level's Start fills the board.
        var level = b.Obj("Level", typeof(Level)).GetComponent<Level>();
        // Before the interface, so that the form's OnDisable still finds it when the scene goes.
        HelpBubbles(b);
        var ui = b.Obj("LevelInterface", typeof(LevelInterface), typeof(Canvas)).GetComponent<LevelInterface>();
        ui.CameraInterface = interfaceCamera;
        // The intro overlay: the level number and the objectives, faded in and then switched off.
        var start = b.Child(ui.gameObject, "LevelStart");
        start.SetActive(false);
        ui.LevelStartCanvasGroup = b.Child(start, "LevelStartCanvasGroup", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        ui.LevelStartText = b.Child(ui.LevelStartCanvasGroup.gameObject, "LevelStartText", typeof(TextMeshProUGUI), typeof(TextAnimation)).GetComponent<TextMeshProUGUI>();
        var objectives = b.Obj("LevelObjectives", typeof(LevelObjectives)).GetComponent<LevelObjectives>();
        objectives.ObjectivesLevelStart = b.Child(ui.LevelStartCanvasGroup.gameObject, "ObjectivesLevelStart", typeof(GridLayoutGroup)).GetComponent<RectTransform>();
        // Each counter sits on the base that AdjustInterface shows for its game type.
        ui.BaseMoves = b.Child(ui.gameObject, "BaseMoves").GetComponent<RectTransform>();
        ui.labelMovementsLeft = b.Child(ui.BaseMoves.gameObject, "labelMovementsLeft", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        ui.BaseTime = b.Child(ui.gameObject, "BaseTime").GetComponent<RectTransform>();
        ui.labelTime = b.Child(ui.BaseTime.gameObject, "labelTime", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        ui.labelGameMode = b.Child(ui.gameObject, "labelGameMode", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        ui.labelGameModeText = b.Child(ui.labelGameMode.gameObject, "labelGameModeText", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        ui.HintArrowPowerUp = b.Child(ui.gameObject, "HintArrowPowerUp");
        ui.HintArrowPowerUp.SetActive(false);
        var mask = b.Child(ui.gameObject, "HelpMask", typeof(ToJ.Mask), typeof(FollowObject));
        mask.SetActive(false);
        ui.HelpMask = mask.GetComponent<RectTransform>();
        b.Obj("HintArrow", typeof(HintArrow)).SetActive(false);
        // The board's messages, shown while it shuffles.
        TextAnimation Message(string name, string text)
        {
            var label = b.Child(ui.gameObject, name, typeof(TextMeshProUGUI), typeof(TextAnimation));
            label.GetComponent<TextMeshProUGUI>().text = text;
            label.SetActive(false);
            return label.GetComponent<TextAnimation>();
        }
        ui.labelNoValidMoves = Message("labelNoValidMoves", "No more moves!");
        ui.labelShuffle = Message("labelShuffle", "Shuffle!");
        b.Obj("StarBar", typeof(StarBar));
        PowerUpBar(b, ui);

        var menu = b.Dialog("formMenu", typeof(formMenu));
        b.Buttons(menu, menu.GetComponent<Dialog>().Close, null);
        foreach (var item in new UnityEngine.Events.UnityAction[] { ui.RestartLevel, ui.Options, ui.GameHelp, ui.BackToCity, ui.Map, ui.MainMenu })
            b.Button(menu, "bt" + item.Method.Name, item);
        ui.btMenu = b.Button(ui.gameObject, "btMenu", ui.Menu);
        level.btBackToEditor = b.Button(level.gameObject, "btBackToEditor", level.LevelCompleted).gameObject;
        ui.formMenu = menu.GetComponent<Dialog>();
        var help = b.Dialog("formGameHelp", typeof(formGameHelp));
        GameHelpPages(b, help);
        ui.formGameHelp = help.GetComponent<Dialog>();
        ui.formLevelCompleted = LevelCompletedDialog(b, level);

        var moves = b.Dialog("formNoMovesLeft", typeof(formOutOfMoves));
        var movesForm = moves.GetComponent<formOutOfMoves>();
        (movesForm.btBuy, movesForm.NeedMoreCoins, movesForm.labelNeedMoreCoins) = BuyDialog(b, moves, ui, movesForm.Buy);
        ui.formNoMovesLeft = moves.GetComponent<Dialog>();
        var time = b.Dialog("formNoTimeLeft", typeof(formOutOfTime));
        var timeForm = time.GetComponent<formOutOfTime>();
        (timeForm.btBuy, timeForm.NeedMoreCoins, timeForm.labelNeedMoreCoins) = BuyDialog(b, time, ui, timeForm.Buy);
        ui.formNoTimeLeft = time.GetComponent<Dialog>();
        var powerUp = b.Dialog("formPowerUp", typeof(formPowerUp));
        b.Buttons(powerUp, powerUp.GetComponent<Dialog>().Close, null);
    }

    // The help dialog's three pages, the first one shown, and its Prior and Next buttons.
    static void GameHelpPages(Builder b, GameObject help)
    {
        b.Buttons(help, help.GetComponent<Dialog>().Close, null);
        var pages = help.GetComponent<formGameHelp>();
        for (int i = 1; i <= 3; i++)
            pages.Pages.Add(b.Child(help, "Page" + i).GetComponent<RectTransform>());
        pages.ActivePage = 1;
        pages.btPrior = b.Button(help, "btPrior", pages.Prior);
        pages.btNext = b.Button(help, "btNext", pages.Next);
    }

    // The tutorials' form, hidden until a tutorial shows one of its four bubbles, each with its text
    // and its "show help" checkbox.
    static void HelpBubbles(Builder b)
    {
        var help = b.Obj("formHelp", typeof(formHelp), typeof(CanvasGroup)).GetComponent<formHelp>();
        help.gameObject.SetActive(false);
        help.CanvasGroup = help.GetComponent<CanvasGroup>();
        (TextMeshProUGUI, Toggle) Bubble(string side)
        {
            var bubble = b.Child(help.gameObject, "Help" + side);
            return (b.Child(bubble, "labelHelp" + side, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>(), b.Child(bubble, "ShowHelp" + side, typeof(Toggle)).GetComponent<Toggle>());
        }
        (help.labelHelpRight, help.ShowHelpRight) = Bubble("Right");
        (help.labelHelpLeft, help.ShowHelpLeft) = Bubble("Left");
        (help.labelHelpUpLeft, help.ShowHelpUpLeft) = Bubble("UpLeft");
        (help.labelHelpUpRight, help.ShowHelpUpRight) = Bubble("UpRight");
    }

    // Buy first, so that it is the dialog's first button; Escape leaves for the city. The need-more
    // message is hidden until a buy falls short.
    static (RectTransform, RectTransform, TextMeshProUGUI) BuyDialog(Builder b, GameObject dialog, LevelInterface ui, UnityEngine.Events.UnityAction buy)
    {
        b.Buttons(dialog, ui.BackToCity, buy);
        var btBuy = dialog.GetComponent<Dialog>().OkButton.GetComponent<RectTransform>();
        btBuy.SetSiblingIndex(0);
        var need = b.Child(dialog, "NeedMoreCoins");
        need.SetActive(false);
        return (btBuy, need.GetComponent<RectTransform>(), b.Child(need, "labelNeedMoreCoins", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
    }

    static Dialog LevelCompletedDialog(Builder b, Level level)
    {
        var dialog = b.Dialog("formLevelCompleted", typeof(formLevelCompleted));
        var form = dialog.GetComponent<formLevelCompleted>();
        b.Buttons(dialog, null, level.LevelCompleted);
        form.btContinue = dialog.GetComponent<Dialog>().OkButton.gameObject;
        form.btContinue.AddComponent<CanvasGroup>();
        // The rows that OnEnable shows or hides by game type.
        TextMeshProUGUI Row(string name) => b.Child(b.Child(dialog, name + "Row"), name, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        form.lbRemainingMovements = Row("lbRemainingMovements");
        form.lbRemainingTime = Row("lbRemainingTime");
        form.lbXPBonus = Row("lbXPBonus");
        form.Objectives = Enumerable.Range(1, 4).Select(i => b.Child(dialog, "Objective" + i, typeof(ObjectiveCompleted)).GetComponent<ObjectiveCompleted>()).ToArray();
        return dialog.GetComponent<Dialog>();
    }

    // The bar's three power-ups, each with the icon that is dragged onto the board; hidden in Expert.
    static void PowerUpBar(Builder b, LevelInterface ui)
    {
        // At the right of the board, one above the other, under the bar's help.
        ui.PanelPowerups = b.Child(ui.gameObject, "PanelPowerups").GetComponent<RectTransform>();
        ui.PanelPowerups.anchoredPosition = new Vector2(1700, 850);
        var bar = b.Child(ui.PanelPowerups.gameObject, "LevelPowerUpBar", typeof(LevelPowerUpBar)).GetComponent<LevelPowerUpBar>();
        // The name and use of the power-up under the pointer, hidden until one is pointed at.
        bar.PowerUpInfo = b.Child(bar.gameObject, "PowerUpInfo", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        bar.labelPowerUpName = b.Child(bar.PowerUpInfo.gameObject, "labelPowerUpName", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        bar.labelPowerUpUseInfo = b.Child(bar.PowerUpInfo.gameObject, "labelPowerUpUseInfo", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        bar.PowerUpInfo.gameObject.SetActive(false);
        foreach (PowerUpType type in Enum.GetValues(typeof(PowerUpType)))
        {
            // The button is the power-up's picture; the icon that is dragged lies over it while any are left.
            var powerUp = b.Child(bar.gameObject, type.ToString(), typeof(PowerUp), typeof(Image), typeof(Button)).GetComponent<PowerUp>();
            powerUp.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -150 * (bar.LevelPowerUpList.Count + 1));
            powerUp.PowerUpType = type;
            (powerUp.Price1, powerUp.Price3, powerUp.Price5) = (10, 25, 40);
            (powerUp.PowerUpImage, powerUp.Button) = (powerUp.GetComponent<Image>(), powerUp.GetComponent<Button>());
            powerUp.Button.onClick.AddPersistentListener(powerUp.Buy);
            // The padlock or the count in its red circle sit at the top right corner.
            RectTransform Badge(GameObject parent, string name, params Type[] components)
            {
                var badge = b.Child(parent, name, components).GetComponent<RectTransform>();
                (badge.anchoredPosition, badge.sizeDelta) = (parent == powerUp.gameObject ? new Vector2(40, 40) : Vector2.zero, new Vector2(30, 30));
                return badge;
            }
            powerUp.PadLock = Badge(powerUp.gameObject, "PadLock", typeof(Image)).GetComponent<Image>();
            powerUp.RedCircle = Badge(powerUp.gameObject, "RedCircle", typeof(Image)).GetComponent<Image>();
            powerUp.labelQtde = Badge(Badge(powerUp.gameObject, "Qtde", typeof(CanvasGroup)).gameObject, "labelQtde", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            powerUp.PowerUpUse = b.Child(powerUp.gameObject, "PowerUpUse", typeof(PowerUpUse), typeof(Image)).GetComponent<PowerUpUse>();
            powerUp.PowerUpUse.PowerUp = powerUp;
            powerUp.PowerUpUse.PowerUpUseImage = powerUp.PowerUpUse.GetComponent<Image>();
            // Dragged over the whole interface; the breaker's timeline strikes half-way through.
            powerUp.PowerUpUse.GameCanvas = ui.GetComponent<RectTransform>();
            powerUp.PowerUpUse.PlayableAsset = new UnityEngine.Playables.PlayableAsset { duration = 2 };
            bar.LevelPowerUpList.Add(powerUp);
            ui.PowerUps.Add(powerUp);
        }
        ui.PowerUpUseAllOfAKind = bar.GetLevelPowerUp(PowerUpType.AllOfaKind).PowerUpUse;
    }

    static bool IsLevelPrefab(string path) => path.StartsWith("BoardItems/") || path.StartsWith("Prefabs/Backgrounds/bk")
        || path == "Prefabs/LevelObjective" || path == "Prefabs/LevelStartObjective";

    static GameObject LevelPrefab(Builder b, string path)
    {
        var name = path.Substring(path.LastIndexOf('/') + 1);
        switch (name)
        {
            case "Tab":
                var tab = b.Obj(name, typeof(BoardTab), typeof(BoxCollider2D)).GetComponent<BoardTab>();
                tab.gameObject.layer = LayerMask.NameToLayer("Board");
                // The whole cell takes the mouse, for the editor's brush, and a firecrack's rocket crosses it.
                tab.GetComponent<BoxCollider2D>().size = new Vector2(80, 80);
                // The tile has its own picture; with two renderers in the prefab, each other sprite
                // field (the focus frame, the walls, the gold) gets one of its own too.
                tab.TabSprite = b.Child(tab.gameObject, "TabSprite", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                // The gate shakes and shrinks its picture, counting its hits down from cancela_5.
                tab.CancelaSprite = b.Child(tab.gameObject, "CancelaSprite", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                tab.CancelaSprite.sprite = new Sprite { name = "cancela_5" };
                b.Child(tab.CancelaSprite.gameObject, "Gate");
                return tab.gameObject;
            case "Token":
                var token = b.Obj(name, typeof(Token), typeof(TokenSelecionadoEffect), typeof(BoxCollider2D)).GetComponent<Token>();
                token.tag = "Token";
                token.gameObject.layer = LayerMask.NameToLayer("Board");
                // The token's art, and so what a touch hits, is smaller than its 80-unit cell.
                token.GetComponent<BoxCollider2D>().size = new Vector2(60, 60);
                // Ice forms and melts through a liquify effect; smoke grows through a distortion and its particles.
                token.IceEffect = b.Child(token.gameObject, "IceEffect", typeof(SpriteRenderer), typeof(_2dxFX_Liquify)).GetComponent<SpriteRenderer>();
                token.IceHideEffect = b.Child(token.gameObject, "IceHideEffect", typeof(SpriteRenderer), typeof(_2dxFX_Liquify)).GetComponent<SpriteRenderer>();
                token.Smoke = b.Child(token.gameObject, "Smoke", typeof(SpriteRenderer), typeof(_2dxFX_Distortion)).GetComponent<SpriteRenderer>();
                b.Child(token.Smoke.gameObject, "Particles", typeof(ParticleSystem));
                return token.gameObject;
            case "CoinGemBonus":
                var bonus = b.Obj(name, typeof(CoinGemBonus)).GetComponent<CoinGemBonus>();
                bonus.SpriteCoin = b.Child(bonus.gameObject, "SpriteCoin", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                bonus.LabelCoinValue = b.Child(bonus.SpriteCoin.gameObject, "LabelCoinValue", typeof(TextMeshPro)).GetComponent<TextMeshPro>();
                bonus.SpriteGem = b.Child(bonus.gameObject, "SpriteGem", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                bonus.LabelGemValue = b.Child(bonus.SpriteGem.gameObject, "LabelGemValue", typeof(TextMeshPro)).GetComponent<TextMeshPro>();
                return bonus.gameObject;
            case "LevelObjective":
                var objective = b.Obj(name, typeof(LevelObjective)).GetComponent<LevelObjective>();
                // Shown once the count reaches zero, which pays the objective's coins once.
                objective.Completed = b.Child(objective.gameObject, "Completed");
                objective.Completed.SetActive(false);
                return objective.gameObject;
            case "TokenMatchEffect": return b.Obj(name, typeof(TokenMatchScript), typeof(ParticleSystem));
            case "BombParticle": return b.Obj(name, typeof(BombParticle), typeof(ParticleSystem));
            case "FireCrack": return b.Obj(name, typeof(FireCrack), typeof(SpriteRenderer), typeof(BoxCollider2D));
            case "LetterPowerUp": return b.Obj(name, typeof(LetterPowerUp));
            case "BonusPowerUp": return b.Obj(name, typeof(BonusPowerUp), typeof(SpriteRenderer));
            case "LevelObjectiveCompleted": return b.Obj(name, typeof(LevelObjectiveCompleted));
            case "snowflake_explode":
                var snow = b.Obj(name, typeof(SnowFlakeExplode));
                snow.GetComponent<SnowFlakeExplode>().SpriteAnimation.Add(new Sprite { name = "snowflake_explode" });
                return snow;
            case "LevelStartObjective": return b.Obj(name, typeof(LevelStartObjective));
            case "AllOfAKind": return b.Obj(name, typeof(AllOfAKind));
            case "FallSprite": return b.Obj(name, typeof(FallSprite));
            // The backgrounds and the particle effects, drawn by no one here.
            default: return b.Obj(name);
        }
    }

    // The board row by row, with the screen pixel of each column and row: a plain token by its
    // sprite, anything else by its kind, "+" the obstacle over it, "$" a gold tile, "#" a gated
    // cell, "|L", "|R", "|U", "|D" a wall on that side, "_" an empty cell and "." no cell.
    public static void LevelScreen()
    {
        var board = Board.board;
        if (board.Tabs == null)
            return;
        Vector3 Pixel(BoardTab tab) => board.BoardCamera.WorldToScreenPoint(tab.transform.position);
        Console.WriteLine("columns at x: " + string.Join(" ", Enumerable.Range(0, board.Info.TotalColunas).Select(c => Mathf.RoundToInt(Pixel(board.Tabs[c, 0]).x))));
        for (int row = 0; row < board.Info.TotalLinhas; row++)
        {
            var cells = Enumerable.Range(0, board.Info.TotalColunas).Select(c => Cell(board.Tabs[c, row]));
            Console.WriteLine($"row {row} at y {Mathf.RoundToInt(Pixel(board.Tabs[0, row]).y)}: " + string.Join(" ", cells));
        }
        if (!LevelInterface.instance)
            return;
        var type = Main.main.player.SaveData.GameType;
        if (type == GameType.MovesLimited)
            Console.WriteLine($"moves left: {board.MovesLimit - board.Statistics.Movements} of {board.MovesLimit}");
        if (type == GameType.Timed)
            Console.WriteLine($"time left: {Mathf.RoundToInt(board.TimeLimit - board.Statistics.TimePlaying)} of {board.TimeLimit} s");
        // The cell under a hint; the arrow bobs up to 50 units from its cell the way it points.
        string Under(Vector3 at)
        {
            var tab = board.Tabs.Cast<BoardTab>().OrderBy(t => Vector2.Distance(t.transform.position, at)).First();
            return $"column {tab.Coluna} row {tab.Linha}";
        }
        var arrow = LevelInterface.instance.HintArrow;
        var bob = new Dictionary<HintArrowDirection, Vector3> { [HintArrowDirection.Left] = new Vector3(-1, 0, 0), [HintArrowDirection.Right] = new Vector3(1, 0, 0),
            [HintArrowDirection.Up] = new Vector3(0, 1, 0), [HintArrowDirection.Down] = new Vector3(0, -1, 0) };
        if (arrow.gameObject.activeSelf)
            Console.WriteLine($"hint: {arrow.Direction} from {Under(arrow.transform.position - bob[arrow.Direction] * 25)}");
        if (LevelInterface.instance.HintArrowPowerUp.activeSelf)
            Console.WriteLine($"hint: power-up at {Under(LevelInterface.instance.HintArrowPowerUp.transform.position)}");
        // The bar's power-ups: how many are left ("+" for none), where to click or drag them from.
        foreach (var powerUp in LevelInterface.instance.PowerUps.Where(p => p.isActiveAndEnabled))
            Console.WriteLine($"power-up {powerUp.PowerUpType}: {powerUp.labelQtde.text}{(powerUp.PowerUpSave.Locked ? " locked" : "")} at x {Mathf.RoundToInt(powerUp.transform.position.x)} y {Mathf.RoundToInt(powerUp.transform.position.y)}");
        foreach (var objective in LevelObjectives.instance.Objectives)
            Console.WriteLine($"objective {objective.ObjectiveSprite.sprite.name}: {objective.Objective.QtdeCompleted} of {objective.Objective.Qtde}");
    }

    static string Cell(BoardTab tab)
    {
        if (tab.IsInvisible())
            return ".";
        var token = tab.Token;
        var cell = !token ? "_" : token.Info.TipoToken == TipoToken.Token ? token.Info.TokenSprite : token.Info.TipoToken.ToString();
        // A piece or an obstacle that breaks in stages shows the art of the stage it has come to.
        if (token && token.Info.TipoToken != TipoToken.Token && token.tokenSprite.sprite && token.tokenSprite.sprite.name != token.Info.TokenSprite)
            cell += "(" + token.tokenSprite.sprite.name + ")";
        if (token && token.Info.TipoToken == TipoToken.BeltTNT)
            cell += token.BeltTNTPower;
        if (token && token.PresoPattern != TabObstacle.None)
            cell += "+" + token.PresoPattern + (token.PresoPattern == TabObstacle.Smoke || token.Obstacle.sprite.name is "bar0" or "ice04" ? "" : "(" + token.Obstacle.sprite.name + ")");
        return cell + new string('$', (tab.SpecialToken ? 1 : 0) + (tab.SpecialToken2 ? 1 : 0)) + (tab.Cancela > 0 ? "#" : "")
            + (tab.Cancela == 1 ? tab.CancelaSprite.sprite.name.Substring(8) : "")
            + (tab.BlockLeft ? "|L" : "") + (tab.BlockRight ? "|R" : "") + (tab.BlockUp ? "|U" : "") + (tab.BlockDown ? "|D" : "");
    }
}
