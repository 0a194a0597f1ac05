/*
 * Keeps a building aligned to the Grid Framework rectangular grid and maps it onto CityGrid cells.
 * Position flows from the world to GridPosition through WorldToGrid with y zeroed, then to the
 * floored GridIntPos, then to the anchor cell at (x+1, z+1). Place builds the footprint list
 * GridCellsGrid from GridSize and swaps the spans when the item is flipped. SavePosOnGrid and
 * RemovePosFromGrid write or clear the item as occupant of those cells. Mouse callbacks forward
 * selection and drag start and end to CityItem; FixedUpdate tracks the anchor cell and, during a
 * drag, follows the cell under the mouse.
 */
using System.Collections.Generic;
using GridFramework.Extensions.Align;
using GridFramework.Grids;
using UnityEngine;
using UnityEngine.EventSystems;

public class GridSnap : MonoBehaviour
{
    /// <summary>
    /// Position in grid units, with y always forced to 0.
    /// </summary>
    public Vector3 GridPosition;
    public Vector3Int GridIntPos;
    public Vector2 GridSize;
    public SpriteRenderer GridSprite;
    public CityGrid CityGrid;
    public RectGrid RectGrid;
    public CityItem CityItem;
    Vector2 oldPosition;
    public CityGridCell GridCell;
    public List<CityGridCell> GridCellsGrid;
    /// <summary>
    /// Set on the first OnMouseDrag call and cleared in OnMouseUp, so StartDrag runs once per drag.
    /// </summary>
    public bool BeingDragged = false;

    private void Awake()
    {
        CityGrid = GameObject.FindGameObjectWithTag("CityGrid").GetComponent<CityGrid>();
        CityItem = GetComponent<CityItem>();
        // Without a CityItem on the same object, the component disables itself and skips grid
        // alignment.
        if (!CityItem)
        {
            enabled = false;
            return;
        }

        RectGrid = GameObject.FindGameObjectWithTag("Grid").GetComponent<RectGrid>();
        Rectangular.AlignTransform(RectGrid, transform);
        oldPosition = transform.position;
    }

    void OnMouseDown()
    {
        // Clicks are ignored while a dialog is visible or the pointer is over UI.
        if (Dialogs.IsThereAnyVisible || EventSystem.current.IsPointerOverGameObject())
            return;

        CityGrid.SelectCityItem(CityItem);
    }

    void OnMouseDrag()
    {
        if (Dialogs.IsThereAnyVisible || EventSystem.current.IsPointerOverGameObject())
            return;

        CityGrid.DraggingCityItem = CityItem;
        if (!BeingDragged)
        {
            CityItem.StartDrag();
            BeingDragged = true;
        }
    }

    void OnMouseUp()
    {
        BeingDragged = false;
        if (Dialogs.IsThereAnyVisible || EventSystem.current.IsPointerOverGameObject())
            return;

        CityItem.EndDrag();
    }

    void FixedUpdate()
    {
        UpdateGridCell();
        if (BeingDragged)
        {
            DragObject();
        }
    }

    public void UpdateGridCell()
    {
        // Cell indices sit one above the floored grid position, e.g. GridIntPos (3, 0, 5) looks up
        // cell (4, 6).
        GridCell = CityInterface.instance.CityGrid.GetCell(GridIntPos.x + 1, GridIntPos.z + 1);
    }

    public void DragObject()
    {
        // The item jumps to the hovered cell, or stays put when no cell is hovered, and is then
        // snapped.
        transform.position = CityGrid.GridCellMouseOver?.transform.position ?? transform.position;
        SnapFromWorld();
    }

    /// <summary>
    /// Aligns to the grid, flattens local y to 0, then recomputes the grid position, anchor and
    /// footprint.
    /// </summary>
    public void SnapFromWorld()
    {
        Rectangular.AlignTransform(RectGrid, transform);
        transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
        GetGridPositionFromPosition();
    }

    public void GetGridPositionFromPosition()
    {
        if (!RectGrid)
            RectGrid = GameObject.FindGameObjectWithTag("Grid").GetComponent<RectGrid>();
        GridPosition = RectGrid.WorldToGrid(transform.position);
        GridPosition = new Vector3(GridPosition.x, 0, GridPosition.z);
        GridIntPos = new Vector3Int(GridPosition);
        SnapFromGrid();
    }

    public void MoveDown()
    {
        // Each Move shifts one grid unit: up and down along x, left and right along z.
        GridPosition = new Vector3(GridPosition.x - 1, 0, GridPosition.z);
        SnapFromGrid();
    }

