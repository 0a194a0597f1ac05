/*
 * A saved player: name, camera view, mouse-wheel setting and the PlayerSaveData that holds all
 * progress. It advances levels and gates spending. UseCoins, UseGems and Buy check the balance,
 * start the coin/gem spending effect on success, and show the need-more-coins frame on failure.
 */
using System;
using UnityEngine;

[Serializable]
public class Player
{
    public int Ending = 0;
    public string Name;
    public PlayerSaveData SaveData = new PlayerSaveData();
    public Vector3 CameraPosition = new Vector3(789, 1803, 683);
    public float CameraZoom = 768;
    public bool MouseWheel = true;

    public Player()
    {
    }
    public Player(string _name)
    {
        Name = _name;
    }
    public void NextLevel()
    {
        SaveData.Level++;

        // Levels wrap after 130: from 130 the next level is 1. Since 1 never exceeds
        // UnlockedLevel, the unlock record is kept.
        if (SaveData.Level > 130)
        {
            SaveData.Level = 1;
        }
        
        if (SaveData.Level > SaveData.UnlockedLevel)
        {
            SaveData.UnlockedLevel = SaveData.Level;
        }
    }

    public bool UseCoins(int coins, RectTransform buttonErrorPos, Vector3 transformPosition, bool inCity = false)
    {
        // Only the balance is checked here; this method doesn't change SaveData.Coin. It starts
        // the CoinGemUse effect at transformPosition, using the city variant when inCity is true.
        if (SaveData.Coin >= coins)
        {
            if (inCity)
            {
                CoinGemUse.SpawnInCity(coins, 0, transformPosition);
            }
            else
            {
                CoinGemUse.Spawn(coins, 0, transformPosition);
            }
            return true;
        }

        // On a shortfall, the need-more frame appears at the button's world position showing the
        // requested amount.
        Main.main.frameNeedMoreCoins.Show(coins, 0, buttonErrorPos.transform.position);
        return false;
    }

    public bool UseGems(int gems, RectTransform buttonErrorPos, Vector3 transformPosition, bool inCity = false)
    {
        if (SaveData.Gem >= gems)
        {            
            if (inCity)
            {
                CoinGemUse.SpawnInCity(0, gems, transformPosition);
            }
            else
            {
                CoinGemUse.Spawn(0, gems, transformPosition);
            }
            return true;
        }

        Main.main.frameNeedMoreCoins.Show(0, gems, buttonErrorPos.transform.position);
        return false;
    }


    public bool Buy(RectTransform buttonErrorPos, Vector3 transformPosition, int coins, int gems, bool inCity = false)
    {
        // Coins take precedence: a price with both coins and gems only charges coins, and a price
        // of 0 coins and 0 gems is always accepted.
        if (coins > 0)
        {
            return UseCoins(coins, buttonErrorPos, transformPosition, inCity);
        }

        if (gems > 0)
        {
            return UseGems(gems, buttonErrorPos, transformPosition, inCity);
        }

        return true;
    }
}
