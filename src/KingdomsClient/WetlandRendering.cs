/*
 * Wet cells are sorted into a grid of sections by their coordinates divided by the section size.
 * AddCell and RemoveCell only change a section's cell set, and nothing drawn changes until
 * UpdateSection runs. UpdateSection frees that section's old mesh and game object and builds new
 * ones under the node of the rendering section at the same grid position. Destroy frees every
 * section's mesh and object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Draws the wet sheen over wetland cells: per rendering section one mesh of the wet cells'
    /// flat tops, lifted a little above the ground and coloured with the season's wet colour.
    /// </summary>
    public class WetlandRendering
    {
        /// <summary>
        /// Height of the sheen above the ground, so that it does not fight with the terrain.
        /// </summary>
        const float SheenOffset = 0.1f;

        /// <summary>
        /// Per-section state: the wet cells, the parent node, and the last-built object and mesh,
        /// which are null before the first build and after DestroySection.
        /// </summary>
        class Section
        {
            public readonly HashSet<ClientGridCell> Cells = new HashSet<ClientGridCell>();
            public Transform Parent;
            public GameObject GameObject;
            public Mesh Mesh;
        }

        readonly TerrainMasterGrid m_masterGrid;
        readonly int m_sectionSize;
        readonly Section[,] m_sections;

        public WetlandRendering(KingdomsRealm.HexGrid hexGrid, TerrainMasterGrid masterGrid, int sectionSize, RealmWorldRendering realmRendering)
        {
            m_masterGrid = masterGrid;
            m_sectionSize = sectionSize;
            // Integer division drops a partial section: 100 cells with a section size of 16 give 6
            // sections, covering cells 0 to 95.
            int sectionsX = hexGrid.CellCountX / sectionSize;
            int sectionsY = hexGrid.CellCountY / sectionSize;
            m_sections = new Section[sectionsX, sectionsY];
            for (int x = 0; x < sectionsX; ++x)
                for (int y = 0; y < sectionsY; ++y)
                    m_sections[x, y] = new Section { Parent = realmRendering.GetSection(x, y).GroupNode };
        }

        public void AddCell(ClientGridCell cell)
        {
            // Cell (35, 10) with section size 16 goes to section (2, 0); adding a cell twice
            // leaves one copy in the set.
            m_sections[cell.X / m_sectionSize, cell.Y / m_sectionSize].Cells.Add(cell);
        }

        public void RemoveCell(ClientGridCell cell)
        {
            m_sections[cell.X / m_sectionSize, cell.Y / m_sectionSize].Cells.Remove(cell);
        }

        /// <summary>
        /// Rebuilds the section's mesh from its wet cells; a section without any has none.
        /// </summary>
        public void UpdateSection(int x, int y)
        {
            Section section = m_sections[x, y];
            // Freeing first means a section that lost its last cell ends with nothing drawn.
            DestroySection(section);
            if (section.Cells.Count == 0)
                return;

            List<Vector3> vertices = new List<Vector3>();
            List<Color> colors = new List<Color>();
            List<int> indices = new List<int>();
            Color wetColor = ClientRealm.WaterSettingsQuality.WetColor;
            foreach (ClientGridCell cell in section.Cells)
            {
                // Offset of this cell's first corner, so the fan's indices point into its own six
                // vertices.
                int start = vertices.Count;
                foreach (Vector3 point in m_masterGrid.GetPolygonFromCell(cell))
                {
                    vertices.Add(point + Vector3.up * SheenOffset);
                    colors.Add(wetColor);
                }
                // A fan around corner 0 covers the hexagon.
                for (int i = 1; i < 5; i++)
                {
                    // For i = 1 the triangle is corners 0, 2, 1 and for i = 4 it is 0, 5, 4; this
                    // order sets the winding and so the front face.
                    indices.Add(start);
                    indices.Add(start + i + 1);
                    indices.Add(start + i);
                }
            }

            section.Mesh = new Mesh();
            section.Mesh.vertices = vertices.ToArray();
            section.Mesh.colors = colors.ToArray();
            section.Mesh.triangles = indices.ToArray();
            section.Mesh.RecalculateNormals();

            section.GameObject = new GameObject("Wetland " + x + ", " + y);
            section.GameObject.transform.parent = section.Parent;
            // Destroying the object does not free a mesh given through sharedMesh, so
            // DestroySection frees the mesh itself.
            section.GameObject.AddComponent<MeshFilter>().sharedMesh = section.Mesh;
            MeshRenderer meshRenderer = section.GameObject.AddComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = ClientRealm.WaterSettingsQuality.WetlandMaterial;
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        public void Destroy()
        {
            foreach (Section section in m_sections)
            {
                DestroySection(section);
            }
        }

        static void DestroySection(Section section)
        {
            // Unity's bool test is false for null and for destroyed objects, so a section never
            // built is skipped.
            if (section.Mesh)
                Object.Destroy(section.Mesh);
            if (section.GameObject)
                Object.Destroy(section.GameObject);
            section.Mesh = null;
            section.GameObject = null;
        }
    }
}
