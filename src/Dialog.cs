/*
 * Marks the root of a dialog for Dialogs. While it is the top modal, Escape presses its
 * EscapeButton and Enter its OkButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dialog : MonoBehaviour
{
    public Button EscapeButton;
    public Button OkButton;
}
