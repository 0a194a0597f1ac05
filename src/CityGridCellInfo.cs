/*
 * Serializable per-cell record saved with the city: 1-based grid position, road type and sprite,
 * and the built item's name and flip.
 */
using UnityEngine;

[System.Serializable]
public class CityGridCellInfo
{
    public int Col = 0;
    public int Row = 0;

    //roads
    public bool BuildItemFlipped = false;
    public bool HaveRoad()
    {
        return RoadType != "";
    }
    public string RoadType = "";
    public string RoadSpriteName = "";
    //store the build item name to build
    public string BuiltItem = "";
}
