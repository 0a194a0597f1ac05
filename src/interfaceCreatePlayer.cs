/*
 * Dialog for creating a new player profile. When it opens, it clears the name field and focuses
 * it. NewPlayerOk rejects an empty or already-used name through the error form. Otherwise it adds
 * the player, makes them active, hides the players list, opens the game-mode dialog and saves.
 * Cancel is available only when at least one player already exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;

public class interfaceCreatePlayer : MonoBehaviour {

	// Use this for initialization
	void Start () {
        
    }

    public Button btCancel;
    public TMP_InputField edName;
    public int PosYMobile;

    public void NewPlayerOk()
    {
        if (edName.text == "")
        {
            MainMenu.instance.formError.Show(LocalizationManager.GetTranslation("Global/playernameblank"));

            return;
        }

        // Names already reported by TemPlayer are shown back inside the localized message, with
        // colour and font markup added.
        if (Main.main.SaveData.TemPlayer(edName.text))
        {
            MainMenu.instance.formError.Show(string.Format(LocalizationManager.GetTranslation("Global/alreadyexists"), GameUtils.FontColor(edName.text, GameUtils.TitleColor, GameUtils.FontPoetsenOneWhiteBorder)));

            return;
        }

        Main.main.SaveData.playerList.Add(new Player(edName.text));
        // The new player is appended last, so its index is Count − 1.
        Main.main.SaveData.ActivePlayerIndex = Main.main.SaveData.playerList.Count - 1;
        // The players form is taken off the modal list and hidden directly, not closed through
        // Dialogs.CloseDialog.
        Dialogs.Modals.Remove(MainMenu.instance.formPlayers.GetComponent<Dialog>());
        MainMenu.instance.formPlayers.gameObject.SetActive(false);

        Dialogs.CloseDialog(GetComponent<Dialog>());
        Dialogs.ShowDialog(Main.main.formGameMode, 0.0f, ShowDialogEffect.Fade, null);
        Main.main.Save();        
    }

    void OnEnable()
    {
        // When there are no players yet, cancelling is not allowed, so the only way out is to
        // create one.
        btCancel.interactable = (Main.main.SaveData.playerList.Count > 0);

        edName.text = "";
        ShowKeyboard();

        // On non-mobile platforms the field is focused a second time after 0.5 s, in addition to
        // the immediate call above.
        if (!Application.isMobilePlatform)
        {
            Invoke("ShowKeyboard", 0.5f);
        }

        
    }

    public void OnDisable()
    {
        LocalizationManager.LocalizeAll();
    }

    public void ShowKeyboard()
    {
        edName.Select();
        edName.ActivateInputField();
    }




    public void CloseNewPlayer()
    {
        Dialogs.CloseDialog(GetComponent<Dialog>());        
    }

    public bool PosicaoMobile;

    public void Update()
    {
        PosicaoMobile = false;
        transform.DOLocalMoveY(0, 0.5f);

    }
}
