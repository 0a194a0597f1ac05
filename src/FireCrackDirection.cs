/*
 * The way a firecracker rocket flies from its cell.
 */
public enum FireCrackDirection
{
    Up,
    Down,
    Left,
    Right
}
