using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Builds the terrain mesh of each rendering section from the master grid. The terrain
    /// material samples a 4 x 4 texture atlas: uv holds the atlas tile of the cell's texture, uv2
    /// the tile of its secondary texture, the tangent's x and y the tiling coordinates inside a
    /// tile, and the colour's alpha how much of the secondary texture shows.
    /// </summary>
    public class TerrainRendering
    {
        /// <summary>
        /// 4 x 4 gives 16 tiles; a TextureType value above 15 falls outside the atlas.
        /// </summary>
        const int AtlasTiles = 4;

        readonly TerrainMasterGrid m_masterGrid;
        readonly int m_sectionSize;
        /// <summary>
        /// Maps master grid vertex indices to section buffer indices for the current cell. It is
        /// shared by all calls, so two section builds on one instance must not run at the same
        /// time.
        /// </summary>
        readonly Dictionary<int, int> m_localVertices = new Dictionary<int, int>();

        public TerrainRendering(RealmWorldRendering realmWorldRendering, TerrainMasterGrid masterGrid, int sectionSize)
        {
            m_masterGrid = masterGrid;
            m_sectionSize = sectionSize;
        }

        /// <summary>
        /// The ground a cell type stands on; it picks the texture and the building sounds.
        /// </summary>
        public static TerrainType GetCellTerrainType(GridCellType cellType)
        {
            // Any cell type not listed gets grass.
            switch (cellType)
            {
                case GridCellType.None:
                    return TerrainType.None;
                case GridCellType.Base:
                case GridCellType.Tavern:
                case GridCellType.Market:
                case GridCellType.Blacksmith:
                case GridCellType.Slums:
                case GridCellType.Houses:
                case GridCellType.Mansions:
                case GridCellType.KnightsQuarters:
                case GridCellType.Workshop:
                case GridCellType.TownWall:
                case GridCellType.Bridge:
                case GridCellType.Dam:
                    return TerrainType.Cobbles;
                case GridCellType.StoneDeposit:
                case GridCellType.CoalDeposit:
                case GridCellType.SilverDeposit:
                case GridCellType.GoldDeposit:
                case GridCellType.Tomb:
                case GridCellType.NaturalStone:
                case GridCellType.EnemyTowerBase:
                case GridCellType.EnemyTower:
                    return TerrainType.Rock;
                case GridCellType.Clearing:
                case GridCellType.Digsite:
                case GridCellType.Ruins:
                case GridCellType.BanditCamp:
                case GridCellType.InvaderCamp:
                case GridCellType.RaiderCamp:
                    return TerrainType.DirtDark;
                case GridCellType.Barren:
                case GridCellType.Crop:
                case GridCellType.DecidStumps:
                case GridCellType.PineStumps:
                case GridCellType.Raising:
                case GridCellType.Lowering:
                    return TerrainType.DirtLight;
                case GridCellType.Sand:
                case GridCellType.Sea:
                case GridCellType.Riverbed:
                case GridCellType.Harbour:
                case GridCellType.Fish:
                    return TerrainType.Sand;
                default:
                    return TerrainType.Grass;
            }
        }

        /// <summary>
        /// Grass and bare dirt come in one shade per level (0 to 4) and one for the heights
        /// above; wet cells and barren ground show bare dirt.
        /// </summary>
        public static TextureType GetCellTextureType(GridCellType cellType, int level, bool wet)
        {
            // Rock cells use the dark dirt texture.
            TerrainType terrainType = GetCellTerrainType(cellType);
            switch (terrainType)
            {
                case TerrainType.Cobbles:
                    return TextureType.Cobbles;
                case TerrainType.Sand:
                    return TextureType.Sand;
                case TerrainType.Rock:
                case TerrainType.DirtDark:
                    return TextureType.DirtDark;
            }

            // Levels above 4 always use Highest, even when wet. Negative levels count as 0.
            if (level > 4)
                return TextureType.Highest;
            int shade = Mathf.Max(0, level);
            if (wet || cellType == GridCellType.Barren)
                return TextureType.Dirt1 + shade;
            // Relies on Grass1 to Grass5 being consecutive.
            return TextureType.Grass1 + shade;
        }

        /// <summary>
        /// The season's terrain material replaces the old one on the next section updates.
        /// </summary>
        public void ChangeSeason()
        {
            // Pushes the new season's light at once instead of waiting for the next frame step.
            FrameStep();
        }

        /// <summary>
        /// The terrain is lit in its shader from the realm light, which changes with the season.
        /// </summary>
        public void FrameStep()
        {
            // Global values reach every shader. The names must match the terrain shader's
            // properties.
            Shader.SetGlobalVector("_TerrainLightDir", RealmWorldRendering.LightInfo.LightDir);
            Shader.SetGlobalColor("_TerrainLightColour", RealmWorldRendering.LightInfo.LightColour);
            Shader.SetGlobalColor("_TerrainAmbientColour", RealmWorldRendering.LightInfo.AmbientColour);
        }

        public void UpdateTerrainSection(GameObject terrainObject, int startX, int startY)
        {
            List<int> indices = new List<int>();
            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<Vector2> atlasCoordinates1 = new List<Vector2>();
            List<Vector2> atlasCoordinates2 = new List<Vector2>();
            List<Vector2> atlasCoordinates3 = new List<Vector2>();
            Color[] colors;
            Vector4[] tangents;
            // The buffers are filled first, then uploaded. Only the upload touches the mesh, which
            // Unity allows only on the main thread.
            UpdateTerrainSectionSafeThreading(indices, vertices, normals, atlasCoordinates1, atlasCoordinates2, atlasCoordinates3, out colors, out tangents, startX, startY);
            UpdateTerrainSectionToMesh(terrainObject, indices, vertices, normals, atlasCoordinates1, atlasCoordinates2, atlasCoordinates3, colors, tangents);
        }

        /// <summary>
        /// Fills the buffers with the triangles of the section's cells. It touches no engine
        /// object, so it may run off the main thread. Each cell gets its own copies of the
        /// vertices it shares with its neighbours, since they carry its textures.
        /// </summary>
        public void UpdateTerrainSectionSafeThreading(List<int> indices, List<Vector3> vertices, List<Vector3> normals,
            List<Vector2> atlasCoordinates1, List<Vector2> atlasCoordinates2, List<Vector2> atlasCoordinates3,
            out Color[] colors, out Vector4[] tangents, int startX, int startY)
        {
            indices.Clear();
            vertices.Clear();
            normals.Clear();
            atlasCoordinates1.Clear();
            atlasCoordinates2.Clear();
            atlasCoordinates3.Clear();
            List<Color> colorList = new List<Color>();
            // One texture repeat per cell width, e.g. with a width of 2 the world x 3 maps to 1.5.
            float tiling = 1f / ClientRealm.TerrainSettings.CellTotalWidth;

            // The last section is clipped to the grid: with 50 cells, size 16 and start 48, it
            // ends at 50.
            int endX = Mathf.Min(startX + m_sectionSize, m_masterGrid.CellCountX);
            int endY = Mathf.Min(startY + m_sectionSize, m_masterGrid.CellCountY);
            for (int y = startY; y < endY; y++)
            {
                for (int x = startX; x < endX; x++)
                {
                    // Cleared for each cell, so vertices are shared only within a cell.
                    m_localVertices.Clear();
                    Vector2 tile1 = AtlasTile(m_masterGrid.GetTexture(x, y));
                    Vector2 tile2 = AtlasTile(m_masterGrid.GetSecondaryTextureType(x, y));
                    // Only alpha matters here: it carries the secondary texture's share, and RGB
                    // stays white.
                    Color blend = new Color(1f, 1f, 1f, m_masterGrid.GetSecondaryTexture(x, y));
                    foreach (TerrainTriangle triangle in m_masterGrid.GetCellTriangles(x, y))
                    {
                        int a = LocalVertex(triangle.A, vertices, normals, atlasCoordinates1, atlasCoordinates2, atlasCoordinates3, colorList, tile1, tile2, blend, tiling);
                        int b = LocalVertex(triangle.B, vertices, normals, atlasCoordinates1, atlasCoordinates2, atlasCoordinates3, colorList, tile1, tile2, blend, tiling);
                        int c = LocalVertex(triangle.C, vertices, normals, atlasCoordinates1, atlasCoordinates2, atlasCoordinates3, colorList, tile1, tile2, blend, tiling);
                        indices.Add(a);
                        indices.Add(b);
                        indices.Add(c);

                        // Face normals are summed on the vertices, weighted by area.
                        Vector3 normal = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                        // Vertices are not shared across cells, so each normal sums only its own
                        // cell's triangles.
                        normals[a] += normal;
                        normals[b] += normal;
                        normals[c] += normal;
                    }
                }
            }

            // Tangent w is 1. atlasCoordinates3 reaches the mesh only through these tangents.
            tangents = new Vector4[vertices.Count];
            for (int i = 0; i < vertices.Count; i++)
            {
                // Normalised only after every triangle has added its face normal.
                normals[i] = normals[i].normalized;
                tangents[i] = new Vector4(atlasCoordinates3[i].x, atlasCoordinates3[i].y, 0f, 1f);
            }
            colors = colorList.ToArray();
        }

        public void UpdateTerrainSectionToMesh(GameObject terrainObject, List<int> indices, List<Vector3> vertices, List<Vector3> normals,
            List<Vector2> atlasCoordinates1, List<Vector2> atlasCoordinates2, List<Vector2> atlasCoordinates3,
            Color[] colors, Vector4[] tangents)
        {
            MeshFilter meshFilter = terrainObject.GetComponent<MeshFilter>();
            // The mesh is reused across updates and created only the first time.
            Mesh mesh = meshFilter.sharedMesh;
            if (mesh == null)
            {
                mesh = new Mesh();
                meshFilter.sharedMesh = mesh;
            }
            // Cleared first, so old triangles never refer past the new vertex count. Triangles are
            // assigned last for the same reason.
            mesh.Clear();
            mesh.vertices = vertices.ToArray();
            mesh.normals = normals.ToArray();
            mesh.uv = atlasCoordinates1.ToArray();
            mesh.uv2 = atlasCoordinates2.ToArray();
            mesh.tangents = tangents;
            mesh.colors = colors;
            mesh.triangles = indices.ToArray();
        }

        #region Private methods

        static Vector2 AtlasTile(TextureType texture)
        {
            int index = (int)texture;
            // E.g. texture index 6 gives (2, 1) / 4 = (0.5, 0.25), the tile's lower corner.
            return new Vector2(index % AtlasTiles, index / AtlasTiles) / AtlasTiles;
        }

        int LocalVertex(int vertex, List<Vector3> vertices, List<Vector3> normals, List<Vector2> atlasCoordinates1,
            List<Vector2> atlasCoordinates2, List<Vector2> atlasCoordinates3, List<Color> colors,
            Vector2 tile1, Vector2 tile2, Color blend, float tiling)
        {
            int local;
            // A vertex already used by this cell's triangles keeps its index.
            if (m_localVertices.TryGetValue(vertex, out local))
                return local;

            Vector3 position = m_masterGrid.Vertices[vertex];
            local = vertices.Count;
            vertices.Add(position);
            normals.Add(Vector3.zero);
            atlasCoordinates1.Add(tile1);
            atlasCoordinates2.Add(tile2);
            // Taken from world x and z, so the tiling runs on across cell borders.
            atlasCoordinates3.Add(new Vector2(position.x * tiling, position.z * tiling));
            colors.Add(blend);
            m_localVertices.Add(vertex, local);
            return local;
        }

        #endregion
    }
}
