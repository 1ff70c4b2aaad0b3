using UnityEngine;

/// <summary>
/// The hex layout: rows lie sqrt(3) radii apart, row 0 one radius below the top; even rows start one
/// radius in from the left, odd rows one radius further right, so they hold one cell fewer.
/// </summary>
public static class Misc
{
    public static Vector3 IndexToPosition(LBRect rect, Index index, float z)
    {
        float x = rect.left + G.radius + (index.row % 2) * G.radius + index.col * 2.0f * G.radius;
        float y = rect.top - G.radius - index.row * Mathf.Sqrt(3) * G.radius;
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// The cell whose centre is nearest: of the two rows around the position, the nearer of their
    /// nearest cells. The row may run past the last one.
    /// </summary>
    public static Index PositionToIndex(LBRect rect, Vector3 position)
    {
        int first = System.Math.Max(0, (int)((rect.top - G.radius - position.y) / (Mathf.Sqrt(3) * G.radius)));
        Index nearest = new Index();
        float nearestDistance = float.MaxValue;
        for (int row = first; row <= first + 1; ++row)
        {
            float col = Mathf.Round((position.x - rect.left - G.radius - (row % 2) * G.radius) / (2.0f * G.radius));
            Index index = new Index(row, (int)Mathf.Clamp(col, 0, G.cols - 1 - row % 2));
            Vector3 centre = IndexToPosition(rect, index, 0);
            float distance = (centre.x - position.x) * (centre.x - position.x) + (centre.y - position.y) * (centre.y - position.y);
            if (distance < nearestDistance)
            {
                nearest = index;
                nearestDistance = distance;
            }
        }
        return nearest;
    }

    /// <summary>
    /// The six cells around an index; they may lie outside the grid. The rows above and below an
    /// even row touch its columns col - 1 and col, those of an odd row col and col + 1.
    /// </summary>
    public static Index[] GetNeighbours(Index index)
    {
        int row = index.row;
        int col = index.col;
        int shift = row % 2;
        return new Index[] {
            new Index(row, col - 1), new Index(row, col + 1),
            new Index(row - 1, col - 1 + shift), new Index(row - 1, col + shift),
            new Index(row + 1, col - 1 + shift), new Index(row + 1, col + shift)
        };
    }

    public static void MoveBy(this Transform transform, float x, float y, float z)
    {
        transform.position += new Vector3(x, y, z);
    }
}
