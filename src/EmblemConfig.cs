using System;
using UnityEngine;

/// <summary>
/// Where a crest layout puts its emblems: a GridSize × GridSize grid, each place with a scale
/// (0 or less for no emblem) and an offset, stored row by row.
/// </summary>
[Serializable]
public class EmblemConfig
{
    public int       GridSize  = 1;
    public float[]   Scales    = { 1.0f };
    public Vector2[] Positions = { Vector2.zero };

    /// <summary>
    /// Keeps the places that stay inside the new grid; new places start empty.
    /// </summary>
    public void Resize(int gridSize)
    {
        float[] scales = new float[gridSize * gridSize];
        Vector2[] positions = new Vector2[gridSize * gridSize];
        for (int y = 0; y < Math.Min(gridSize, GridSize); ++y)
        {
            for (int x = 0; x < Math.Min(gridSize, GridSize); ++x)
            {
                scales[x + y * gridSize] = Scales[x + y * GridSize];
                positions[x + y * gridSize] = Positions[x + y * GridSize];
            }
        }
        GridSize = gridSize;
        Scales = scales;
        Positions = positions;
    }
}
