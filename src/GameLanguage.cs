/*
 * The language a build is set to in its config; AutoDetect follows the system language.
 */
public enum GameLanguage
{
    AutoDetect,
    English,
    French,
    German,
    Spanish,
    Dutch,
    Italian,
    Portuguese
}
