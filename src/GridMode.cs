/*
 * What a click on the city grid does now: nothing special, placing a bought building, or laying
 * or removing roads and water.
 */
public enum GridMode
{
    None,
    Default,
    Normal,
    BuyingStoreItem,
    CreatingRoad,
    CreatingWater,
    RemovingRoad
}
