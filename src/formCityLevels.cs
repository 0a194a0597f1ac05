/*
 * Builds the level list and, when shown, scrolls it so that the button for the save's current
 * level comes into view.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

public class formCityLevels : MonoBehaviour
{
    public LevelButtonInfo LevelButtonInfo;
    public GameObject LevelButtonPrefab;
    public RectTransform LevelsGroup;
    public LevelButton ButtonToShow;
    public RuntimeAnimatorController ButtonGreen;
    public RuntimeAnimatorController ButtonBlue;

    public void CreateLevelButtons()
    {
        // Creates buttons for levels 1 through 130 inclusive, and each one reads its state from
        // the save data in SetLevel.
        for (int i = 1; i <= 130; i++)
        {
            Instantiate(LevelButtonPrefab, LevelsGroup).GetComponent<LevelButton>().SetLevel(i);
        }
    }

    void OnEnable()
    {
        foreach (var lvlbtn in transform.GetComponentsInChildren<LevelButton>())
        {
            if (lvlbtn.Level == Main.main.player.SaveData.Level)
                ButtonToShow = lvlbtn;
        }

        // The scroll waits 0.2 s so the layout can settle before the current button's snap
        // position is computed. Only the list's y position changes.
        GameUtils.DelayedEvent(Main.main, 0.2f, () => { LevelsGroup.localPosition = new Vector3(LevelsGroup.localPosition.x, GameUtils.GetSnapToPositionToBringChildIntoView(GetComponentInChildren<ScrollRectEx>(), ButtonToShow.GetComponent<RectTransform>(), true).y); });
    }

    public void Play()
    {
        LoadingScreen.LoadLevel("level");
    }
}
