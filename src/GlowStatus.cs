/*
 * Whether a glow is brightening (Indo, "going") or dimming (Vindo, "coming back").
 */
public enum GlowStatus
{
    Indo,
    Vindo
}
