/*
 * Popup with a level's details for the current game mode: moves, time, rewards and a title that
 * includes the mode name. It then shows exactly one of three panels. Info appears when the level
 * is unlocked, played and starred in that mode. InfoPlayGameMode appears when the level is
 * unlocked and played but has no stars in that mode. InfoPlay appears otherwise, and the lock is
 * shown for locked levels.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class LevelButtonInfo : MonoBehaviour
{
    public LevelInfo LevelInfo;
    public RectTransform Locked;
    public RectTransform Info;
    public RectTransform InfoPlay;
    public RectTransform InfoPlayGameMode;
    public TextMeshProUGUI LabelLevel;
    public TextMeshProUGUI LabelMoves;
    public TextMeshProUGUI LabelTime;
    public TextMeshProUGUI LabelRewards;

    public void Show(LevelInfo levelinfo)
    {
        gameObject.SetActive(true);
        LevelInfo = levelinfo;
        switch (Main.main.player.SaveData.GameMode)
        {
            case GameMode.Casual:
                LabelMoves.text = $"{levelinfo.Movements}";
                // The time is rounded to whole seconds before formatting, and a null result
                // becomes an empty label.
                LabelTime.text = GameUtils.SecondsToTimeTextWithOutLabels(Mathf.RoundToInt(levelinfo.Time)) ?? "";
                // The "Global/level" translation is a format string that receives the level
                // number, followed by " - " and the mode's name.
                LabelLevel.text = $"{string.Format(LocalizationManager.GetTermTranslation("Global/level"), LevelInfo.Level) + " - " + LocalizationManager.GetTermTranslation("Global/casual")}";
                // TextMeshPro rich text lists coins first with sprite 1, then gems tinted light
                // blue with sprite 0.
                LabelRewards.text = $"{levelinfo.Coins} <sprite=1>    <#C1E8F8>{levelinfo.Gems} <sprite=0>";
                break;
            case GameMode.Advanced:
                LabelMoves.text = $"{levelinfo.MovementsAdvanced}";
                LabelTime.text = GameUtils.SecondsToTimeTextWithOutLabels(Mathf.RoundToInt(levelinfo.TimeAdvanced)) ?? "";
                LabelLevel.text = $"{string.Format(LocalizationManager.GetTermTranslation("Global/level"), LevelInfo.Level) + " - " + LocalizationManager.GetTermTranslation("Global/advanced")}";
                LabelRewards.text = $"{levelinfo.CoinsAdvanced} <sprite=1>    <#C1E8F8>{levelinfo.GemsAdvanced} <sprite=0>";
                break;
            case GameMode.Expert:
                LabelMoves.text = $"{levelinfo.MovementsExpert}";
                LabelTime.text = GameUtils.SecondsToTimeTextWithOutLabels(Mathf.RoundToInt(levelinfo.TimeExpert)) ?? "";
                LabelLevel.text = $"{string.Format(LocalizationManager.GetTermTranslation("Global/level"), LevelInfo.Level)}";
                LabelLevel.text = $"{string.Format(LocalizationManager.GetTermTranslation("Global/level"), LevelInfo.Level) + " - " + LocalizationManager.GetTermTranslation("Global/expert")}";
                LabelRewards.text = $"{levelinfo.CoinsExpert} <sprite=1>    <#C1E8F8>{levelinfo.GemsExpert} <sprite=0>";
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }


        // A level counts as locked when its number is greater than the unlocked level. For
        // example, with UnlockedLevel 5, level 6 is locked.
        Locked.gameObject.SetActive(Main.main.player.SaveData.UnlockedLevel < LevelInfo.Level);
        switch (Main.main.player.SaveData.GameMode)
        {
            case GameMode.Casual:
                // Both flags require an unlocked, played level, and they split on whether this
                // mode has any stars, so they are never both on.
                Info.gameObject.SetActive(!Locked.gameObject.activeSelf && LevelInfo.Played && levelinfo.Stars > 0);
                InfoPlayGameMode.gameObject.SetActive(!Locked.gameObject.activeSelf && LevelInfo.Played && levelinfo.Stars == 0);
                break;
            case GameMode.Advanced:
                Info.gameObject.SetActive(!Locked.gameObject.activeSelf && LevelInfo.Played && levelinfo.StarsAdvanced > 0);
                InfoPlayGameMode.gameObject.SetActive(!Locked.gameObject.activeSelf && LevelInfo.Played && levelinfo.StarsAdvanced == 0);
                break;
            case GameMode.Expert:
                Info.gameObject.SetActive(!Locked.gameObject.activeSelf && LevelInfo.Played && levelinfo.StarsExpert > 0);
                InfoPlayGameMode.gameObject.SetActive(!Locked.gameObject.activeSelf && LevelInfo.Played && levelinfo.StarsExpert == 0);
                break;
        }
        // InfoPlay is the fallback shown when neither other panel is, which includes locked and
        // unplayed levels.
        InfoPlay.gameObject.SetActive(!Info.gameObject.activeSelf && !InfoPlayGameMode.gameObject.activeSelf);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
