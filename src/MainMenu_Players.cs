/*
 * The main menu's list of saved players, one button each; pressing one makes that player the active
 * one and saves. The panel's own buttons add a player, ask to delete the selected one, or close it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu_Players : MonoBehaviour
{
    public static MainMenu_Players instance;
    public Button PlayerItemPrefab;
    public Transform Content;
    public Dialog formDeletePlayer;
    public int SelectedIndex;

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        UpdatePlayerList();
    }

    public void UpdatePlayerList()
    {
        SelectedIndex = Main.main.SaveData.ActivePlayerIndex;
        for (int i = 0; i < Content.childCount; i++)
        {
            Destroy(Content.GetChild(i).gameObject);
        }
        for (int i = 0; i < Main.main.SaveData.playerList.Count; i++)
        {
            int index = i;
            Button item = Instantiate(PlayerItemPrefab, Content);
            item.GetComponentInChildren<TextMeshProUGUI>().text = Main.main.SaveData.playerList[i].Name;
            item.onClick.AddListener(() => SelectPlayer(index));
        }
    }

    public void SelectPlayer(int index)
    {
        Main.main.SaveData.ActivePlayerIndex = index;
        Main.main.Save();
        UpdatePlayerList();
    }

    public void NewPlayer()
    {
        Dialogs.ShowDialog(MainMenu.instance.formCreatePlayer);
    }

    public void DeletePlayer()
    {
        if (SelectedIndex >= 0)
        {
            Dialogs.ShowDialog(formDeletePlayer);
        }
    }
}
