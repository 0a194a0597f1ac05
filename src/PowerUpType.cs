/*
 * The power-ups the player buys and drags onto the board, saved per player.
 */
public enum PowerUpType
{
    Breaker,
    Shuffle,
    AllOfaKind
}
