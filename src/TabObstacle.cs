/*
 * What holds a piece in its cell, saved by number in level files: nothing, smoke, ice or a bar.
 */
public enum TabObstacle
{
    None,
    Smoke,
    Ice,
    Bar
}
