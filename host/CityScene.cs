// The city: the grid of cells under the isometric camera, the interface with its frames and
// dialogs, the store with a card per store item, the level list and the tasks; and the city's
// prefabs: each store item's building, the car, the construction effect, the level button and the
// task card. Positions are screen pixels for the interface and world units for the grid.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GridFramework.Grids;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static partial class Scenes
{
    // Cells a side, and the grid's corner: the player's default camera looks at its middle.
    const int CitySize = 12;
    /// <summary>
    /// The grid's corner in world units: both the RectGrid and the CityGrid are placed here. Each
    /// cell's collider is 128 units a side, so the twelve cells along a side span 1536 units from
    /// this corner.
    /// </summary>
    static readonly Vector3 CityOrigin = new Vector3(2176, 0, 2048);

    // What the clips of the city's animators do, and when: the interface's triggers bring in its
    // frames at once and Show takes them out at the end of its clip, unless the trigger was reset
    // meanwhile; a task card's Claim clip raises its two events.
    static readonly (string trigger, float time, Action<Animator> clip)[] Clips =
    {
        ("BuyRoad", 0, a => Frames(a, typeof(frameRoads))),
        ("BuyItem", 0, a => Frames(a, typeof(frameBuyItem))),
        ("EditItem", 0, a => Frames(a, typeof(frameEditItem))),
        ("Show", 0.25f, a => Frames(a, null)),
        ("Claim", 0.5f, a => a.gameObject.SendMessage("ClaimBonus")),
        ("Claim", 1, a => a.gameObject.SendMessage("ClaimCompleted")),
    };

    /// <summary>
    /// Builds the city in order: cameras, then grid, then interface, frames and dialogs. The store
    /// comes last because StoreScene fills fields of the CityInterface made here. The trigger hook
    /// is set first so that the interface's animator triggers act from the start.
    /// </summary>
    static void CityScene(Builder b)
    {
        // Called with an animator and a trigger name. For each Clips entry with that trigger, it
        // schedules a DOVirtual delayed call at the entry's time. For example, "Claim" schedules
        // two calls, one at 0.5 s and one at 1 s.
        Animator.TriggerSet = (animator, trigger) =>
        {
            foreach (var clip in Clips.Where(c => c.trigger == trigger))
                DOVirtual.DelayedCall(clip.time, () =>
                {
                    // This is checked when the call fires, not when it is scheduled. If the
                    // animator has been destroyed (Unity's bool test is false), or the trigger was
                    // reset in the meantime (GetBool false), the clip's action is skipped.
                    if (animator && animator.GetBool(trigger))
                        clip.clip(animator);
                });
        };

        var pivot = b.Obj("ISOCam");
        var camera = b.Child(pivot, "CityGridCamera", typeof(Camera), typeof(CameraZoom));
        camera.tag = "MainCamera";
        // A 30° pitch and a 45° yaw give the isometric view of the grid.
        camera.transform.localEulerAngles = new Vector3(30, 45, 0);
        var zoom = camera.GetComponent<CameraZoom>();
        zoom.ISOCamObject = pivot;
        // The zoom range is 384 to 1536 units, which is three to twelve cell widths.
        zoom.distMin = 384;
        zoom.distMax = 1536;
        var uiCamera = b.Obj("UICamera", typeof(Camera)).GetComponent<Camera>();
        // Centring the UI camera on the screen, with an orthographic size of half the screen
        // height, makes one world unit one screen pixel. On a 1920×1080 screen the camera sits at
        // (960, 540, -10) with size 540. The interface's pixel positions can then be used
        // directly.
        uiCamera.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10);
        uiCamera.orthographicSize = Screen.height / 2f;

        var gf = b.Obj("RectGrid", typeof(RectGrid));
        gf.tag = "Grid";
        gf.transform.position = CityOrigin;
        // The spacing matches the cells' 128-unit colliders on x and z.
        gf.GetComponent<RectGrid>().spacing = new Vector3(128, 1, 128);
        var gridObject = b.Obj("CityGrid", typeof(CityGrid));
        gridObject.tag = "CityGrid";
        gridObject.transform.position = CityOrigin;
        var grid = gridObject.GetComponent<CityGrid>();
        grid.Cols = grid.Rows = CitySize;
        grid.CityGridCamera = camera.GetComponent<Camera>();
        grid.SpriteAtlas = Main.main.GameSpriteAtlas;
        grid.Cars.Add((GameObject)Engine.LoadPrefab("City/Car"));
        // Names and Info use 1-based columns and rows, while GridRealPos gets 0-based indexes. For
        // example, cell "Grid (1x1)" is placed at GridRealPos(0, 0). There are 144 cells in all.
        for (int col = 1; col <= CitySize; col++)
            for (int row = 1; row <= CitySize; row++)
            {
                var cell = b.Child(gridObject, $"Grid ({col}x{row})", typeof(BoxCollider), typeof(CityGridCell));
                cell.transform.localPosition = grid.GridRealPos(col - 1, row - 1);
                // The box is 128 wide with its centre shifted by 64 on x and z. It therefore
                // covers the square from the cell's position to +128, so the position is the
                // cell's corner.
                cell.GetComponent<BoxCollider>().size = new Vector3(128, 1, 128);
                cell.GetComponent<BoxCollider>().center = new Vector3(64, 0, 64);
                cell.GetComponent<CityGridCell>().Info = new CityGridCellInfo { Col = col, Row = row };
                // WaterBase starts hidden. GetChild(0) finds it because it is the first child
                // added to the cell here.
                b.Child(cell, "WaterBase").SetActive(false);
                cell.GetComponent<CityGridCell>().WaterBase = cell.transform.GetChild(0).gameObject;
            }

        var ui = b.Obj("CityInterface", typeof(Canvas), typeof(Animator), typeof(CityInterface));
        ui.GetComponent<Canvas>().worldCamera = uiCamera;
        var city = ui.GetComponent<CityInterface>();
        city.Animator = ui.GetComponent<Animator>();
        city.btStore = b.Child(ui, "btStore").GetComponent<RectTransform>();
        city.labelStoreNew = b.Child(b.Child(city.btStore.gameObject, "New"), "labelStoreNew", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        // The tasks button also takes down the tutorial arrow that points at it.
        city.btTasks = b.Child(ui, "btTasks", typeof(Image), typeof(Button), typeof(CityTaskButton)).GetComponent<RectTransform>();
        // The tasks button sits 100 pixels from the screen's right and bottom edges.
        city.btTasks.position = new Vector3(Screen.width - 100, 100, 0);
        // The listeners are added as persistent ones. GameHost's Wired check reads persistent
        // listeners to decide whether a pressed handler is behind a shown, interactable control.
        city.btTasks.GetComponent<Button>().onClick.AddPersistentListener(city.ShowTasks);
        city.btTasks.GetComponent<Button>().onClick.AddPersistentListener(() => city.ArrowTasks.Hide());
        city.btTasks.GetComponent<CityTaskButton>().labelXPLevel = b.Child(b.Child(city.btTasks.gameObject, "Badge"), "labelXPLevel", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        // Each public ArrowHelp field of CityInterface, ArrowTasks included, gets a hidden child
        // named after the field. The click lambda above reads city.ArrowTasks only when clicked,
        // after this loop has set it.
        foreach (var field in typeof(CityInterface).GetFields().Where(f => f.FieldType == typeof(ArrowHelp)))
        {
            var arrow = b.Child(ui, field.Name, typeof(ArrowHelp));
            arrow.SetActive(false);
            field.SetValue(city, arrow.GetComponent<ArrowHelp>());
        }

        city.frameRoads = b.Child(ui, "frameRoads", typeof(frameRoads)).GetComponent<frameRoads>();
        // Each entry pairs a store item name with the grid mode its toggle selects.
        var roads = new[] { ("road", GridMode.CreatingRoad), ("water", GridMode.CreatingWater), ("remove", GridMode.RemovingRoad) };
        for (int i = 0; i < roads.Length; i++)
        {
            var toggle = b.Child(city.frameRoads.gameObject, "Toggle_" + roads[i].Item1, typeof(Image), typeof(CityToggle)).GetComponent<CityToggle>();
            // The three toggles stack down the left side at y 700, 550 and 400.
            toggle.transform.position = new Vector3(200, 700 - 150 * i, 0);
            toggle.CityGridOperation = roads[i].Item2;
            // FirstOrDefault leaves the toggle's store item null when the list has no item of that
            // name. The lambda runs right away, so the current roads[i] is the one matched.
            toggle.CityStoreItem = Main.main.CityStoreItemList.FirstOrDefault(item => item.ItemName == roads[i].Item1);
            city.frameRoads.CityToggles.Add(toggle);
        }
        city.frameBuyItem = b.Child(ui, "frameBuyItem", typeof(frameBuyItem)).GetComponent<frameBuyItem>();
        city.frameBuyItem.btBuyItem = b.Button(city.frameBuyItem.gameObject, "btBuyItem", city.frameBuyItem.Buy).GetComponent<RectTransform>();
        city.frameEditItem = b.Child(ui, "frameEditItem", typeof(frameEditItem)).GetComponent<frameEditItem>();
        city.frameEditItem.btBuyAnother = b.Button(city.frameEditItem.gameObject, "btBuyAnother", city.frameEditItem.BuyAnother).GetComponent<RectTransform>();
        // All three frames start hidden; Frames shows at most one of them when a trigger's clip
        // runs.
        foreach (var frame in new Component[] { city.frameRoads, city.frameBuyItem, city.frameEditItem })
            frame.gameObject.SetActive(false);

        city.formCityMenu = Form(b, ui, "formCityMenu").GetComponent<Dialog>();
        b.Buttons(city.formCityMenu.gameObject, city.formCityMenu.Close, null);
        var help = Form(b, ui, "formGameHelp", typeof(formGameHelp));
        GameHelpPages(b, help);
        city.formGameHelp = help.GetComponent<Dialog>();
        city.formDemoEnded = Form(b, ui, "formDemoEnded").GetComponent<Dialog>();
        b.Buttons(city.formDemoEnded.gameObject, null, city.DemoEnded);

        // The level list is a scrollable dialog. LevelButtonInfo is added hidden.
        var levels = Form(b, ui, "formCityLevels", typeof(ScrollRectEx), typeof(formCityLevels));
        b.Buttons(levels, levels.GetComponent<Dialog>().Close, null);
        city.FormCityLevels = levels.GetComponent<formCityLevels>();
        city.FormCityLevels.LevelButtonPrefab = (GameObject)Engine.LoadPrefab("City/LevelButton");
        b.Child(levels, "LevelButtonInfo", typeof(LevelButtonInfo)).SetActive(false);

        var tasks = Form(b, ui, "CityTasks", typeof(CityTasks));
        b.Buttons(tasks, tasks.GetComponent<Dialog>().Close, null);
        tasks.GetComponent<CityTasks>().CityTaskPrefab = (GameObject)Engine.LoadPrefab("City/CityTask");
        tasks.GetComponent<CityTasks>().TasksGroup = b.Child(tasks, "TasksGroup").GetComponent<RectTransform>();
        // The task cards' group is placed at pixel (600, 500).
        tasks.GetComponent<CityTasks>().TasksGroup.position = new Vector3(600, 500, 0);

        var talk = Form(b, ui, "formCityDialog", typeof(formCityDialog));
        var dialog = talk.GetComponent<formCityDialog>();
        b.Buttons(talk, null, dialog.Continue);
        // For each side, reflection sets the formCityDialog fields named LeftAnimator and
        // LeftText, or RightAnimator and RightText. Those public fields must exist, or GetField
        // returns null and SetValue throws.
        foreach (var side in new[] { "Left", "Right" })
        {
            var animator = b.Child(talk, side + "Animator", typeof(Animator));
            typeof(formCityDialog).GetField(side + "Animator").SetValue(dialog, animator.GetComponent<Animator>());
            typeof(formCityDialog).GetField(side + "Text").SetValue(dialog, b.Child(animator, side + "Text", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            var characters = side == "Left" ? dialog.LeftCharacters : dialog.RightCharacters;
            // Every side gets the same three character children, named after the enum values and
            // added to the side's list in this order.
            foreach (var character in new[] { CityCharacters.ChiefOfStaff, CityCharacters.Engineer, CityCharacters.Achitect })
                characters.Add(b.Child(animator, character.ToString()).GetComponent<RectTransform>());
        }
        // The mask follows an object and starts hidden.
        dialog.Mask = b.Child(talk, "Mask", typeof(ToJ.Mask), typeof(FollowObject)).GetComponent<ToJ.Mask>();
        dialog.Mask.gameObject.SetActive(false);

        var unlocked = Form(b, ui, "formNewItemUnlocked", typeof(formNewItemUnlocked));
        b.Buttons(unlocked, null, unlocked.GetComponent<formNewItemUnlocked>().Close);
        // The unlock dialog has three cards, StoreItemUnlock0 to 2, listed in that order.
        for (int i = 0; i < 3; i++)
        {
            var card = b.Child(unlocked, "StoreItemUnlock" + i, typeof(StoreItemUnlock));
            card.GetComponent<StoreItemUnlock>().labelName = b.Child(card, "labelName", typeof(TextMeshProUGUI), typeof(I2.Loc.Localize)).GetComponent<TextMeshProUGUI>();
            unlocked.GetComponent<formNewItemUnlocked>().StoreItemUnlockList.Add(card.GetComponent<StoreItemUnlock>());
        }

        StoreScene(b, ui, city);
    }

    // The store: page 0 holds a button for each category page, which open their page the way the
    // scene wires them; Back returns to page 0. Each page holds the cards of its category.
    static void StoreScene(Builder b, GameObject ui, CityInterface city)
    {
        // The store is a hidden dialog; its coin and gem counters are set through fields named
        // "Coins" and "Gems", the same as their children.
        var storeObject = Form(b, ui, "CityStore", typeof(CityStore));
        var store = storeObject.GetComponent<CityStore>();
        city.CityStore = store;
        foreach (var (name, type) in new[] { ("Coins", AnimatedValueType.Coin), ("Gems", AnimatedValueType.Gem) })
        {
            var value = b.Child(storeObject, name, typeof(AnimatedValue)).GetComponent<AnimatedValue>();
            value.TypeValue = type;
            typeof(CityStore).GetField(name).SetValue(store, value);
        }
        store.btClose = b.Child(storeObject, "btClose", typeof(Image), typeof(Button)).GetComponent<Button>();
        store.btClose.onClick.AddPersistentListener(storeObject.GetComponent<Dialog>().Close);
        store.btBack = b.Child(storeObject, "btBack", typeof(Image), typeof(Button)).GetComponent<Button>();
        store.btBack.gameObject.SetActive(false);
        store.btBack.onClick.AddPersistentListener(() => Page(store, 0));
        // Close and Back share the top-right spot, 100 pixels in from both edges. Page shows only
        // one of them at a time.
        foreach (var button in new[] { store.btClose, store.btBack })
            button.transform.position = new Vector3(Screen.width - 100, Screen.height - 100, 0);
        // Pages 0 to 3 are made as scroll views, and only page 0 starts active.
        for (int page = 0; page <= 3; page++)
        {
            var category = b.Child(storeObject, "Category" + page, typeof(ScrollRectEx));
            category.SetActive(page == 0);
            store.Categories.Add(category.GetComponent<RectTransform>());
        }
        for (int page = 1; page <= 3; page++)
        {
            // open copies page so each lambda keeps its own number. The for variable is shared
            // across iterations and would read 4 once the loop ends.
            int open = page;
            var button = b.Child(store.Categories[0].gameObject, "btCategory" + page, typeof(Image), typeof(Button), typeof(CityStoreCategory));
            // The category buttons sit at a quarter, a half and three quarters of the screen
            // width, halfway up.
            button.transform.position = new Vector3(Screen.width * page / 4f, Screen.height / 2f, 0);
            button.GetComponent<Button>().onClick.AddPersistentListener(() => Page(store, open));
            button.GetComponent<CityStoreCategory>().Category = (CityStoreItemCategory)page;
            button.GetComponent<CityStoreCategory>().labelNew = b.Child(b.Child(button, "New"), "labelNew", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        }
        // This is the first child of page 0: btCategory1, the first button the loop above added.
        store.btResidential = store.Categories[0].GetChild(0).GetComponent<RectTransform>();
        // Items whose category is 0 get no card in the store.
        foreach (var item in Main.main.CityStoreItemList.Where(i => i.Category > 0))
        {
            var content = store.Categories[(int)item.Category].GetComponent<ScrollRectEx>();
            // A page's content object is made at its first card and reused for the rest.
            content.content = content.content ?? b.Child(content.gameObject, "content").GetComponent<RectTransform>();
            var card = b.Child(content.content.gameObject, "Card_" + item.ItemName, typeof(CityCardBuy)).GetComponent<CityCardBuy>();
            // childCount already includes the new card, so the first card of a page sits at x 300,
            // the second at 600, and so on.
            card.transform.localPosition = new Vector3(300 * content.content.childCount, Screen.height / 2f, 0);
            card.CityStoreItem = item;
            card.labelItemItame = b.Child(card.gameObject, "labelItemItame", typeof(TextMeshProUGUI), typeof(I2.Loc.Localize)).GetComponent<TextMeshProUGUI>();
            city.CityCardBuyList.Add(card);
        }
        // Both fields point at house01's card.
        city.House1Store = city.GetStoreCard("house01");
        store.btHouse1 = city.House1Store.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Shows only the chosen page. Back is visible only away from page 0, and Close only on it. For
    /// example, Page(store, 2) activates Category2, shows Back and hides Close.
    /// </summary>
    static void Page(CityStore store, int page)
    {
        for (int i = 0; i < store.Categories.Count; i++)
            store.Categories[i].gameObject.SetActive(i == page);
        store.btBack.gameObject.SetActive(page > 0);
        store.btClose.gameObject.SetActive(page == 0);
    }

    // A hidden dialog of the interface.
    static GameObject Form(Builder b, GameObject parent, string name, params Type[] form)
    {
        // Dialog always comes first, followed by any extra component types. The object gets a
        // panel and starts inactive.
        var go = b.Child(parent, name, new[] { typeof(Dialog) }.Concat(form).ToArray());
        b.Panel(go);
        go.SetActive(false);
        return go;
    }

    // The interface's frame that a trigger shows (none: all hidden).
    static void Frames(Animator animator, Type shown)
    {
        // Returns early for animators without a CityInterface, such as a task card's Claim clip.
        var city = animator.GetComponent<CityInterface>();
        if (!city)
            return;
        // With shown null no frame's type matches, so all three are hidden.
        foreach (var frame in new Component[] { city.frameRoads, city.frameBuyItem, city.frameEditItem })
            frame.gameObject.SetActive(frame.GetType() == shown);
    }

    // Main's store items, an inspector value of the persistent Main: assets read, when Main is
    // built, from the file that ships in Resources, each with a placeholder sprite of its name and the prefab of its
    // building, whose footprint the file gives too.
    static List<CityStoreItem> storeItems;
    /// <summary>
    /// Footprints are kept by item name, only for entries that carry a GridSize.
    /// </summary>
    static readonly Dictionary<string, Vector2> footprints = new Dictionary<string, Vector2>();

    static List<CityStoreItem> StoreItems()
    {
        // The list is rebuilt on every call, and CityPrefab later reads it.
        storeItems = new List<CityStoreItem>();
        // The store items are read from a JSON array in the Resources text asset
        // CityStoreItemList.
        foreach (var entry in JArray.Parse(Resources.Load<TextAsset>("CityStoreItemList").text))
        {
            var item = new CityStoreItem();
            // FromJsonOverwrite fills the new item's fields from the entry's JSON text.
            JsonUtility.FromJsonOverwrite(entry.ToString(), item);
            item.name = item.ItemName;
            item.Sprite = new Sprite { name = item.ItemName };
            // The construction effect prefab is loaded once per item.
            item.ConstructionEffect = ((GameObject)Engine.LoadPrefab("City/ConstructionEffect")).transform;
            // GridSize is optional; for example {"x":2,"y":3} is stored as the footprint (2, 3).
            if (entry["GridSize"] is JToken size)
                footprints[item.ItemName] = new Vector2((float)size["x"], (float)size["y"]);
            storeItems.Add(item);
        }
        // Prefabs are loaded in a second pass, once storeItems and footprints are complete, since
        // CityPrefab reads both.
        foreach (var item in storeItems.Where(i => footprints.ContainsKey(i.ItemName)))
            item.Prefab = ((GameObject)Engine.LoadPrefab("City/" + item.ItemName)).transform;
        return storeItems;
    }

    /// <summary>
    /// The fixed paths are handled first. Any other path is matched against "City/" plus a store
    /// item's name, and an unmatched path gives null.
    /// </summary>
    static GameObject CityPrefab(Builder b, string path)
    {
        GameObject root;
        switch (path)
        {
            case "City/Car":
                return b.Obj("Car", typeof(MovePathGrid), typeof(MovePathGridItem), typeof(SpriteRenderer));
            case "City/ConstructionEffect":
                return b.Obj("ConstructionEffect", typeof(ConstructionEffect));
            case "City/LevelButton":
                return b.Obj("LevelButton", typeof(LevelButton), typeof(Animator));
            case "City/CityTask":
                root = b.Obj("CityTask", typeof(CityTask), typeof(Animator));
                root.GetComponent<CityTask>().CityTaskItem1 = TaskItem(b, root, 0);
                root.GetComponent<CityTask>().CityTaskItem2 = TaskItem(b, root, 1);
                return root;
            case "Prefabs/prefab_coingemuse":
                root = b.Obj("prefab_coingemuse", typeof(CoinGemUse));
                var label = b.Child(root, "label", typeof(TextMeshPro));
                b.Child(label, "icon");
                root.GetComponent<CoinGemUse>().label = label.GetComponent<TextMeshPro>();
                return root;
        }
        var item = storeItems.Find(i => "City/" + i.ItemName == path);
        if (item == null)
            return null;
        // The indexer throws for an item with no GridSize. StoreItems loads prefabs only for items
        // that have one.
        var size = footprints[item.ItemName];
        root = b.Obj(item.ItemName, typeof(BoxCollider), typeof(CityItem), typeof(GridSnap));
        // For a 2×3 footprint the box is 256×128×384 with its centre at (128, 64, 192), so it
        // spans from the root's position as a corner.
        root.GetComponent<BoxCollider>().size = new Vector3(128 * size.x, 128, 128 * size.y);
        root.GetComponent<BoxCollider>().center = new Vector3(64 * size.x, 64, 64 * size.y);
        var cityItem = root.GetComponent<CityItem>();
        cityItem.CityStoreItem = item;
        cityItem.SpriteRenderer = b.Child(root, "ItemSprite", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        cityItem.Grid = b.Child(root, "Grid", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        root.GetComponent<GridSnap>().GridSize = size;
        return root;
    }

    // A task card's item, its counter in a badge of its own; the items stand side by side.
    static CityTaskItem TaskItem(Builder b, GameObject task, int index)
    {
        // Items are named CityTaskItem1 and CityTaskItem2. Index 0 sits at x -200 and index 1 at x
        // 200.
        var item = b.Child(task, "CityTaskItem" + (index + 1), typeof(Image), typeof(CityTaskItem)).GetComponent<CityTaskItem>();
        item.transform.localPosition = new Vector3(400 * index - 200, 0, 0);
        item.labelTask1Qtde = b.Child(b.Child(item.gameObject, "Badge"), "labelTask1Qtde", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        return item;
    }
}
