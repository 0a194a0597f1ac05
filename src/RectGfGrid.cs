/*
 * The rectangular grid component that the city's cells, buildings and roads snap to.
 */
public class RectGfGrid : GridFramework.Grids.RectGrid
{
}
