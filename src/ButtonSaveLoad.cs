/*
 * Button handlers for the level slot dialogs. Each closes the topmost modal, then loads or saves
 * the level whose number is this object's name.
 */
using UnityEngine;

public class ButtonSaveLoad: MonoBehaviour
{

    public void LoadLevel() 
    {
        if (Dialogs.Modals.Count > 0) Dialogs.CloseDialog(Dialogs.Modals[Dialogs.Modals.Count - 1]);
        BoardSaveLoad.Load(int.Parse(this.name));
    }

    public void SaveOk() 
    {
		if (Dialogs.Modals.Count > 0) Dialogs.CloseDialog(Dialogs.Modals[Dialogs.Modals.Count - 1]);
        Board.board.Info.Level = int.Parse(this.name);
        BoardEditor.instance.SaveOk();
    }

}
