/*
 * Moves a city car along road cells of the city grid. MoveTo finds the shortest road route from the
 * last cell reached to a target cell; Update then drives Position cell by cell at Speed, keeping
 * the current and next cell and the heading up to date for MovePathGridItem.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovePathGrid : MonoBehaviour
{
    // World units a second: one city cell (CityGrid.CellWidth, 128) a second.
    public float Speed = 128f;

    [Header("Runtime")]
    public bool AnimatingMove;
    public CityGridCell CTileNow;
    public CityGridCell CTileNext;
    public MoveDirection Direction;
    public Vector3 Position;
    public Vector2 LastValidGridTile;
    public Vector3 LastValidPosition;

    private List<CityGridCell> path = new List<CityGridCell>();

    // With diagonal set, the route may also step to diagonal road cells.
    public bool MoveTo(Vector2 gridPosition, bool diagonal)
    {
        CityGrid grid = CityInterface.instance.CityGrid;
        CityGridCell start = grid.GetCell((int)LastValidGridTile.x, (int)LastValidGridTile.y);
        CityGridCell target = grid.GetCell((int)gridPosition.x, (int)gridPosition.y);
        List<CityGridCell> route = FindPath(start, target, diagonal);
        if (route == null || route.Count == 0)
        {
            return false;
        }

        // A car's first route starts where MoveNext placed it; later ones go on from where it is.
        if (CTileNow == null)
        {
            Position = LastValidPosition;
        }
        CTileNow = start;
        path = route;
        NextStep();
        return true;
    }

    public void CancelMovements()
    {
        path.Clear();
        CTileNext = null;
        AnimatingMove = false;
    }

    void Update()
    {
        if (!AnimatingMove)
        {
            return;
        }

        Vector3 target = CTileNext.transform.position;
        float distance = Vector3.Distance(Position, target);
        float move = Speed * Time.deltaTime;
        if (move < distance)
        {
            Position += (target - Position) * (move / distance);
            return;
        }

        Position = target;
        CTileNow = CTileNext;
        LastValidGridTile = CTileNow.GridPosition;
        LastValidPosition = Position;
        NextStep();
    }

    private void NextStep()
    {
        if (path.Count == 0)
        {
            CancelMovements();
            return;
        }

        CTileNext = path[0];
        path.RemoveAt(0);
        AnimatingMove = true;

        // Col grows to the right and Row grows downwards, as in CityGridCell.
        int stepCol = CTileNext.Info.Col - CTileNow.Info.Col;
        if (stepCol != 0)
        {
            Direction = stepCol > 0 ? MoveDirection.Right : MoveDirection.Left;
        }
        else
        {
            Direction = CTileNext.Info.Row > CTileNow.Info.Row ? MoveDirection.Down : MoveDirection.Up;
        }
    }

    // Breadth-first search over road cells; the route leaves out the start cell.
    private static List<CityGridCell> FindPath(CityGridCell start, CityGridCell target, bool diagonal)
    {
        if (start == null || target == null)
        {
            return null;
        }

        Dictionary<CityGridCell, CityGridCell> cameFrom = new Dictionary<CityGridCell, CityGridCell> { { start, null } };
        Queue<CityGridCell> open = new Queue<CityGridCell>();
        open.Enqueue(start);
        while (open.Count > 0)
        {
            CityGridCell cell = open.Dequeue();
            if (cell == target)
            {
                List<CityGridCell> route = new List<CityGridCell>();
                for (CityGridCell c = target; c != start; c = cameFrom[c])
                {
                    route.Insert(0, c);
                }
                return route;
            }

            foreach (CityGridCell next in diagonal ? cell.allNeighbords : cell.allNeighbordsNoDiagonal)
            {
                if (next != null && next.IsRoad && !cameFrom.ContainsKey(next))
                {
                    cameFrom[next] = cell;
                    open.Enqueue(next);
                }
            }
        }
        return null;
    }
}
