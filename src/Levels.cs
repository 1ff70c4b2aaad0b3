using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level layouts of Resources/levels: G.rows lines of G.cols cells each, a blank line between levels.
/// </summary>
public class Levels : MonoBehaviour
{
    public int current;
    private List<LevelData> _levels = new List<LevelData>();

    public void Load()
    {
        TextAsset asset = (TextAsset)Resources.Load("levels");
        _levels.Clear();
        foreach (string block in asset.text.Replace("\r", "").Trim().Split("\n\n"))
        {
            string[] lines = block.Trim().Split('\n');
            LevelData level = new LevelData();
            for (int row = 0; row < G.rows; ++row)
            {
                for (int col = 0; col < G.cols; ++col)
                {
                    level.data[row, col] = lines[row][col];
                }
            }
            _levels.Add(level);
        }
    }

    /// <summary>
    /// The n-th level, counted from 0, or null when there is none.
    /// </summary>
    public LevelData GetLevel(int n)
    {
        return n >= 0 && n < _levels.Count ? _levels[n] : null;
    }
}
