/*
 * The way a path mover is heading, which picks the sprite and offset of its items.
 */
public enum MoveDirection
{
    Up,
    Down,
    Left,
    Right
}
