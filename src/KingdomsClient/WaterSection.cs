/*
 * Keeps the set of water cells in one section and redraws them pool by pool. Cells are added and
 * removed freely. Update throws away every existing WaterMesh, asks the WaterLevelManager which
 * pool each cell belongs to, and creates one mesh per pool index. It gives each mesh the pool's
 * level and surface height, adds the cells, and finally builds every mesh under the section's
 * parent transform.
 */
#region Using directives

using System.Collections.Generic;

using UnityEngine;

#endregion

namespace KingdomsClient
{
    public class WaterSection
    {
        #region Public constants

        public const float WaterOffset = 1.0f;

        #endregion Public constants

        #region Private attributes

        private readonly TerrainMasterGrid m_terrainMasterGrid;
        private readonly WaterRendering m_waterRendering;
        private readonly int m_x;
        private readonly int m_y;
        private readonly Transform m_parent;
        /// <summary>
        /// Maps a pool index to its mesh. Destroy empties it and each Update refills it.
        /// </summary>
        private readonly Dictionary<int, WaterMesh> m_mapHeighWaterMeshes = new Dictionary<int, WaterMesh>();
        private readonly HashSet<ClientGridCell> m_waterCells = new HashSet<ClientGridCell>();
        #endregion Private attributes

        #region Constructors

        public WaterSection(WaterRendering waterRendering, int x, int y, TerrainMasterGrid terrainMasterGrid, Transform parent)
        {
            m_x = x;
            m_y = y;
            m_terrainMasterGrid = terrainMasterGrid;
            m_parent = parent;
            m_waterRendering = waterRendering;
        }

        #endregion Constructors

        #region Public properties

        public WaterRendering WaterRendering
        {
            get
            {
                return m_waterRendering;
            }
        }

        #endregion Public properties

        #region Public methods

        public void Destroy()
        {
            foreach (KeyValuePair<int, WaterMesh> itor in m_mapHeighWaterMeshes)
            {
                itor.Value.Destroy();
            }

            m_mapHeighWaterMeshes.Clear();
        }

        public void AddWaterToPools(ClientGridCell cell)
        {
            m_waterCells.Add(cell);
        }

        public void RemoveWaterFromPools(ClientGridCell cell)
        {
            m_waterCells.Remove(cell);
        }

        /// <summary>
        /// Returns the live set, so changes made by callers affect the section directly.
        /// </summary>
        public HashSet<ClientGridCell> GetCells()
        {
            return m_waterCells;
        }

        public void Update(WaterLevelManager waterLevelManager)
        {
            // Every Update first discards all meshes and their waterfalls, then rebuilds from
            // scratch.
            Destroy();
            int a = 0;
            foreach (ClientGridCell cell in m_waterCells)
            {
                int index = waterLevelManager.GetIndexOfWaterpool(cell);
                // Cells without a pool (a negative index) are not drawn.
                if (index >= 0)
                {
                    if (!m_mapHeighWaterMeshes.ContainsKey(index))
                    {
                        // The counter a numbers the meshes created in this Update and ends up in
                        // each mesh object's name.
                        m_mapHeighWaterMeshes[index] = new WaterMesh(this, m_x, m_y, a, m_terrainMasterGrid, waterLevelManager.GetIsSeaByPoolIndex(index), waterLevelManager);
                        ++a;
                    }
                    WaterMesh water = m_mapHeighWaterMeshes[index];
                    water.WaterLevel = waterLevelManager.GetLevelByPoolIndex(index);
                    // Lake pools float WaterOffset above the pool height, so 7.5 becomes 8.5; sea
                    // pools sit at a fixed 3.0. Both values are assigned again, unchanged, for
                    // every cell of the pool.
                    if (!waterLevelManager.GetIsSeaByPoolIndex(index))
                    {
                        water.WaterHeight = waterLevelManager.GetHeightByPoolIndex(index) + WaterOffset;
                    }
                    else
                    {
                        water.WaterHeight = 3.0f;
                    }
                    water.AddWaterCell(cell);
                }
            }
            foreach (WaterMesh water in m_mapHeighWaterMeshes.Values)
            {
                water.Update(m_parent);
            }
        }

        #endregion Public methods
    }
}
