/*
 * One entry in the level list. It shows the level number, a lock when the level is beyond the
 * save's unlocked level, and up to three stars for the current game mode. Play stores the level in
 * the save and loads the level scene, and ShowInfo and HideInfo drive the shared info popup.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{
    [Header("Editor")]
    public TextMeshProUGUI LabelLevel;
    public Image Locked;
    public RectTransform StarBase;
    public RectTransform Star1;
    public RectTransform Star2;
    public RectTransform Star3;
    public Animator AnimatorController;
    [Header("Config")]
    public int Level;
    public LevelInfo LevelInfo;

    public void Play()
    {
        // A locked button does nothing, because the lock icon's active state doubles as the lock
        // flag.
        if (Locked.gameObject.activeSelf) return;
        Main.main.player.SaveData.Level = Level;
        LoadingScreen.LoadLevel("level");
    }

    public void ShowInfo()
    {
        CityInterface.instance.FormCityLevels.LevelButtonInfo.Show(LevelInfo);
        // Puts the popup 150 units to the right of and 100 below the button.
        CityInterface.instance.FormCityLevels.LevelButtonInfo.transform.position = GameUtils.Translate(transform.position, 150, -100, 0);
    }

    public void HideInfo()
    {
        CityInterface.instance.FormCityLevels.LevelButtonInfo.Hide();
    }

    public void SetLevel(int level)
    {
        Level = level;
        LevelInfo = Main.main.player.SaveData.LevelInfo(Level);
        LabelLevel.text = $"{Level}";
        // For example, with UnlockedLevel 12, level 13 shows the lock and level 12 does not.
        Locked.gameObject.SetActive(Level > Main.main.player.SaveData.UnlockedLevel);
        name = $"Level{level}";
        switch (Main.main.player.SaveData.GameMode)
        {
            case GameMode.Casual:
                Star1.gameObject.SetActive(LevelInfo.Stars >= 1);
                Star2.gameObject.SetActive(LevelInfo.Stars >= 2);
                Star3.gameObject.SetActive(LevelInfo.Stars >= 3);
                // The star base shows only for unlocked, played levels with at least one star in
                // the active mode. An unknown mode throws.
                StarBase.gameObject.SetActive(!Locked.gameObject.activeSelf && LevelInfo.Played && LevelInfo.Stars > 0);
                break;
            case GameMode.Advanced:
                Star1.gameObject.SetActive(LevelInfo.StarsAdvanced >= 1);
                Star2.gameObject.SetActive(LevelInfo.StarsAdvanced >= 2);
                Star3.gameObject.SetActive(LevelInfo.StarsAdvanced >= 3);
                StarBase.gameObject.SetActive(!Locked.gameObject.activeSelf && LevelInfo.Played && LevelInfo.StarsAdvanced > 0);
                break;
            case GameMode.Expert:
                Star1.gameObject.SetActive(LevelInfo.StarsExpert >= 1);
                Star2.gameObject.SetActive(LevelInfo.StarsExpert >= 2);
                Star3.gameObject.SetActive(LevelInfo.StarsExpert >= 3);
                StarBase.gameObject.SetActive(!Locked.gameObject.activeSelf && LevelInfo.Played && LevelInfo.StarsExpert > 0);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // The level saved as current gets the blue animator, and every other level gets the green
        // one.
        AnimatorController.runtimeAnimatorController = Main.main.player.SaveData.Level == level ? CityInterface.instance.FormCityLevels.ButtonBlue : CityInterface.instance.FormCityLevels.ButtonGreen;
    }
}
