public class GridPoint
{
    // X is the row, Y the column
    public int X;
    public int Y;

    public GridPoint(int x, int y)
    {
        X = x;
        Y = y;
    }
}
