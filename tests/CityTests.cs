// The city's jobs (J12-J22) and its cheats (J44), from the main menu's Play.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>
/// Drives the city scene through a Play session, mostly after the City helper has made a new
/// player, optionally edited the save, entered the city and stepped through the introduction. At
/// turns a grid cell into a "mouse" command through the city camera, so drags and clicks land on
/// cells. The tests buy and place buildings and roads and check the coins charged and the task
/// progress. They also check that the layout is written to the save and rebuilt when the city is
/// entered again. Further tests cover pending XP unlocking store items, task claims, the level
/// list, the demo limit, moving and removing buildings, camera zoom limits and the menu dialogs.
/// </summary>
public class CityTests
{
    // Alice, a new player, enters the city and reads the introduction to its end.
    // Her save may first hold what earlier levels left in it.
    static Play City(Action<PlayerSaveData> earlier = null)
    {
        var play = new Play();
        play.ToMainMenu();
        play.Run("type Alice", "press interfaceCreatePlayer.NewPlayerOk", "press formGameMode.Ok");
        // Applied after the player exists but before Play, so the city is built from the edited
        // save.
        earlier?.Invoke(Main.main.player.SaveData);
        // Three Continue presses step through the introduction. The last 1.5-second wait lets the
        // first task arrive, which the first test shows comes only after the third Continue.
        play.Run("press MainMenu.Play", "wait 3",
            "press formCityDialog.Continue", "wait 1", "press formCityDialog.Continue", "wait 1", "press formCityDialog.Continue", "wait 1.5");
        return play;
    }

    // Points at a cell, where it shows on the screen (at its middle, or x, z units into it).
    static string At(int col, int row, float x = 64, float z = 64)
    {
        var cell = CityInterface.instance.CityGrid.GetCell(col, row);
        // The offset is added in world units on the ground plane, x across and z along the cell;
        // 64, 64 gives the middle.
        var p = CityInterface.instance.CityGrid.CityGridCamera.WorldToScreenPoint(cell.transform.position + new Vector3(x, 0, z));
        // Invariant culture keeps a dot as the decimal separator, so the command reads the same
        // whatever the machine's locale.
        return string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", p.x, p.y);
    }

    [Fact]
    public void A_new_player_enters_the_default_city_reads_the_introduction_and_gets_the_first_task()
    {
        using var play = new Play();
        play.ToMainMenu();
        var first = play.Run("type Alice", "press interfaceCreatePlayer.NewPlayerOk", "press formGameMode.Ok", "press MainMenu.Play", "wait 0.5", "screen");
        Assert.Contains("scene: city", first);
        Assert.Contains("dialogs: formCityDialog\n", first);
        Assert.Contains("text LeftText: Welcome to your city, Alice! I am your chief of staff.", first);
        var text = CityInterface.instance.formCityDialog.LeftText;
        // Half a second in, the dialog text is still being revealed letter by letter; two seconds
        // later every character is visible.
        Assert.True(text.maxVisibleCharacters < text.text.Length);
        play.Run("wait 2");
        Assert.Equal(text.text.Length, text.maxVisibleCharacters);
        Assert.Contains("text LeftText: Our town is small", play.Run("press formCityDialog.Continue", "wait 1", "screen"));
        play.Run("press formCityDialog.Continue", "wait 1");
        // No task exists after the second Continue. The third Continue and 1.5 seconds bring
        // exactly one task.
        Assert.Empty(Main.main.player.SaveData.Tasks);
        play.Run("press formCityDialog.Continue", "wait 1.5");
        var task = Assert.Single(Main.main.player.SaveData.Tasks);
        // The first task asks for one house01 and six roads and pays 100 coins.
        Assert.Equal(("house01", 1, "road", 6, 100), (task.TaskItems[0].Itemname, task.TaskItems[0].Qtde, task.TaskItems[1].Itemname, task.TaskItems[1].Qtde, task.CoinReward));
        Assert.Contains("\"Dialogs\":[\"IntroDialog\"]", play.Save);

        var grid = CityInterface.instance.CityGrid;
        Assert.Equal("s05", grid.GetCell(4, 4).Info.RoadSpriteName);
        Assert.Equal("s03", grid.GetCell(9, 9).Info.RoadSpriteName);
        Assert.Equal("s05", grid.GetCell(4, 4).GridSprite.sprite.name);
        // A building spans several cells: (6,6) and (7,7) hold the same house02 object.
        var house = grid.GetCell(6, 6).BoughtCityItem;
        Assert.Equal("house02", house.CityStoreItem.ItemName);
        Assert.Same(house, grid.GetCell(7, 7).BoughtCityItem);
        Assert.Equal(GridMode.None, grid.CurrentGridOperation);
        // The default city has four cars. After one second each has moved and each stands on a
        // road tile.
        var cars = Object.FindObjectsOfType<MovePathGridItem>();
        Assert.Equal(4, cars.Length);
        var at = cars.Select(c => c.transform.position).ToArray();
        play.Run("wait 1");
        Assert.All(cars, car => Assert.True(car.MovePathGrid.CTileNow.IsRoad));
        Assert.NotEqual(at, cars.Select(c => c.transform.position).ToArray());
        Assert.Equal(Main.main.player.CameraPosition, grid.CityGridCamera.transform.localPosition);
        Assert.Equal(768, grid.CityGridCamera.orthographicSize);
        // Outside a development player, U and F1 change nothing: XP stays 0 and the zoom limit
        // stays 1536.
        play.Run("key U", "key F1");
        Assert.Equal((0, 1536f), (Main.main.player.SaveData.XP, grid.CameraZoom.distMax));
    }