    public void MoveUp()
    {
        GridPosition = new Vector3(GridPosition.x + 1, 0, GridPosition.z);
        SnapFromGrid();
    }

    public void MoveRight()
    {
        GridPosition = new Vector3(GridPosition.x, 0, GridPosition.z - 1);
        SnapFromGrid();
    }

    public void MoveLeft()
    {
        GridPosition = new Vector3(GridPosition.x, 0, GridPosition.z + 1);
        SnapFromGrid();
    }

    public void SnapFromGrid()
    {
        // In edit mode the grid references and the item's sprite are resolved again before
        // snapping.
        if (!Application.isPlaying)
        {
            if (!RectGrid)
                RectGrid = GameObject.FindGameObjectWithTag("Grid").GetComponent<RectGrid>();

            CityGrid = GameObject.FindGameObjectWithTag("CityGrid").GetComponent<CityGrid>();
            if (CityItem)
            {
                CityItem = GetComponent<CityItem>();
                CityItem.SpriteRenderer.sprite = CityGrid.GetSprite(CityItem.CityStoreItem.Sprite.name);
            }
        }

        transform.position = RectGrid.GridToWorld(GridPosition);
        GridIntPos = new Vector3Int(GridPosition);
        Place();
    }

    public void Place()
    {
        if (!CityItem)
            return;
        // In edit mode Awake is rerun and the grid's cells are refreshed before lookup.
        if (!Application.isPlaying)
        {
            Awake();
            CityGrid.GetCells();
        }

        GridCell = CityGrid.GetCell(GridIntPos.x + 1, GridIntPos.z + 1);

        GridCellsGrid.Clear();
        if (!GridCell)
            return;
        //Pega as outras cells dependendo do size do bloco
        for (int i = 1; i <= GridSize.x; i++)
        {
            for (int j = 1; j <= GridSize.y; j++)
            {
                if (CityItem.Flipped)
                {
                    var c = CityGrid.GetCell(GridCell.Info.Col + (j - 1), GridCell.Info.Row + (i - 1));
                    if (c != null)
                        GridCellsGrid.Add(c);
                }
                else
                {
                    var c = CityGrid.GetCell(GridCell.Info.Col + (i - 1), GridCell.Info.Row + (j - 1));
                    if (c != null)
                        GridCellsGrid.Add(c);
                }
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0, 1, 0, 0.5f);
        foreach (var cell in GridCellsGrid)
        {
            if (cell)
            {
                Gizmos.DrawSphere(GameUtils.Translate(cell.transform.position, 0, 0, 0), 10);
                GizmosUtils.DrawText(GUI.skin, $"{cell.Info.Col} - {cell.Info.Row}", cell.transform.position,
                    Color.white, 12, 30);
            }
        }
    }


    /// <summary>
    /// Overwrites whatever occupant the cells had.
    /// </summary>
    public void SavePosOnGrid()
    {
        foreach (var cell in GridCellsGrid)
        {
            if (cell)
            {
                cell.BoughtCityItem = CityItem;
            }
        }
    }

    /// <summary>
    /// Clears only cells still claimed by this item, leaving other items' claims intact.
    /// </summary>
    public void RemovePosFromGrid()
    {
        foreach (var cell in GridCellsGrid)
        {
            if (cell)
            {
                if (cell.BoughtCityItem == CityItem)
                    cell.BoughtCityItem = null;
            }
        }
    }

    /// <summary>
    /// Replaces the anchor and footprint as a side effect, using the same layout as Place. It
    /// returns true only when every cell found is empty. It does not test roads or accept the
    /// item's own cells, and off-grid cells are absent from the list rather than counted as
    /// blocked.
    /// </summary>
    public bool FitsIn(CityGridCell cityGridCell)
    {
        GridCell = cityGridCell;
        GridCellsGrid.Clear();
        //Pega as outras cells dependendo do size do bloco
        for (int i = 1; i <= GridSize.x; i++)
        {
            for (int j = 1; j <= GridSize.y; j++)
            {
                if (CityItem.Flipped)
                {
                    var c = CityGrid.GetCell(GridCell.Info.Col + (j - 1), GridCell.Info.Row + (i - 1));
                    if (c != null)
                        GridCellsGrid.Add(c);
                }
                else
                {
                    var c = CityGrid.GetCell(GridCell.Info.Col + (i - 1), GridCell.Info.Row + (j - 1));
                    if (c != null)
                        GridCellsGrid.Add(c);
                }
            }
        }

        foreach (var c in GridCellsGrid)
        {
            if (!c.IsEmpty)
                return false;
        }

        return true;
    }
}
