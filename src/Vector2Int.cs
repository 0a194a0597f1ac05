/// <summary>
/// A plain mutable integer pair holding X and Y, set by the constructor.
/// </summary>
public struct Vector2Int {
    public int X, Y;

    public Vector2Int(int _x, int _y) {
        X = _x;
        Y = _y;
    }
}