    [Fact]
    public void A_bought_house_is_charged_placed_and_stands_where_it_was_when_the_city_is_entered_again()
    {
        using var play = City();
        Main.main.player.SaveData.Coin = 500;
        Main.main.player.SaveData.XP = 1;
        // The click at 480, 540 opens the store page that lists the Cottage and the Townhouse.
        var store = play.Run("press CityInterface.Store", "mouse 480 540", "click", "screen");
        Assert.Contains("dialogs: CityStore\n", store);
        Assert.Contains("text labelItemItame: Cottage\ntext labelItemItame: Townhouse\n", store);
        Assert.Contains("text labelPrice: <sprite name=coin> 100\ntext labelYouHave: x0\ntext labelUnlock: Unlock with 1 XP\n", store);
        var townhouse = CityInterface.instance.GetStoreCard("house02");
        Assert.True(townhouse.Locked);
        Assert.False(CityInterface.instance.House1Store.Locked);
        // At 1 XP the Townhouse is locked, so Buy only plays its LockedClick animation and the
        // store stays open.
        play.Run("press CityCardBuy#Card_house02.Buy");
        Assert.True(townhouse.Animator.GetBool("LockedClick"));
        Assert.Contains("dialogs: CityStore\n", play.Run("screen"));

        var buying = play.Run("press CityCardBuy#Card_house01.Buy", "screen");
        Assert.Contains("dialogs: \n", buying);
        Assert.Contains("text labelItemName: Cottage", buying);
        var grid = CityInterface.instance.CityGrid;
        var house = grid.SelectedCityItem;
        Assert.Equal(GridMode.BuyingStoreItem, grid.CurrentGridOperation);
        // The new house is dragged from its starting cell through (2,3) and snaps to (2,2).
        play.Run(At(house.GridSnap.GridCell.Info.Col, house.GridSnap.GridCell.Info.Row), "hold Mouse0", At(2, 3), At(2, 2), "release Mouse0");
        Assert.Same(grid.GetCell(2, 2), house.GridSnap.GridCell);
        play.Run("press frameBuyItem.Flip");
        Assert.True(house.Flipped);
        Assert.True(CityInterface.instance.frameBuyItem.btBuyItem.GetComponent<UnityEngine.UI.Button>().interactable);
        play.Run("press frameBuyItem.Buy", "wait 0.5");
        // Cottage price 100 taken from 500 leaves 400; the task's house01 item is completed.
        Assert.Equal(400, Main.main.player.SaveData.Coin);
        Assert.True(Main.main.player.SaveData.Tasks[0].TaskItems[0].Completed);
        Assert.Equal(1, CityInterface.instance.House1Store.TotalThisItem);
        Assert.False(CityInterface.instance.frameBuyItem.gameObject.activeSelf);
        // The house placed at (2,2) also fills (3,3), like the townhouse at (6,6) and (7,7).
        Assert.Same(house, grid.GetCell(3, 3).BoughtCityItem);
        // The save keeps the placed building on its anchor cell (2,2), flipped.
        Assert.Contains("{\"Col\":2,\"Row\":2,\"BuildItemFlipped\":true,\"RoadType\":\"\",\"RoadSpriteName\":\"\",\"BuiltItem\":\"house01\"}", play.Save);
        Assert.Contains("text label: 400\n", play.Run("press CityInterface.Store", "screen", "key Escape"));

        play.Run("press CityInterface.MainMenu", "wait 1");
        Assert.Contains("scene: mainmenu", play.Run("screen"));
        // Leaving and entering the city again gives a new CityInterface, so the grid is re-read
        // and checked against what was saved.
        play.Run("press MainMenu.Play", "wait 3");
        grid = CityInterface.instance.CityGrid;
        Assert.Equal("house01", grid.GetCell(2, 2).BoughtCityItem.CityStoreItem.ItemName);
        Assert.True(grid.GetCell(2, 2).BoughtCityItem.Flipped);
        Assert.Same(grid.GetCell(6, 6).BoughtCityItem, grid.GetCell(7, 7).BoughtCityItem);
        Assert.Equal(1, CityInterface.instance.House1Store.TotalThisItem);
        Assert.Equal(400, Main.main.player.SaveData.Coin);
    }

