/*
 * The kind of piece in a board cell, saved by number in level files. The order matters: every
 * kind from BombPowerUp on is a booster (HelpBonusPowerUp), and the kinds from BombPowerUp to
 * DynamitePowerUp, plus AllOfAKind, are the power-ups (TokenInfo.IsPowerUp). NoToken is the
 * "use the piece's own kind" default of Token.ExplodePowerUp.
 */
public enum TipoToken
{
    None,
    NoToken,
    Token,
    Brick,
    RollingRock,
    Sign,
    Cone,
    SnowFlake,
    Earth,
    EarthGem,
    BeltBomb,
    BeltTNT,
    building_window,
    building_nowindow,
    broke_window0,
    broke_window1,
    broke_window2,
    BombPowerUp,
    Bomb,
    FireCrack,
    Dynamite,
    DynamitePowerUp,
    AllOfAKind
}
