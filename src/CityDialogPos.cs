/*
 * The side of the city dialog a speaker prefers to appear on.
 */
public enum CityDialogPos
{
    Left,
    Right
}