    [Fact]
    public void Roads_are_painted_cell_by_cell_Confirm_charges_them_and_advances_the_road_task_and_a_removed_road_goes_at_once_for_free()
    {
        using var play = City();
        Main.main.player.SaveData.Coin = 500;
        var grid = CityInterface.instance.CityGrid;
        // The click at 200, 700 picks the paint mode; the click at 200, 400 further down picks the
        // remove mode.
        var roads = play.Run("press CityInterface.Road", "mouse 200 700", "click", "screen");
        Assert.Contains("text labelClickArea: Click or drag to edit.", roads);
        Assert.Equal(GridMode.CreatingRoad, grid.CurrentGridOperation);
        var painted = play.Run(At(10, 2), "hold Mouse0", At(10, 3), At(10, 4), At(10, 5), "release Mouse0", "screen");
        // Four cells painted from (10,2) to (10,5) cost 40, which is 10 coins a cell.
        Assert.Contains("text labelPrice: <sprite name=coin> 40\ntext labelQtde: x4\n", painted);
        // The end cells and the middle cells get different sprites; (10,4) gets s09 where it meets
        // the road at (9,4).
        Assert.Equal(new[] { "s12", "s02", "s09", "s03" }, Enumerable.Range(2, 4).Select(row => grid.GetCell(10, row).Info.RoadSpriteName));
        // The neighbouring road at (9,4) changes its sprite from s04 to s08 to join the new road;
        // Cancel puts s04 back.
        Assert.Equal("s08", grid.GetCell(9, 4).GridSprite.sprite.name);
        play.Run("press frameRoads.ConfirmBuy", "wait 0.5");
        // 500 less 40 gives 460, and the road item of the task counts 4 of its 6.
        Assert.Equal(460, Main.main.player.SaveData.Coin);
        Assert.Equal(4, Main.main.player.SaveData.Tasks[0].TaskItems[1].QtdeCompleted);
        Assert.False(CityInterface.instance.frameRoads.gameObject.activeSelf);
        Assert.Contains("{\"Col\":10,\"Row\":2,\"BuildItemFlipped\":false,\"RoadType\":\"s\",\"RoadSpriteName\":\"s12\"", play.Save);

        Assert.Contains("text labelClickArea: Click a road to remove it.", play.Run("press CityInterface.Road", "mouse 200 400", "click", "screen"));
        // A road removed costs nothing and leaves the task count at 4; (10,3) becomes the end cell
        // and takes s12.
        play.Run(At(10, 2), "click", "press frameRoads.ConfirmBuy", "wait 0.5");
        Assert.False(grid.GetCell(10, 2).IsRoad);
        Assert.Equal("s12", grid.GetCell(10, 3).Info.RoadSpriteName);
        Assert.Equal((460, 4), (Main.main.player.SaveData.Coin, Main.main.player.SaveData.Tasks[0].TaskItems[1].QtdeCompleted));
    }

    [Fact]
    public void Cancel_takes_back_painted_roads()
    {
        using var play = City();
        Main.main.player.SaveData.Coin = 500;
        var grid = CityInterface.instance.CityGrid;
        play.Run("press CityInterface.Road", "mouse 200 700", "click", At(10, 3), "hold Mouse0", At(10, 4), "release Mouse0");
        Assert.Equal("s08", grid.GetCell(9, 4).Info.RoadSpriteName);
        play.Run("press frameRoads.CancelBuy");
        Assert.False(grid.GetCell(10, 3).IsRoad || grid.GetCell(10, 4).IsRoad);
        Assert.Equal("s04", grid.GetCell(9, 4).Info.RoadSpriteName);
        Assert.Empty(grid.MultipleSelection);
        Assert.Equal(500, Main.main.player.SaveData.Coin);
        Assert.Equal(0, Main.main.player.SaveData.Tasks[0].TaskItems[1].QtdeCompleted);
    }

