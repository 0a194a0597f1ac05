/*
 * The stage of a level's board: shown before play, in play, completed but letting the last moves
 * settle, completed, or left unfinished.
 */
public enum BoardStatus
{
    bsShowing,
    bsPlaying,
    bsCompletedWaitFinish,
    bsCompleted,
    bsNotCompleted
}
