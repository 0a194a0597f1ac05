/*
 * Buttons of the quit dialog: one ends the current process at once, the other closes the dialog.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Diagnostics;

public class formQuitGame : MonoBehaviour {


    public void QuitGame()
    {
        Process curr = Process.GetCurrentProcess();
        curr.Kill();

    }

    public void CloseQuitGame()
    {
        Dialogs.CloseDialog(GetComponent<Dialog>());
    }
}
