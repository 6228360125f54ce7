/*
 * Data holders for batched models. A BatchModelInfo lists submodels, and each submodel carries a
 * mesh, transform values, a lighting mode, a colour, a material, a name and raw vertex and
 * triangle arrays.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class BatchModelInfo
    {
        public List<BatchSubmodelInfo> Submodels;
    }

    public class BatchSubmodelInfo
    {
        public enum LightingType { Unlit, Diffuse };

        public Mesh Mesh;
        public Vector3 Scale, Euler, Offset;
        public LightingType Lighting;
        public Color MainColour;
        public Material BatchMaterial;
        public string BatchName;
        public Vector3[] VertexPositions, VertexNormals;
        public Color[] VertexColours;
        public Vector2[] VertexUVs;
        public int[] Triangles;
    };
}
