using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A ball of the grid, the shot or the preview, by its colour.
/// </summary>
public class Bubble : MonoBehaviour
{
    public enum Type { None, Color1, Color2, Color3, Color4, Color5, Color6, Color7, Color8 };

    public Type type;

    /// <summary>
    /// '1' to '8' in the level data is a colour, anything else none.
    /// </summary>
    public static Type CharToType(char c)
    {
        return c >= '1' && c <= '8' ? (Type)(c - '0') : Type.None;
    }

    public static Type GetRandomColorFromList(List<Type> list)
    {
        return list[Random.Range(0, list.Count)];
    }
}
