// The scenes and prefabs, as short lists of the objects and components that the jobs need, since
// no scene files are written. The inspector's part (Inspector.Fill) supplies every other field.
using System;
using System.Collections.Generic;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The scene that Program builds when it is started without a scene name; RateControl also
    /// leaves it out, together with "splash".
    /// </summary>
    public const string First = "publisher";
    /// <summary>
    /// Build has its own objects for every name here except "paywall" and "village"; for those two
    /// it only makes Main when needed and calls End.
    /// </summary>
    public static readonly List<string> Names = new List<string>
    {
        First, "splash", "mainmenu", "credits", "demo", "paywall",
        "crosspromotion",
        "city",
        "editor",
        "level", "levelftp", "village"
    };

    /// <summary>
    /// Prefab roots by path. An entry counts only while its object is alive, because a destroyed
    /// Unity object compares as false, so a destroyed root is built again on the next request.
    /// </summary>
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// The order matters: Main first (only when none exists yet), then the scene's own objects,
    /// then End. Main's fields are therefore filled in the same pass as the scene that first needed
    /// it.
    /// </summary>
    public static void Build(string scene)
    {
        var b = new Builder();
        // Main.main is unset or destroyed only before the first build, so later scenes keep the
        // Main that is already there.
        if (!Main.main)
            MainObject(b);
        switch (scene)
        {
            case First:
                // The inspector's splash image, a blank placeholder: art is not drawn here.
                b.Obj("PublisherSplash", typeof(PublisherSplash)).GetComponent<PublisherSplash>().Splash1 = new Sprite { name = "splash1" };
                break;
            case "splash":
                b.Obj("Splash", typeof(Splash));
                break;
            case "mainmenu":
                MainMenuScene(b);
                break;
            case "credits":
                var credits = b.Obj("Credits", typeof(Credits)).GetComponent<Credits>();
                credits.CreditsTime = 20;
                credits.MaxY = 3000;
                break;
            case "demo":
                b.Obj("BuyNow", typeof(BuyNow));
                break;
            case "crosspromotion":
                CrossPromotionScene(b);
                break;
            case "city":
                CityScene(b);
                break;
            case "level":
            case "levelftp":
                LevelScene(b);
                break;
            case "editor":
                EditorScene(b);
                break;
        }
        // Every Build uses a new Builder, so Inspector.Fill sees only the roots made for this
        // scene, plus Main's root when Main was made here.
        b.End();
    }

    /// <summary>
    /// Each path is built only once while its root lives; after that the same object is handed
    /// back. An unknown path returns null, builds nothing and is not cached.
    /// </summary>
    public static UnityEngine.Object LoadPrefab(string path)
    {
        // Both tests are needed: TryGetValue finds the entry, and the second test rejects a root
        // that was destroyed since it was cached.
        if (prefabs.TryGetValue(path, out var cached) && cached)
            return cached;
        var b = new Builder();
        GameObject root;
        switch (path)
        {
            // The Global pool's only prefab comes through Engine.LoadPrefab while this builder is
            // still open, before its End fills the pool's fields.
            case "Prefabs/GlobalSpawnPool":
                root = b.Obj("GlobalSpawnPool", typeof(SpawnPool));
                root.GetComponent<SpawnPool>().poolName = "Global";
                root.GetComponent<SpawnPool>().prefabs.Add(((GameObject)Engine.LoadPrefab("Prefabs/prefab_coingemuse")).transform);
                break;
            case "Prefabs/formOptions":
                root = OptionsDialog(b);
                break;
            case "Prefabs/formQuitGame":
                root = b.Dialog("formQuitGame", typeof(formQuitGame));
                var quit = root.GetComponent<formQuitGame>();
                b.Buttons(root, quit.CloseQuitGame, quit.QuitGame);
                break;
            case "Prefabs/formGameMode":
                root = GameModeDialog(b);
                break;
            case "PlayerItem":
                root = b.Obj("PlayerItem", typeof(Button));
                b.Child(root, "Name", typeof(TextMeshProUGUI));
                break;
            case "Prefabs/formExtras":
                root = b.Dialog("formExtras", typeof(formExtras));
                b.Buttons(root, root.GetComponent<Dialog>().Close, null);
                var extras = root.GetComponent<formExtras>();
                extras.btMoreGames = b.Button(root, "btMoreGames", extras.MoreGames).GetComponent<RectTransform>();
                extras.btRate = b.Button(root, "btRate", extras.Rate).GetComponent<RectTransform>();
                extras.btFaceBook = b.Button(root, "btFaceBook", extras.Facebook).GetComponent<RectTransform>();
                break;
            case "Avatar":
                root = AvatarPrefab(b);
                break;
            case "Prefabs/prefab_coingemuse":
            // The coin and gem prefab is built with the city's prefabs, as is every path under
            // "City/".
            case string city when city.StartsWith("City/"):
                root = CityPrefab(b, path);
                break;
            // This takes the board items, the "bk" backgrounds and the two objective prefabs; the
            // city guard above is checked first, and the two sets of paths do not overlap.
            case var level when IsLevelPrefab(level):
                root = LevelPrefab(b, level);
                break;
            case "Prefabs/btSaveLevel":
            case "Prefabs/btLoadLevel":
                root = SlotPrefab(b, path);
                break;
            default:
                return null;
        }
        b.End();
        // The root is cached only after End, so every later request gets an object whose fields
        // are already filled.
        prefabs[path] = root;
        return root;
    }

    // The persistent Main: config and store items from the files that ship in Resources, the canvas
    // with the build label, the loading screen and the rate prompt.
    static void MainObject(Builder b)
    {
        // The sprite atlas, the rate control and the EventSystem share Main's object, so they stay
        // alive for as long as Main does.
        var main = b.Obj("Main", typeof(Main), typeof(GameSpriteAtlas), typeof(RateControl), typeof(EventSystem));
        // The config comes from the GameConfig text asset in Resources, parsed as JSON. The
        // designer switch below then changes that parsed object in place.
        var config = main.GetComponent<Main>().Config = JsonUtility.FromJson<GameConfig>(Resources.Load<TextAsset>("GameConfig").text);
        // The designer's build: the level editor and the play logs on; Demo and FullGame as shipped.
        if (Environment.GetEnvironmentVariable("UNITY_DESIGNER_BUILD") == "1")
            config.LevelEditor = config.LogLevelsInfo = true;
        main.GetComponent<Main>().CityStoreItemList.AddRange(StoreItems());
        var canvas = b.Child(main, "Canvas", typeof(Canvas));
        main.GetComponent<Main>().Canvas = canvas.GetComponent<Canvas>();
        var info = b.Child(canvas, "BuildInfo");
        main.GetComponent<Main>().BuildVersion = b.Child(info, "BuildVersion", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        main.GetComponent<Main>().BuildFPS = b.Child(info, "BuildFPS", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        b.Child(canvas, "Loading", typeof(Loading));
        var rate = b.Child(canvas, "formRate", typeof(Dialog), typeof(formRate));
        // The rate prompt starts hidden. Escape means remind later and Ok rates now.
        rate.SetActive(false);
        var form = rate.GetComponent<formRate>();
        b.Buttons(rate, form.RemindLater, form.RateNow);
        main.GetComponent<RateControl>().formRate = form;
        // The rate prompt is kept away from the publisher and splash scenes.
        main.GetComponent<RateControl>().LevelsToIgnore.AddRange(new[] { First, "splash" });
    }

    static void MainMenuScene(Builder b)
    {
        var menu = b.Obj("MainMenu", typeof(MainMenu)).GetComponent<MainMenu>();
        menu.btExtras = b.Obj("btExtras", typeof(CanvasGroup)).GetComponent<RectTransform>();
        menu.btLevelEditor = b.Button(menu.gameObject, "btLevelEditor", menu.LevelEditor).gameObject;
        menu.btUnlockNow = b.Button(menu.gameObject, "btUnlockNow", menu.UnlockNow).GetComponent<RectTransform>();
        menu.btQuit = b.Button(menu.gameObject, "btQuit", menu.Quit).GetComponent<RectTransform>();
        menu.btMoreGames = b.Button(menu.gameObject, "btMoreGames", menu.MoreGames).GetComponent<RectTransform>();

        var create = b.Dialog("formCreatePlayer", typeof(interfaceCreatePlayer));
        var createForm = create.GetComponent<interfaceCreatePlayer>();
        // Buttons returns the Escape button, so the form's cancel button is the dialog's Escape.
        createForm.btCancel = b.Buttons(create, createForm.CloseNewPlayer, createForm.NewPlayerOk);
        menu.formCreatePlayer = create.GetComponent<Dialog>();

        var error = b.Dialog("formError", typeof(formError));
        // Only Ok closes the error. Escape is created but has no handler.
        b.Buttons(error, null, error.GetComponent<formError>().CloseError);

        var players = b.Dialog("formPlayers", typeof(MainMenu_Players));
        var list = players.GetComponent<MainMenu_Players>();
        b.Buttons(players, players.GetComponent<Dialog>().Close, null);
        // This is a cached prefab, so every player row is made from one root object: a Button with
        // a "Name" text child.
        list.PlayerItemPrefab = ((GameObject)Engine.LoadPrefab("PlayerItem")).GetComponent<Button>();
        // The players list is kept by its RectTransform, not by its Dialog like the other forms.
        menu.formPlayers = players.GetComponent<RectTransform>();
        var delete = b.Dialog("formDeletePlayer", typeof(formDeletePlayer));
        var deleteForm = delete.GetComponent<formDeletePlayer>();
        b.Buttons(delete, deleteForm.DeletePlayerCancel, deleteForm.DeletePlayerOk);
        list.formDeletePlayer = delete.GetComponent<Dialog>();
    }

    static GameObject OptionsDialog(Builder b)
    {
        var root = b.Dialog("formOptions", typeof(interfaceOptions));
        var options = root.GetComponent<interfaceOptions>();
        b.Buttons(root, options.Cancel, options.Ok);
        var panel = b.Child(root, "LanguageGameObject", typeof(Image));
        // The language panel is hidden until the options show it.
        panel.SetActive(false);
        options.LanguageGameObject = panel.GetComponent<RectTransform>();
        // Each toggle is named after its handler's method, for example "English" or "Czech", and
        // calls that handler whenever its value changes.
        foreach (var language in new UnityAction<bool>[] { options.English, options.Polish, options.German, options.Czech, options.Russian })
        {
            var toggle = b.Child(panel, language.Method.Name, typeof(Toggle)).GetComponent<Toggle>();
            toggle.onValueChanged.AddPersistentListener(language);
            options.LanguageToggles.Add(toggle);
        }
        return root;
    }

    static GameObject GameModeDialog(Builder b)
    {
        var root = b.Dialog("formGameMode", typeof(formGameMode));
        var form = root.GetComponent<formGameMode>();
        b.Buttons(root, null, form.Ok);
        // Each difficulty is a toggle with a CanvasGroup and a "Label" text child.
        Toggle Difficulty(string name)
        {
            var toggle = b.Child(root, name, typeof(Toggle), typeof(CanvasGroup));
            b.Child(toggle, "Label", typeof(TextMeshProUGUI));
            return toggle.GetComponent<Toggle>();
        }
        form.ToggleCasual = Difficulty("ToggleCasual");
        form.ToggleAdvanced = Difficulty("ToggleAdvanced");
        form.ToggleExpert = Difficulty("ToggleExpert");
        return root;
    }

    // Builds a scene's or a prefab's objects; nothing in them wakes before the build returns, so
    // End fills the fields first, as loading a scene file would.
    class Builder
    {
        /// <summary>
        /// Only objects made with Obj are listed here; objects made with Child hang under one of
        /// them.
        /// </summary>
        readonly List<GameObject> roots = new List<GameObject>();

        public GameObject Obj(string name, params Type[] components)
        {
            var go = Child(null, name, components);
            roots.Add(go);
            return go;
        }

        public GameObject Child(GameObject parent, string name, params Type[] components)
        {
            // Passing RectTransform makes it the object's transform, so every built object has a
            // RectTransform, cameras and board pieces included.
            var go = new GameObject(name, typeof(RectTransform));
            // With worldPositionStays false, the child keeps its local position rather than being
            // moved to hold its world position.
            if (parent != null)
                go.transform.SetParent(parent.transform, false);
            // Components are added in the order they are passed, after the RectTransform.
            foreach (var type in components)
                go.AddComponent(type);
            return go;
        }

        public GameObject Dialog(string name, Type form)
        {
            // Inside Builder the bare name Dialog means this method, so the component type needs
            // global:: to be found.
            var go = Obj(name, typeof(global::Dialog), typeof(Canvas), form);
            Panel(go);
            // Dialogs start inactive; the panel is added first so it is in place whenever the
            // dialog is shown.
            go.SetActive(false);
            return go;
        }

        // A dialog's panel covers the screen under the dialog's own controls, as in a scene, so
        // while the dialog is open the pointer is over it anywhere.
        public void Panel(GameObject dialog)
        {
            var panel = Child(dialog, "Panel", typeof(Image)).GetComponent<RectTransform>();
            (panel.position, panel.sizeDelta) = (new Vector3(Screen.width / 2f, Screen.height / 2f, 0), new Vector2(Screen.width, Screen.height));
        }

        // A button of the scene, wired to the handler it stands for.
        public Button Button(GameObject parent, string name, UnityAction handler)
        {
            var button = Child(parent, name, typeof(Button)).GetComponent<Button>();
            // The handler is added as a persistent listener, the way a scene file would wire it.
            button.onClick.AddPersistentListener(handler);
            return button;
        }

        // The dialog's Escape and Ok buttons, wired in the scene to their handlers; returns Escape.
        public Button Buttons(GameObject dialog, UnityAction escape, UnityAction ok)
        {
            var d = dialog.GetComponent<global::Dialog>();
            // Both buttons are always created, even when a handler is null. For example, the
            // level-completed dialog passes a null escape and still gets an unwired btEscape.
            d.EscapeButton = Child(dialog, "btEscape", typeof(Button)).GetComponent<Button>();
            d.OkButton = Child(dialog, "btOk", typeof(Button)).GetComponent<Button>();
            if (escape != null)
                d.EscapeButton.onClick.AddPersistentListener(escape);
            if (ok != null)
                d.OkButton.onClick.AddPersistentListener(ok);
            // MainMenuScene keeps this returned Escape button as the create-player form's cancel
            // button.
            return d.EscapeButton;
        }

        public void End()
        {
            // End runs once per build, after every object and child exists and before any of them
            // wakes.
            Inspector.Fill(roots);
        }
    }
}
