/*
 * Which of the player's counters an animated label follows.
 */
public enum AnimatedValueType
{
    Gem,
    Coin,
    XP
}
