/*
 * The kind of goal a level objective panel shows; a completed Objetive pays its coin bonus.
 */
public enum ObjectiveType
{
    Objetive
}
