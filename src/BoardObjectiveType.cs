/*
 * Which of the board's objectives a level editor counter edits.
 */
public enum BoardObjectiveType
{
    Box,
    RollingRock,
    Chain,
    Rock,
    Smoke,
    Ice,
    GoldNugget,
    SpecialToken,
    SpecialToken2,
    Token1,
    Token2,
    Token3,
    Token4,
    Token5,
    SnowFlake
}
