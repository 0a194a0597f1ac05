/*
 * Flags raised by Main when Escape or Enter is pressed and no open dialog's button takes the key.
 */
public static class ReturnEscapeEvent
{
    public static bool EscapePressed;
    public static bool OkPressed;
}
