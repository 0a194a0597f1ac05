/*
 * The mood of a character's line in a dialog script. Set only in data, so no value is named in
 * code.
 */
public enum CharHumor
{
}
