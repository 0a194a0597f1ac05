/*
 * The difficulty the player picked, saved per player; Casual is the default. Normal is a separate
 * difficulty that the board's limits, smoke and mode bonus test for.
 */
public enum GameMode
{
    Casual,
    Normal,
    Advanced,
    Expert
}
