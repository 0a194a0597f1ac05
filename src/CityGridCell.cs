/*
 * Holds one cell of the city grid: in Awake it looks up its eight neighbours through
 * CityGrid.GetCell and groups them into the lists that the road auto-tiling in CityGridCellRoads
 * reads. Mouse enter, down and exit events are passed to CityGrid, which keeps the hovered and
 * selected cells, and Update redraws the focus marker from that state every frame. Load reapplies
 * the saved road sprite and places the saved building again. The buy flow edits roads through
 * CityGridCellRoads, then calls either CancelBuy to restore them or ConfirmBuy to keep them.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using DigitalOpus.MB.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

[System.Serializable]
public class CityGridCell : MonoBehaviour
{

    /// <summary>
    /// Column is x and row is y; the vector is built from Info each time it is read.
    /// </summary>
    public Vector2 GridPosition
    {
        get
        {
            return new Vector2(Info.Col, Info.Row);
        }
    }

    [Header("Editor")]
    public CityGrid CityGrid;

    /// <summary>
    /// BaseSprite shows the checkerboard tile, GridSprite shows the road or water piece chosen by
    /// CityGridCellRoads, and Focus is the selection marker switched on and off in UpdateGrid.
    /// </summary>
    public SpriteRenderer BaseSprite, GridSprite, Focus;
    /// <summary>
    /// While this object is active the cell counts as occupied in IsEmpty, and UpdateRoadSprite
    /// hides a plain checker base so the water shows through.
    /// </summary>
    public GameObject WaterBase;

    [Header("Neighbors")]
    CityGridCell topLeftObject;
    public CityGridCell topRightObject, topObject, bottomObject, leftObject, rightObject, bottomLeftObject, bottomRightObject;
    /// <summary>
    /// Built once in Awake and read by CityGridCellRoads; each list's order matches the test
    /// pattern noted beside it in Awake.
    /// </summary>
    public List<CityGridCell> allNeighbords;
    public List<CityGridCell> allNeighbordsNoDiagonal;
    public List<CityGridCell> allNeighbordsDiagonal;

    public List<CityGridCell> leftRightNeightbords;
    public List<CityGridCell> topbottomNeightbords;
    public List<CityGridCell> righttopNeighboards;
    public List<CityGridCell> lefttopNeighboards;
    public List<CityGridCell> leftbottomNeighboards;
    public List<CityGridCell> rightbottomNeighboards;

    [Header("Config")]
    public CityGridCellInfo Info;

    /// <summary>
    /// Holds the sentinel "NoOldValue" whenever no road state is saved for undo; CancelBuy and
    /// ConfirmBuy both put the sentinel back.
    /// </summary>
    public CityGridCellInfo InfoEditing;

    [Header("Runtime")]
    public Vector2 ViewPortPosition;
    public float DistanceFromCenter;

    /// <summary>
    /// While set, IsEmpty is false and a click on this cell does not deselect the grid's selected
    /// item.
    /// </summary>
    public CityItem BoughtCityItem;

    public void Awake()
    {
        // Awake needs CityGrid assigned in the editor before it runs, because every neighbour
        // lookup below goes through it.
        InfoEditing.RoadType = "NoOldValue"; //this indicates it hasnt been edited yet

        //find neighbours
        topLeftObject = CityGrid.GetCell(Info.Col - 1, Info.Row - 1);
        // Row - 1 is treated as top and Row + 1 as bottom, Col - 1 as left and Col + 1 as right;
        // the road sprite rules depend on this orientation.
        topRightObject = CityGrid.GetCell(Info.Col + 1, Info.Row - 1);
        topObject = CityGrid.GetCell(Info.Col, Info.Row - 1);
        bottomObject = CityGrid.GetCell(Info.Col, Info.Row + 1);
        leftObject = CityGrid.GetCell(Info.Col - 1, Info.Row);
        rightObject = CityGrid.GetCell(Info.Col + 1, Info.Row);
        bottomLeftObject = CityGrid.GetCell(Info.Col - 1, Info.Row + 1);
        bottomRightObject = CityGrid.GetCell(Info.Col + 1, Info.Row + 1);

        // Whatever GetCell returns is stored as is, so a missing neighbour stays in these lists as
        // a null entry, which the road helpers skip in "none match" checks and treat as a failure
        // in "all match" checks.
        allNeighbordsNoDiagonal = new List<CityGridCell> { leftObject, rightObject, topObject, bottomObject };
        allNeighbordsDiagonal = new List<CityGridCell> { topLeftObject, topRightObject, bottomLeftObject, bottomRightObject };
        allNeighbords = new List<CityGridCell> { topLeftObject, topRightObject, leftObject, rightObject, topObject, bottomObject, bottomLeftObject, bottomRightObject };
        leftRightNeightbords = new List<CityGridCell> { leftObject, rightObject }; //test = 1,1,0,0
        topbottomNeightbords = new List<CityGridCell> { topObject, bottomObject }; //test = 0,0,1,1

        lefttopNeighboards = new List<CityGridCell> { leftObject, topObject }; // test = 1,0,1,0
        righttopNeighboards = new List<CityGridCell> { rightObject, topObject }; // test = 0,1,1,0
        leftbottomNeighboards = new List<CityGridCell> { leftObject, bottomObject }; // test = 1,0,0,1
        rightbottomNeighboards = new List<CityGridCell> { rightObject, bottomObject }; // test = 0,1,0,1
    }

    public void Start()
    {
    }

    internal void Load()
    {
        // Sprite and type are reapplied exactly as saved, with no neighbour matching, so the
        // stored sprite names must already be consistent with each other.
        CityGridCellRoads.UpdateRoadSprite(this, this.Info.RoadType, this.Info.RoadSpriteName);

        // An empty BuiltItem means no building was saved for this cell.
        if (Info.BuiltItem == "") return;

        CityCardBuy item = CityInterface.instance.GetStoreCard(Info.BuiltItem);
        // If no store card matches the saved name, the building is silently skipped.
        if (item) CityInterface.instance.BuyItem(item.CityStoreItem, this, true);
    }

    public void OnMouseEnter()
    {
        // Ignored while a dialog is open or the pointer is over a UI element, so the grid does not
        // react through menus.
        if (Dialogs.IsThereAnyVisible || EventSystem.current.IsPointerOverGameObject()) return;
        this.CityGrid.MouseEnterCell(this);
        this.CityGrid.UpdateSelection();
    }

    public void OnMouseDown()
    {
        if (Dialogs.IsThereAnyVisible || EventSystem.current.IsPointerOverGameObject()) return;
        this.CityGrid.MouseDownCell(this);
        this.CityGrid.UpdateSelection();

        // The sound plays before the deselect checks, and only while the grid is creating road or
        // water.
        if (CityGrid.CreatingRoadOrWater) MasterAudio.PlaySound("sfx_road");

        if (CityInterface.instance.CityGrid.CurrentGridOperation != GridMode.BuyingStoreItem)
        {
            if (!this.CityGrid.CreatingRoadOrWater)
            {
                //if has item selected - deselect it
                if (this.CityGrid.SelectedCityItem)
                {
                    //dont deselect the item that was bought and its attached to this cell
                    if (this.CityGrid.SelectedCityItem.GridSnap.GridCell != this)
                    {
                        // The selected item stays selected when it is snapped to this cell or when
                        // this cell holds a bought building; only a click on another cell with no
                        // building deselects it.
                        if (!BoughtCityItem)
                            this.CityGrid.SelectedCityItem.DeSelect();
                    }
                }
            }
        }
    }

    public void OnMouseExit()
    {
        if (Dialogs.IsThereAnyVisible || EventSystem.current.IsPointerOverGameObject()) return;

        // Only clears the hover if it still points at this cell, so an exit that arrives after
        // another cell's enter does not wipe that cell's hover.
        if (this.CityGrid.GridCellMouseOver == this)
        {
            this.CityGrid.GridCellMouseOver = null;
        }
        this.CityGrid.UpdateSelection();
    }

    public void Update()
    {
        UpdateGrid();

        // The Vector3 result is stored in a Vector2, which drops z. For example, a cell at
        // viewport (0.8, 0.9) gets a distance of sqrt(0.3² + 0.4²) = 0.5.
        ViewPortPosition = CityGrid.CityGridCamera.WorldToViewportPoint(transform.position);
        DistanceFromCenter = Vector3.Distance(ViewPortPosition, new Vector2(0.5f, 0.5f));
    }

    public void UpdateGrid()
    {
        // Runs every frame, so the marker follows CityGrid's selection without any event from this
        // cell.
        Focus.gameObject.SetActive(CityGrid.CanShowSelection && this.CityGrid.IsSelected(this));
        Focus.color = this.CityGrid.ColorValid;
    }

    public void UpdateNameAndBaseConfiguration()
    {
        name = "Grid (" + Info.Col + "x" + Info.Row + ")";

        // Checkerboard: for cell (2, 3) the sum 5 is odd, so it gets CityGrid.Even; for (2, 2) it
        // gets CityGrid.Odd.
        BaseSprite.sprite = (Info.Col + Info.Row) % 2 == 1 ? CityGrid.Even : CityGrid.Odd;
        Focus.size = new Vector2(CityGrid.CellWidth, CityGrid.CellHeight);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 1, 0, 0.5f);

        // Scene-view label only: shows the bought item's name, with "Flipped" added when that flag
        // is set.
        if (BoughtCityItem)
        {
            GizmosUtils.DrawText(GUI.skin, BoughtCityItem.CityStoreItem.ItemName + " " +
                (BoughtCityItem.Flipped ? "Flipped" : ""), transform.position, Color.white, 12, 50);
        }
    }

    void OnDrawGizmosSelected()
    {
    }

    public static void DrawCube(Vector3 position, Quaternion rotation, Vector3 scale)
    {
        // Scales a unit cube drawn at the origin by a TRS matrix, then restores the previous
        // Gizmos.matrix so later gizmo calls are not affected by it.
        Matrix4x4 cubeTransform = Matrix4x4.TRS(position, rotation, scale);
        Matrix4x4 oldGizmosMatrix = Gizmos.matrix;
        Gizmos.matrix *= cubeTransform;
        Gizmos.DrawCube(Vector3.zero, Vector3.one);
        Gizmos.matrix = oldGizmosMatrix;
    }

    public bool IsNeighbourOf(CityGridCell cityGridCell)
    {
        // Only the four side neighbours count. For example, (3, 4) is a neighbour of (3, 5) but
        // not of (4, 5), and a cell is never its own neighbour.
        return (Info.Col == cityGridCell.Info.Col && Info.Row == (cityGridCell.Info.Row + 1) ||
                Info.Col == cityGridCell.Info.Col && Info.Row == (cityGridCell.Info.Row - 1) ||
                Info.Col == (cityGridCell.Info.Col - 1) && Info.Row == cityGridCell.Info.Row ||
                Info.Col == (cityGridCell.Info.Col + 1) && Info.Row == cityGridCell.Info.Row);
    }

    public void CancelBuy()
    {
        //undo changes
        if (InfoEditing.RoadType != "NoOldValue")
        {
            // A saved type is reapplied through UpdateRoad, which also redraws the surrounding
            // road pieces.
            CityGridCellRoads.UpdateRoad(this, true, InfoEditing.RoadType);
        }
        else
        {
            // With nothing saved, the road is cleared; UpdateRoad with "" blanks the sprite and
            // redraws the neighbours that have roads.
            Info.RoadType = "";
            Info.RoadSpriteName = "";
            CityGridCellRoads.UpdateRoad(this, true, Info.RoadType);
        }

        // The sentinel is reset in both branches so the next buy starts with no saved state.
        InfoEditing.RoadType = "NoOldValue";
        InfoEditing.RoadSpriteName = "";
    }

    public void ConfirmBuy()
    {
        // Confirming keeps the current Info and only drops the undo state.
        InfoEditing.RoadType = "NoOldValue";
        InfoEditing.RoadSpriteName = "";
    }

    public void RemoveRoad()
    {
        MasterAudio.PlaySound("sfx_road");
        // An empty road type makes UpdateRoad clear this cell and redraw each neighbour that still
        // has a road.
        CityGridCellRoads.UpdateRoad(this, true, "");
    }

    public bool CanAddToSelection
    {
        get
        {
            // Both flags also require IsEmpty, so a cell with a road, water or a building is never
            // added, whatever the mode.
            bool canAddRoad = CityInterface.instance.CityGrid.CurrentGridOperation ==
                                        GridMode.CreatingRoad && this.Info.RoadType != "s";
            bool canRemoveRoad = CityInterface.instance.CityGrid.CurrentGridOperation ==
                                          GridMode.RemovingRoad && this.Info.RoadType != "";
            return this.IsEmpty && (canAddRoad || canRemoveRoad);
        }
    }

    public bool IsRoad => Info.HaveRoad();

    /// <summary>
    /// A cell is empty only if it has no building, no road and no active water base.
    /// </summary>
    public bool IsEmpty => BoughtCityItem == null && !this.Info.HaveRoad() && !this.WaterBase.gameObject.activeSelf;

}
