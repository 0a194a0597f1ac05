/*
 * Which way the hint arrow points to show a valid move.
 */
public enum HintArrowDirection
{
    Left,
    Right,
    Up,
    Down
}
