/*
 * Holds one player's saved progress: mode, currencies, per-level best results, tasks, power-ups,
 * cities and store unlocks. Lookups such as LevelInfo and GetPowerUpSave create and append a
 * default entry when none exists, so reading also grows the lists. LevelInfo keeps separate best
 * results for each game mode. Task progress flows from CheckTask here down to PlayerTask and
 * PlayerTaskItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class PlayerDialog
{
    public List<string> Dialogs = new List<string>();
}

public class LevelInfoSave
{

}

[Serializable]
public class LevelInfo
{
    public int Level;
    public bool Played;
    public bool Completed;
    public int Movements;
    public int MovementsAdvanced;
    public int MovementsExpert;
    public float Time;
    public float TimeAdvanced;
    public float TimeExpert;
    public int Coins;
    public int CoinsAdvanced;
    public int CoinsExpert;
    public int Gems;
    public int GemsAdvanced;
    public int GemsExpert;
    public int Stars;
    public int StarsAdvanced;
    public int StarsExpert;


    public void SetPlayed()
    {
        this.Played = true;
    }

    public void SetStars(int stars, GameMode GameMode)
    {
        // Stars only ever rise in the chosen mode. An equal value is rewritten unchanged, and the
        // other modes' values are left alone.
        switch (GameMode)
        {
            case GameMode.Casual:
                if (stars>=this.Stars)
                {
                    this.Stars = stars;
                }
                break;
            case GameMode.Advanced:
                if (stars>= this.StarsAdvanced)
                {
                    this.StarsAdvanced = stars;
                }
                break;
            case GameMode.Expert:
                if (stars >= this.StarsExpert)
                {
                    this.StarsExpert = stars;
                }
                break;
        }
    }

    /// <summary>
    /// Marks the level completed and keeps the best run per mode: lowest movements and time,
    /// highest stars, coins and gems. A stored value of 0 or less counts as unset. For example,
    /// starting from Movements 0, runs of 25, 30 and 20 leave 25, then 25, then 20. Played is not
    /// touched here.
    /// </summary>
    public void SetCompleted(int stars, int movements, float time, int coins, int gems, GameMode GameMode)
    {
        this.Completed = true;
        switch (GameMode)
        {
            case GameMode.Casual:
                if (movements < this.Movements || this.Movements<=0)
                {
                    this.Movements = movements;
                }
                if (time < this.Time || this.Time<=0)
                {
                    this.Time = time;
                }
                if (stars > this.Stars)
                {
                    this.Stars = stars;
                }
                if (coins > this.Coins)
                {
                    this.Coins = coins;
                }
                if (gems > this.Gems)
                {
                    this.Gems = gems;
                }
                break;
            case GameMode.Advanced:
                if (movements < this.MovementsAdvanced || this.MovementsAdvanced <= 0)
                {
                    this.MovementsAdvanced = movements;
                }
                if (time < this.TimeAdvanced || this.TimeAdvanced <= 0)
                {
                    this.TimeAdvanced = time;
                }
                if (stars > this.StarsAdvanced)
                {
                    this.StarsAdvanced = stars;
                }
                if (coins > this.CoinsAdvanced)
                {
                    this.CoinsAdvanced = coins;
                }
                if (gems > this.GemsAdvanced)
                {
                    this.GemsAdvanced = gems;
                }
                break;
            case GameMode.Expert:
                if (movements < this.MovementsExpert || this.MovementsExpert <= 0)
                {
                    this.MovementsExpert = movements;
                }
                if (time < this.TimeExpert || this.TimeExpert <= 0)
                {
                    this.TimeExpert = time;
                }
                if (stars > this.StarsExpert)
                {
                    this.StarsExpert = stars;
                }
                if (coins > this.CoinsExpert)
                {
                    this.CoinsExpert = coins;
                }
                if (gems > this.GemsExpert)
                {
                    this.GemsExpert = gems;
                }
                break;
        }
    }
}


[Serializable]
public class PlayerSaveData
{
    [Header("Game Mode")]
    public GameType GameType = GameType.StoryMode;
    public GameMode GameMode = GameMode.Casual;
    public float BonusMultiplier = 0f;

    [Header("Save Info")]
    public int UnlockedLevel = 1;
    public int Level = 1;
    public int Gem = 0;
    public int Coin = 0;
    public int XP = 0;
    public int XPToReceive = 0;
    public bool ShowHelp = true;
    public bool ShowHint = true;


    /// <summary>
    /// One-based index into Cities, used by CurrentCitySave and SaveCity.
    /// </summary>
    public int ActiveCity = 1;

    public bool Ending = false;

    public List<PlayerTask> Tasks = new List<PlayerTask>();
    public List<LevelInfo> Levels = new List<LevelInfo>();
    public List<PowerUpSave> PowerUps = new List<PowerUpSave>();
    public List<string> Help = new List<string>();
    public PlayerDialog CityDialogs = new PlayerDialog();
    public List<CityGridSave> Cities = new List<CityGridSave>();
    public List<string> StoreItemUnlocked = new List<string>();
    public List<string> StoreItemUnlockedNew = new List<string>();

    public LevelInfo CurrentLevelInfo()
    {
        return this.LevelInfo(this.Level);
    }
    /// <summary>
    /// Searches linearly by level number. A missing level is created with default values and
    /// appended, so callers always get a non-null entry that is already part of the save.
    /// </summary>
    public LevelInfo LevelInfo(int level)
    {
        foreach (var item in Levels)
        {
            if (item.Level == level)
            {
                return item;
            }
        }
        var LevelInfo = new LevelInfo{Level = level};
        Levels.Add(LevelInfo);
        return LevelInfo;
    }

    public void AddTask(PlayerTask playerTask)
    {
        // Numbers are one-based and follow list order: the third task added gets Number 3.
        playerTask.Number = Tasks.Count + 1;
        this.Tasks.Add(playerTask);
        CityTaskButton.UpdateStatus();
    }

    internal CityGridSave CurrentCitySave()
    {
        // Returns null when no city has been saved yet. An ActiveCity beyond the saved count
        // throws, because it indexes the list directly.
        if (Cities.Count <= 0) return null;
        return Cities[ActiveCity - 1];
    }

    public void SaveCity(CityGridSave cityToSave)
    {
        // When ActiveCity is past the end, the city is appended at the next free slot rather than
        // at ActiveCity - 1. For example, with no cities saved and ActiveCity 3, it lands at index
        // 0.
        if (Cities.Count<ActiveCity)
        {
            Cities.Add(cityToSave);
        }
        else
        {
            Cities[ActiveCity - 1] = cityToSave;
        }
    }

    public void CheckTask(string itemName, int qtde = 1)
    {
        // Completed tasks are skipped, and the first task that accepts the item ends the search,
        // so one call advances at most one task.
        foreach (var task in this.Tasks)
        {
            if (!task.Completed)
            {
                if (task.CheckTask(itemName, qtde))
                {
                    return;
                }
            }
        }
    }

    public PowerUpSave GetPowerUpSave(PowerUpType powerup)
    {
        foreach (var item in this.PowerUps)
        {
            if (item.PowerUpType== powerup)
            {
                return item;
            }
        }

        // A missing power-up type gets a new entry with Locked false and Qtde 0, which is appended
        // to the list.
        var powerUpSave = new PowerUpSave() { PowerUpType = powerup };
        this.PowerUps.Add(powerUpSave);

        return powerUpSave;
    }

    internal int TotalStars()
    {
        // Sums only the Casual-mode Stars of completed levels. Advanced and Expert stars are
        // excluded, and levels that were never completed add nothing.
        return this.Levels.Where(levelInfo => levelInfo.Completed).Sum(levelInfo => levelInfo.Stars);
    }
}