    [Fact]
    public void Too_few_coins_show_how_many_are_missing_and_buy_nothing()
    {
        using var play = City(save => (save.Coin, save.XP) = (30, 1));
        play.Run("press CityInterface.Road", "mouse 200 700", "click", At(10, 2), "hold Mouse0", At(10, 3), At(10, 4), At(10, 5), "release Mouse0");
        // The sound log is cleared so that the check below sees only what Confirm played.
        DarkTonic.MasterAudio.MasterAudio.SoundsPlayed.Clear();
        // The four roads cost 40 against 30 coins held, so 10 are missing.
        Assert.Contains("text labelMessage: You need 10 more coins.", play.Run("press frameRoads.ConfirmBuy", "screen"));
        Assert.DoesNotContain("sfx_roadbuy", DarkTonic.MasterAudio.MasterAudio.SoundsPlayed);
        Assert.Equal(30, Main.main.player.SaveData.Coin);
        Assert.Equal(0, Main.main.player.SaveData.Tasks[0].TaskItems[1].QtdeCompleted);
        // The painted selection stays, so the player can still confirm later.
        Assert.Equal(4, CityInterface.instance.CityGrid.MultipleSelection.Count);

        play.Run("press frameRoads.CancelBuy", "press CityInterface.Store", "mouse 480 540", "click", "press CityCardBuy#Card_house01.Buy");
        // The Cottage costs 100 against 30 coins, so 70 are missing, and the grid stays in buying
        // mode.
        Assert.Contains("text labelMessage: You need 70 more coins.", play.Run("wait 2", "press frameBuyItem.Buy", "screen"));
        Assert.Equal(GridMode.BuyingStoreItem, CityInterface.instance.CityGrid.CurrentGridOperation);
        Assert.Equal((30, 0), (Main.main.player.SaveData.Coin, CityInterface.instance.House1Store.TotalThisItem));
        Assert.False(Main.main.player.SaveData.Tasks[0].TaskItems[0].Completed);
    }

    [Fact]
    public void Pending_XP_unlocks_the_items_up_to_it_which_show_as_new_and_bring_a_dialog_and_a_task()
    {
        using var play = City();
        Main.main.player.SaveData.XPToReceive = 3;
        // Pending XP is not applied on entry: 2.5 seconds after Play the XP is still 0, and two
        // seconds later it is 3 with nothing pending.
        play.Run("press CityInterface.MainMenu", "wait 1", "press MainMenu.Play", "wait 2.5");
        Assert.Equal(0, Main.main.player.SaveData.XP);
        var unlocked = play.Run("wait 2", "screen");
        Assert.Equal((3, 0), (Main.main.player.SaveData.XP, Main.main.player.SaveData.XPToReceive));
        Assert.Contains("dialogs: formNewItemUnlocked\n", unlocked);
        Assert.Contains("text labelTitle: New items unlocked!", unlocked);
        Assert.Contains("text labelName: Cottage\ntext labelName: Townhouse\ntext labelName: Grocery\n", unlocked);
        // With 3 XP, the items that unlock at up to 3 XP are unlocked and also listed as new in
        // the save.
        Assert.Equal(new[] { "house01", "house02", "shop01" }, Main.main.player.SaveData.StoreItemUnlocked);
        Assert.Contains("\"StoreItemUnlocked\":[\"house01\",\"house02\",\"shop01\"],\"StoreItemUnlockedNew\":[\"house01\",\"house02\",\"shop01\"]", play.Save);

        var dialog = play.Run("press formNewItemUnlocked.Close", "wait 1", "screen");
        Assert.Contains("dialogs: formCityDialog\n", dialog);
        Assert.Contains("text LeftText: Cottages are ready to build, Alice!", dialog);
        // The store button counts the three new items.
        Assert.Contains("text labelStoreNew: 3", dialog);
        play.Run("press formCityDialog.Continue", "wait 1.5");
        var task = Main.main.player.SaveData.Tasks[1];
        Assert.Equal(200, task.CoinReward);
        // The unlock dialog brings a second task, worth 200 coins, for one of each unlocked item.
        Assert.Equal(new[] { "house01", "house02", "shop01" }, task.TaskItems.Select(item => item.Itemname));

        var store = play.Run("press CityInterface.Store", "screen");
        // The new badges count per store page: two items on one page and one on the other.
        Assert.Contains("text labelNew: 2\ntext labelNew: 1\n", store);
        play.Run("mouse 480 540", "click");
        Assert.True(CityInterface.instance.House1Store.New.gameObject.activeSelf);
        Assert.False(CityInterface.instance.GetStoreCard("house02").Locked);
        Assert.True(CityInterface.instance.GetStoreCard("house03").Locked);
    }

