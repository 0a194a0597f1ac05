/*
 * The difficulty the player picked, saved per player; Casual is the default. Normal is Casual's
 * other name, the one that the board's limits, smoke and mode bonus test for.
 */
public enum GameMode
{
    Casual,
    Normal = Casual,
    Advanced,
    Expert
}
