using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The bubble in each cell of the hex grid, or null.
/// </summary>
public class BubbleGrid : MonoBehaviour
{
    private Bubble[,] _bubbles = new Bubble[G.rows, G.cols];

    public void Reset()
    {
        foreach (Bubble b in _bubbles)
        {
            if (b != null)
            {
                Destroy(b.gameObject);
            }
        }
        _bubbles = new Bubble[G.rows, G.cols];
    }

    public Bubble Get(int row, int col)
    {
        if (row < 0 || row >= G.rows || col < 0 || col >= G.cols)
        {
            return null;
        }
        return _bubbles[row, col];
    }

    public Bubble Get(Index index)
    {
        return Get(index.row, index.col);
    }

    public void Set(int row, int col, Bubble b)
    {
        _bubbles[row, col] = b;
    }

    public void Set(Index index, Bubble b)
    {
        Set(index.row, index.col, b);
    }

    /// <summary>
    /// Empties the cell; the bubble itself is left to its FallEffect.
    /// </summary>
    public void Remove(Index index)
    {
        Set(index, null);
    }

    public int Count
    {
        get
        {
            int count = 0;
            foreach (Bubble b in _bubbles)
            {
                if (b != null) ++count;
            }
            return count;
        }
    }

    /// <summary>
    /// The lowest occupied row, or -1 when the grid is empty.
    /// </summary>
    public int MaxRow
    {
        get
        {
            for (int row = G.rows - 1; row >= 0; --row)
            {
                for (int col = 0; col < G.cols; ++col)
                {
                    if (_bubbles[row, col] != null) return row;
                }
            }
            return -1;
        }
    }

    public List<Bubble.Type> GetAllUniqueTypes()
    {
        List<Bubble.Type> types = new List<Bubble.Type>();
        foreach (Bubble b in _bubbles)
        {
            if (b != null && !types.Contains(b.type)) types.Add(b.type);
        }
        return types;
    }

    /// <summary>
    /// Moves each bubble to the centre of its cell in the rect.
    /// </summary>
    public void Recalculate(LBRect rect)
    {
        for (int row = 0; row < G.rows; ++row)
        {
            for (int col = 0; col < G.cols; ++col)
            {
                if (_bubbles[row, col] != null)
                {
                    _bubbles[row, col].transform.position = Misc.IndexToPosition(rect, new Index(row, col), -1.0f);
                }
            }
        }
    }
}
