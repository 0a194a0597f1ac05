/*
 * Marks the root of a dialog for Dialogs. While it is the top modal, Escape presses its
 * EscapeButton and Enter its OkButton. Close is the close button of a form that has no close
 * handler of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dialog : MonoBehaviour
{
    public Button EscapeButton;
    public Button OkButton;

    public void Close()
    {
        Dialogs.CloseDialog(this);
    }
}
