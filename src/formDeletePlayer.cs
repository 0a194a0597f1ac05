/*
 * Confirms or cancels removal of the player selected in the main menu list, refreshing that list
 * after a deletion.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class formDeletePlayer : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void DeletePlayerOk()
    {
        Main.main.SaveData.playerList.RemoveAt(MainMenu_Players.instance.SelectedIndex);
        // Selects the last remaining player; with none left, the index becomes -1.
        Main.main.SaveData.ActivePlayerIndex = Main.main.SaveData.playerList.Count - 1;
        MainMenu_Players.instance.UpdatePlayerList();
        Dialogs.CloseDialog(GetComponent<Dialog>());
    }

    public void DeletePlayerCancel()
    {
        Dialogs.CloseDialog(GetComponent<Dialog>());
    }
}
