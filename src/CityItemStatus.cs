/*
 * Where a city building is in its handling: resting on the grid, selected, being dragged, or just
 * bought and waiting for the player to confirm its place.
 */
public enum CityItemStatus
{
    OnBoard,
    Selected,
    Moving,
    Buying
}
