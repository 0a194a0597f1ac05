// Stand-in for Grid Framework's rectangular grid: grid coordinates = (world - grid position) / spacing.
using GridFramework.Grids;
using UnityEngine;

namespace GridFramework.Grids
{
    public class RectGrid : MonoBehaviour
    {
        public Vector3 spacing = Vector3.one;

        public Vector3 WorldToGrid(Vector3 world)
        {
            // The grid's rotation and scale are ignored here, though Grid Framework's conversions
            // apply them.
            Vector3 offset = world - transform.position;
            return new Vector3(offset.x / spacing.x, offset.y / spacing.y, offset.z / spacing.z);
        }

        public Vector3 GridToWorld(Vector3 grid)
        {
            return transform.position + new Vector3(grid.x * spacing.x, grid.y * spacing.y, grid.z * spacing.z);
        }
    }
}

namespace GridFramework.Extensions.Align
{
    public static class Rectangular
    {
        // Snaps to the nearest grid vertex.
        public static void AlignTransform(RectGrid grid, Transform transform)
        {
            Vector3 cell = grid.WorldToGrid(transform.position);
            transform.position = grid.GridToWorld(new Vector3(Mathf.RoundToInt(cell.x), Mathf.RoundToInt(cell.y), Mathf.RoundToInt(cell.z)));
        }
    }
}
