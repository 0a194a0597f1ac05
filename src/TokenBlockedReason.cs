/*
 * Why a piece is blocked from sliding, selection, falling and being killed: None leaves it free,
 * the others name the effect or death that holds it.
 */
public enum TokenBlockedReason
{
    None,
    Kill,
    KillMatch,
    FadeOut,
    Freeze,
    PowerUp,
    BonusPowerUp,
    SnowFlakeExplode
}
