/*
 * Picks the path prefab and its rotation for a hex cell. A static table maps each connection mask
 * reached by stepping a base layout through six rotations to that layout and a rotation in
 * degrees. GetPathShapeDesc looks up the mask of the cell's path, and PrefabNameFromShape builds a
 * prefab name from the layout. PrefabForShape then picks one prefab of that name from the
 * connected or disconnected path section. The pick is seeded from the cell key, so a cell gets the
 * same prefab on every call.
 */
using System;
using System.Collections.Generic;
using KingdomsClient;
using KingdomsRealm;
using UnityEngine;

/// <summary>
/// Pairs a base layout mask with the rotation, in degrees, stored for one connection mask.
/// </summary>
public class PathShapeDesc
{
    public PathShapeDesc(float rotation, byte shapeMask)
    {
        ShapeMask = shapeMask;
        Rotation = rotation;
    }

    public byte ShapeMask { get; private set; }
    public float Rotation { get; private set; }
}

public static class PathEvaluator
{
    private static readonly byte[] ShapeLayouts;
    /// <summary>
    /// Filled once in the static constructor and only read afterwards.
    /// </summary>
    private static readonly Dictionary<byte, PathShapeDesc> PathShapeDescs; 

    static PathEvaluator()
    {
        ShapeLayouts = new byte[]
                          {
                              (byte) Convert.ToInt32("000000", 2), // 1
                              (byte) Convert.ToInt32("000001", 2), // 2
                              (byte) Convert.ToInt32("011000", 2), // 3
                              (byte) Convert.ToInt32("001001", 2), // 4
                              (byte) Convert.ToInt32("101000", 2), // 5
                              (byte) Convert.ToInt32("001110", 2), // 6
                              (byte) Convert.ToInt32("001011", 2), // 7
                              (byte) Convert.ToInt32("101001", 2), // 8
                              (byte) Convert.ToInt32("101010", 2), // 9
                              (byte) Convert.ToInt32("001111", 2), // 10
                              (byte) Convert.ToInt32("011011", 2), // 11
                              (byte) Convert.ToInt32("101011", 2), // 12
                              (byte) Convert.ToInt32("011111", 2), // 13
                              (byte) Convert.ToInt32("111111", 2), // 14
                          };

        PathShapeDescs = new Dictionary<byte, PathShapeDesc>();

        // Each layout is stepped through six positions, and a mask keeps the rotation from the
        // first layout and step that reach it. Example: the mask reached after two steps is stored
        // with rotation -120. Layouts that repeat within the cycle reach the same mask again, and
        // the ContainsKey check keeps only the first entry.
        foreach (byte layout in ShapeLayouts)
        {
            byte shape = layout;

            for (int i = 0; i < 6; i++)
            {
                int minRotate = -i * 60;
                // Layout value 1 gets an extra 180 degrees at every step.
                if (layout == 1)
                {
                    minRotate += 180;
                }

                if (!PathShapeDescs.ContainsKey(shape))
                {
                    PathShapeDescs.Add(shape, new PathShapeDesc(minRotate, layout));
                }

                // MathHelpers.RotateLeft with arguments 1 and 6 gives the next mask in the cycle.
                shape = MathHelpers.RotateLeft(shape, 1, 6);
            }
        }
    }

    public static GameObject CellPathsPrefab(ClientGridCell cell, bool connected, out float rotation)
    {
        // Seeding from the cell key, cast to int, makes the choice repeatable for each cell.
        System.Random cellRandom = new System.Random((int)cell.Key);
        return PrefabForShape(cell, cellRandom, connected, out rotation);
    }

    /// <summary>
    /// Sets bit i when neighbour i is a path, a town, or a bridge whose path direction, or its
    /// opposite, points at this cell. Example: path neighbours at 0 and 3 give binary 001001, which
    /// is 9.
    /// </summary>
    private static byte CellPathsShape(GridCell cell)
    {
        byte shape = 0;
        for (int i = 0; i < 6; i++)
        {
            GridCell neighbour = cell.Neighbours[i];
            if (neighbour == null)
            {
                continue;
            }

            if (neighbour.IsPath || neighbour.IsTown || (neighbour.IsBridge && (neighbour.PathDirection == neighbour.DirectionTo(cell, false) ||
                HexDirection.Opposite(neighbour.PathDirection) == neighbour.DirectionTo(cell, false))))
            {
                shape |= (byte)(1 << i);
            }
        }

        return shape;
    }

    private static GameObject PrefabForShape(GridCell cell, System.Random random, bool connected, out float rotation)
    {
        int shapeMask = GetPathShapeDesc(cell, out rotation);
        string prefabName = PrefabNameFromShape(shapeMask);
        // The connected flag chooses the section to search. If two entries share the name, the
        // later one wins because the loop does not stop at the first match.
        var prefabSection = connected ? ClientRealm.PathSettings.ConnectedPathSections : ClientRealm.PathSettings.DisconnectedPathSections;

        GameObject[] possiblePrefabs = null;
        foreach (var prefab in prefabSection)
        {
            if (prefab.Name == prefabName)
            {
                possiblePrefabs = prefab.Prefabs;
            }
        }

        // One of the matching prefabs is picked with the generator seeded from the cell.
        GameObject tilePrefab = possiblePrefabs[random.Next(possiblePrefabs.Length)];
        return tilePrefab;
    }

    private static int GetPathShapeDesc(GridCell cell, out float rotation)
    {
        PathState state = cell.Structure.Path;
        byte mask = state.ExplicitConnectionMask;

        // A mask with no table entry gives shape 0 and rotation 0.
        if (!PathShapeDescs.ContainsKey(mask))
        {
            rotation = 0;
            return 0;
        }

        PathShapeDesc desc = PathShapeDescs[mask];
        // A zero mask takes its rotation from the cell's path direction instead; for example,
        // direction 2 gives -120 degrees.
        rotation = mask != 0 ? desc.Rotation : -cell.PathDirection * 60;

        return desc.ShapeMask;
    }

    /// <summary>
    /// Writes bit 5 first and bit 0 last, so shape 9 gives "Paths001001".
    /// </summary>
    private static string PrefabNameFromShape(int shape)
    {
        string name = "Paths";
        for (int i = 0; i < 6; i++)
        {
            name += (shape & (1 << (5 - i))) == 0 ? "0" : "1";
        }
        return name;
    }
}
