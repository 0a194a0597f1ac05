/*
 * The build's settings, held by Main's inspector field: which publisher the build is for, its
 * version and date, its language and the flags for the level editor, demo, full game, level logs,
 * cheats and an external translation file.
 */
using System;

[Serializable]
public class GameConfig
{
    public Publisher Publisher;
    public GameVersion GameVersion = new GameVersion();
    public GameDate VersionDate = new GameDate(DateTime.MinValue);
    public GameLanguage GameLanguage;
    public bool FullGame;
    public bool Demo;
    public bool LevelEditor;
    public bool CheatMode;
    public bool LogLevelsInfo;
    public bool ExternalTranslation;
}
