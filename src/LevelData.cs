/// <summary>
/// One level's layout: '1' to '8' a colour, '-' an empty cell.
/// </summary>
public class LevelData
{
    public char[,] data = new char[G.rows, G.cols];
}
