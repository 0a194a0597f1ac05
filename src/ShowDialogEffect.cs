/*
 * How a dialog appears when it is shown.
 */
public enum ShowDialogEffect
{
    Fade
}