    [Fact]
    public void A_task_item_leads_to_its_tool_and_the_completed_task_pays_its_reward_when_claimed()
    {
        using var play = City();
        Main.main.player.SaveData.Coin = 500;
        Main.main.player.SaveData.XP = 1;
        // IntroDialog is stored in this list after the introduction; dialogtasks is added the same
        // way here before the tasks are opened.
        Main.main.player.SaveData.CityDialogs.Dialogs.Add("dialogtasks");
        var tasks = play.Run("press CityInterface.ShowTasks", "screen");
        Assert.Contains("text labelReward: <sprite name=coin> x 100", tasks);
        Assert.Contains("text labelTask1Qtde: 0/1\n", tasks);
        Assert.Contains("text labelTask1Qtde: 0/6\n", tasks);
        // The clicks at 800, 500 on the road item close the tasks and open the road tool.
        Assert.Contains("dialogs: \n", play.Run("mouse 800 500", "click", "click", "screen"));
        Assert.True(CityInterface.instance.frameRoads.gameObject.activeSelf);
        // Six cells from (10,2) to (10,7) complete the road item. The clicks at 400, 500 on the
        // house item then open the store at the page that holds it.
        play.Run("mouse 200 700", "click", At(10, 2), "hold Mouse0", At(10, 3), At(10, 4), At(10, 5), At(10, 6), At(10, 7), "release Mouse0",
            "press frameRoads.ConfirmBuy", "press CityInterface.ShowTasks", "mouse 400 500", "click", "click");
        var store = CityInterface.instance.CityStore;
        Assert.Equal(new[] { false, true, false, false }, store.Categories.Select(page => page.gameObject.activeSelf));
        // Reached from a task, the store shows Back and hides Close.
        Assert.Equal((true, false), (store.btBack.gameObject.activeSelf, store.btClose.gameObject.activeSelf));
        play.Run("press CityCardBuy#Card_house01.Buy", "press frameBuyItem.Buy", "wait 0.5");
        // 500 less 60 for six roads and 100 for the Cottage leaves 340.
        Assert.Equal(340, Main.main.player.SaveData.Coin);
        var task = Main.main.player.SaveData.Tasks[0];
        Assert.True(task.Completed);

        play.Run("press CityInterface.ShowTasks");
        var card = Object.FindObjectOfType<CityTask>();
        Assert.True(card.TaskCompleted.gameObject.activeSelf);
        play.Run("press CityTask.Claim", "wait 0.3");
        // The reward is paid after a delay: still 340 at 0.3 seconds, 440 by 0.5 seconds.
        Assert.Equal(340, Main.main.player.SaveData.Coin);
        play.Run("wait 0.2");
        Assert.Equal(440, Main.main.player.SaveData.Coin);
        Assert.True(task.Claimed);
        Assert.Contains("\"Claimed\":true", play.Save);
        play.Run("wait 0.5");
        // The claimed card hides itself after a further half second, and the empty-list notice
        // shows.
        Assert.False(card.gameObject.activeSelf);
        Assert.True(CityInterface.instance.CityTasks.NoTasks.gameObject.activeSelf);
        Assert.DoesNotContain("text labelXPLevel", play.Run("key Escape", "screen"));
    }

