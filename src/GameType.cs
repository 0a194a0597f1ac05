/*
 * How levels are played, saved per player: the story, with no limit, against the clock, or with
 * limited moves.
 */
public enum GameType
{
    StoryMode,
    Relaxed,
    Timed,
    MovesLimited
}