    [Fact]
    public void Play_saves_the_city_and_lists_the_levels_whose_unlocked_ones_start_and_locked_ones_do_not()
    {
        // Levels up to 5 are unlocked, 3 is the current one, and level 2 is played with two stars.
        using var play = City(save =>
        {
            (save.UnlockedLevel, save.Level) = (5, 3);
            save.LevelInfo(2).Played = true;
            save.LevelInfo(2).Stars = 2;
        });
        // The save holds 21 grid cells after the introduction. Pressing Play writes the whole grid
        // of 144 cells.
        Assert.Equal(21, Main.main.player.SaveData.Cities[0].GridCells.Count);
        Assert.Contains("dialogs: formCityLevels\n", play.Run("press CityInterface.Play", "wait 0.3", "screen"));
        Assert.Equal(144, Main.main.player.SaveData.Cities[0].GridCells.Count);
        var levels = CityInterface.instance.FormCityLevels;
        Assert.Equal(130, levels.LevelsGroup.childCount);
        Assert.Equal(3, levels.ButtonToShow.Level);
        var second = levels.LevelsGroup.GetChild(1).GetComponent<LevelButton>();
        // Level 2's button shows two stars and the base, and hides the third star.
        Assert.Equal((true, true, false, true), (second.Star1.gameObject.activeSelf, second.Star2.gameObject.activeSelf, second.Star3.gameObject.activeSelf, second.StarBase.gameObject.activeSelf));
        Assert.Contains("text LabelLevel: Level 2 - Casual", play.Run("press LevelButton#Level2.ShowInfo", "screen"));
        Assert.True(levels.LevelButtonInfo.Info.gameObject.activeSelf);
        play.Run("press LevelButton#Level6.ShowInfo");
        Assert.True(levels.LevelButtonInfo.Locked.gameObject.activeSelf);
        // Level 6 is above the unlocked 5, so Play keeps the city scene and the current level
        // stays 3.
        play.Run("press LevelButton#Level6.HideInfo", "press LevelButton#Level6.Play", "wait 1");
        Assert.Contains("scene: city", play.Run("screen"));
        Assert.Equal(3, Main.main.player.SaveData.Level);
        // Level 4 is unlocked, so it starts and becomes the current level.
        Assert.Contains("scene: level", play.Run("press LevelButton#Level4.Play", "wait 1", "screen"));
        Assert.Equal(4, Main.main.player.SaveData.Level);
    }

    [Fact]
    public void The_demo_ends_Play_once_a_level_above_15_is_unlocked()
    {
        // With a level above 15 unlocked, Play opens the demo-ended dialog and does not save the
        // grid, which stays at 21 cells.
        using var play = City(save => save.UnlockedLevel = 16);
        var ended = play.Run("press CityInterface.Play", "screen");
        Assert.Contains("dialogs: formDemoEnded\n", ended);
        Assert.Equal(21, Main.main.player.SaveData.Cities[0].GridCells.Count);
        var link = play.Run("key Return", "screen");
        Assert.Contains("http://www.studio.example", link);
        Assert.Contains("dialogs: \n", link);
        Main.main.player.SaveData.UnlockedLevel = 15;
        Assert.Contains("dialogs: formCityLevels\n", play.Run("press CityInterface.Play", "screen"));
    }

    [Fact]
    public void A_building_goes_only_where_it_fits_and_a_placed_one_is_moved_flipped_bought_again_and_removed()
    {
        using var play = City(save => (save.Coin, save.XP) = (500, 2));
        var grid = CityInterface.instance.CityGrid;
        play.Run("press CityInterface.Store", "mouse 480 540", "click", "press CityCardBuy#Card_house01.Buy");
        var bought = grid.SelectedCityItem;
        var start = bought.GridSnap.GridCell;
        var buy = CityInterface.instance.frameBuyItem.btBuyItem.GetComponent<UnityEngine.UI.Button>();
        // While dragged over (9,9), where the Cottage does not fit, Buy is disabled. Released
        // there, the building returns to its start cell and Buy is enabled again.
        play.Run(At(start.Info.Col, start.Info.Row), "hold Mouse0", At(9, 9));
        Assert.False(buy.interactable);
        play.Run("release Mouse0");
        Assert.Same(start, bought.GridSnap.GridCell);
        Assert.True(buy.interactable);
        play.Run("press frameBuyItem.Cancel", "wait 0.1");
        // Cancel destroys the unbought building; a destroyed Unity object compares as false.
        // Nothing is counted or charged.
        Assert.False(bought);
        Assert.Equal(0, CityInterface.instance.House1Store.TotalThisItem);
        Assert.Equal(500, Main.main.player.SaveData.Coin);

        var house = grid.GetCell(6, 6).BoughtCityItem;
        Assert.Contains("text labelItemName: Townhouse", play.Run(At(6, 6), "click", "screen"));
        Assert.Same(house, grid.SelectedCityItem);
        play.Run(At(6, 6), "hold Mouse0", At(4, 3), At(3, 2));
        // During the drag the camera targets the cell under the pointer.
        Assert.Same(grid.GetCell(3, 2), grid.CameraZoom.CTileToPointTo);
        play.Run("release Mouse0", At(3, 2), "hold Mouse0", At(4, 4), "release Mouse0");
        // The house ends anchored at (3,2), as the save shows, and fills (4,3); its old cell (6,6)
        // is empty.
        Assert.Same(house, grid.GetCell(4, 3).BoughtCityItem);
        Assert.True(grid.GetCell(6, 6).IsEmpty);
        play.Run("press frameEditItem.Flip", "press frameEditItem.Close", "wait 0.3");
        Assert.False(CityInterface.instance.frameEditItem.gameObject.activeSelf);
        Assert.Contains("{\"Col\":3,\"Row\":2,\"BuildItemFlipped\":true,\"RoadType\":\"\",\"RoadSpriteName\":\"\",\"BuiltItem\":\"house02\"}", play.Save);

        // Another one is bought only with the XP that unlocks it (house02: 2).
        var xp = Main.main.player.SaveData.XP;
        // 1 XP is below house02's unlock level of 2, so BuyAnother is hidden or disabled and the
        // selection is unchanged; the XP is then restored.
        Main.main.player.SaveData.XP = 1;
        Assert.Contains("Hidden or disabled: frameEditItem.BuyAnother", play.Run(At(3, 2), "click", "press frameEditItem.BuyAnother"));
        Assert.Same(house, grid.SelectedCityItem);
        Main.main.player.SaveData.XP = xp;
        play.Run("wait 0.1", "press frameEditItem.BuyAnother");
        Assert.NotSame(house, grid.SelectedCityItem);
        // The new copy is placed next to (3,2), or else in column 1.
        Assert.True(grid.SelectedCityItem.GridSnap.GridCell.IsNeighbourOf(grid.GetCell(3, 2)) || grid.SelectedCityItem.GridSnap.GridCell.Info.Col == 1);
        play.Run("press frameBuyItem.Cancel", At(3, 2), "click", "press frameEditItem.RemoveFromCity", "wait 0.3");
        Assert.False(house);
        Assert.True(grid.GetCell(3, 2).IsEmpty);
        Assert.Equal(0, CityInterface.instance.GetStoreCard("house02").TotalThisItem);
        // The removed building's cell stays in the save with an empty BuiltItem.
        Assert.Contains("{\"Col\":3,\"Row\":2,\"BuildItemFlipped\":true,\"RoadType\":\"\",\"RoadSpriteName\":\"\",\"BuiltItem\":\"\"}", play.Save);
    }

    // A flipped shop's walls stay as they were built, so a cell of it lies outside them.
    [Fact]
    public void A_click_on_a_cell_with_no_building_under_the_pointer_lets_the_selected_one_go()
    {
        using var play = City(save => (save.Coin, save.XP) = (500, 3));
        var grid = CityInterface.instance.CityGrid;
        play.Run("press CityInterface.Store", "mouse 960 540", "click", "press CityCardBuy#Card_shop01.Buy");
        var shop = grid.SelectedCityItem;
        // The shop is placed at (2,2), flipped and bought; the click at (3,2) then selects it.
        play.Run(At(shop.GridSnap.GridCell.Info.Col, shop.GridSnap.GridCell.Info.Row), "hold Mouse0", At(2, 3), At(2, 2), "release Mouse0",
            "press frameBuyItem.Flip", "press frameBuyItem.Buy", "wait 2", At(3, 2), "click");
        Assert.Same(shop, grid.SelectedCityItem);
        Assert.Same(shop, grid.GetCell(4, 2).BoughtCityItem);
        // The point 100, 76 into cell (4,2) is in a cell the shop owns but outside its unflipped
        // walls. A click there selects nothing, without an exception.
        Assert.DoesNotContain("Exception", play.Run(At(4, 2, 100, 76), "click"));
        Assert.Null(grid.SelectedCityItem);
    }

    [Fact]
    public void A_building_let_go_over_a_button_stays_where_it_was_dropped()
    {
        using var play = City();
        var grid = CityInterface.instance.CityGrid;
        var house = grid.GetCell(6, 6).BoughtCityItem;
        // 1820, 100 is the tasks button.
        play.Run(At(6, 6), "click", At(6, 6), "hold Mouse0", At(4, 3), At(3, 2), "mouse 1820 100", "release Mouse0", At(2, 2), "wait 0.2", At(9, 2), "wait 0.2");
        Assert.Same(grid.GetCell(2, 2), house.GridSnap.GridCell);
        Assert.Same(house, grid.GetCell(2, 2).BoughtCityItem);
    }

    [Fact]
    public void The_camera_pans_and_zooms_within_its_range_which_F1_widens_in_a_development_player_where_U_gives_200_XP()
    {
        Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", "1");
        try
        {
            using var play = City();
            var zoom = CityInterface.instance.CityGrid.CameraZoom;
            var camera = CityInterface.instance.CityGrid.CityGridCamera;
            var pivot = zoom.ISOCamObject.transform.position;
            // Dragging the view 100 pixels to the right moves the camera pivot more than 100 units
            // to the left.
            play.Run("mouse 100 1000", "hold Mouse0", "mouse 150 1000", "mouse 200 1000", "release Mouse0");
            Assert.True(zoom.ISOCamObject.transform.position.x < pivot.x - 100);
            play.Run("press CameraZoom.ZoomPlus", "wait 0.1");
            // ZoomPlus steps the size from 768 to 738, a step of 30.
            Assert.Equal(738, camera.orthographicSize);
            play.Run("press CameraZoom.CameraZoomControl 0", "press CameraZoom.ZoomPlus", "wait 0.1");
            // With the slider at 0, ZoomPlus stays at the minimum 384. With the slider at 1,
            // ZoomMinus stays at the maximum 1536.
            Assert.Equal((384f, 0f), (camera.orthographicSize, zoom.ZoomScroll.value));
            play.Run("press CameraZoom.CameraZoomControl 1", "press CameraZoom.ZoomMinus", "wait 0.1");
            Assert.Equal((1536f, 1f), (camera.orthographicSize, zoom.ZoomScroll.value));
            play.Run("key F1", "press CameraZoom.ZoomMinus", "wait 0.1");
            // F1 raises the limit, so ZoomMinus now reaches 1566, which is 1536 plus 30.
            Assert.Equal(1566, camera.orthographicSize);

            play.Run("press CityInterface.Options", "press interfaceOptions.SetMouseWheel False", "press interfaceOptions.Ok", "wheel 0.1", "wait 0.5");
            // With the mouse wheel turned off in the options, the wheel leaves the size unchanged;
            // turned back on, the wheel zooms in.
            Assert.Equal(1566, camera.orthographicSize);
            play.Run("press CityInterface.Options", "press interfaceOptions.SetMouseWheel True", "press interfaceOptions.Ok", "wheel 0.1", "wait 0.5");
            Assert.True(camera.orthographicSize < 1565);

            play.Run("key U");
            Assert.Equal(200, Main.main.player.SaveData.XP);
            play.Run("press CityInterface.Play");
            // Play writes the camera's zoom and position into the save.
            var saved = JsonUtility.FromJson<SaveData>(play.Save).playerList[0];
            Assert.Equal((Main.main.player.CameraZoom, Main.main.player.CameraPosition), (saved.CameraZoom, saved.CameraPosition));
            Assert.Equal(camera.orthographicSize, saved.CameraZoom);
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", null);
        }
    }

    [Fact]
    public void The_menu_help_options_and_quit_open_from_the_city_and_Escape_closes_them()
    {
        using var play = City();
        Assert.Contains("dialogs: formCityMenu\n", play.Run("press CityInterface.Menu", "screen"));
        Assert.Contains("dialogs: \n", play.Run("key Escape", "screen"));
        var help = play.Run("press CityInterface.GameHelp", "press formGameHelp.Next", "screen");
        Assert.Contains("dialogs: formGameHelp\n", help);
        var pages = Object.FindObjectOfType<formGameHelp>().Pages;
        Assert.Equal(new[] { false, true, false }, pages.Select(page => page.gameObject.activeSelf));
        // On the first page Prior is hidden, so the second press fails and the first page stays
        // shown.
        Assert.Contains("Hidden or disabled: formGameHelp.Prior", play.Run("press formGameHelp.Prior", "press formGameHelp.Prior"));
        Assert.Equal(new[] { true, false, false }, pages.Select(page => page.gameObject.activeSelf));
        Assert.Contains("dialogs: formOptions(Clone)\n", play.Run("key Escape", "press CityInterface.Options", "screen"));
        var quit = play.Run("key Escape", "press CityInterface.QuitGame", "screen");
        Assert.Contains("dialogs: formQuitGame(Clone)\n", quit);
        // Opening the quit dialog saves the whole grid of 144 cells.
        Assert.Equal(144, Main.main.player.SaveData.Cities[0].GridCells.Count);
        Assert.Contains("dialogs: \n", play.Run("key Escape", "screen"));
    }
}
