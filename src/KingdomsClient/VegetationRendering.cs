using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Scatters the season's vegetation models over the cells and adds them to their section's
    /// batches. Placement comes from the cell's seeded random source, so a cell looks the same
    /// on every rebuild.
    /// </summary>
    public class VegetationRendering
    {
        readonly RealmWorldRendering m_realmWorldRendering;
        readonly ClientHexGrid m_hexGrid;
        readonly Dictionary<GameObject[], BatchModelInfo[]> m_modelInfos = new Dictionary<GameObject[], BatchModelInfo[]>();

        public VegetationRendering(RealmWorldRendering realmWorldRendering, ClientHexGrid hexGrid)
        {
            m_realmWorldRendering = realmWorldRendering;
            m_hexGrid = hexGrid;
        }

        /// <summary>
        /// Places the cell's vegetation, keeps the points on the cell and batches the models.
        /// </summary>
        public void Update(RealmRenderingSection section, ClientGridCell cell, System.Random rand)
        {
            int count;
            GameObject[] models = GetModels(cell, out count);
            cell.VegetationPoints = new List<GridCellVegetationPoint>();
            if (models == null || models.Length == 0 || count <= 0)
                return;

            BatchModelInfo[] infos;
            if (!m_modelInfos.TryGetValue(models, out infos))
            {
                infos = m_realmWorldRendering.CreateModelInfos(models);
                m_modelInfos.Add(models, infos);
            }

            ClientVegetationSetup settings = ClientRealm.VegetationSettings;
            List<Vector3> polygon = m_realmWorldRendering.MasterGrid.GetPolygonFromCell(cell);
            for (int i = 0; i < count; i++)
            {
                GridCellVegetationPoint point = new GridCellVegetationPoint
                {
                    ModelIndex = rand.Next(models.Length),
                    Position = RandomPointOnTop(cell, polygon, rand),
                    Rotation = (float)rand.NextDouble() * 360f,
                    Scale = Mathf.Lerp(settings.MinScale, settings.MaxScale, (float)rand.NextDouble()),
                    Colour = Color.Lerp(settings.ColourVariationA, settings.ColourVariationB, (float)rand.NextDouble()),
                    FlipX = rand.Next(2) == 0
                };
                RealmWorldRendering.HeightCorrect(ref point.Position);
                point.TerrainAngle = RealmWorldRendering.AjustOrientationAtTerrain(ref point.Position);
                cell.VegetationPoints.Add(point);

                section.AddModelsToBatch(infos[point.ModelIndex], point.Position, point.Rotation, Vector3.one * point.Scale,
                    point.Colour, point.FlipX, (int)RealmWorldRendering.ELayer.Default, point.TerrainAngle);
            }
        }

        /// <summary>
        /// Cells that became playable or locked change what is drawn, so every section's batches
        /// are rebuilt.
        /// </summary>
        public void OnCellLocksUpdated()
        {
            foreach (ClientRegion region in m_hexGrid.RegionGrid.Regions)
            {
                foreach (RealmRenderingSection section in region.RenderSections)
                {
                    section.SetBatchesDirty(null);
                }
            }
        }

        public void Destroy()
        {
            m_modelInfos.Clear();
        }

        /// <summary>
        /// Forests and stumps carry the most; grass grows with the grass level; wheat is drawn as
        /// models only when the wheat shells are off.
        /// </summary>
        GameObject[] GetModels(ClientGridCell cell, out int count)
        {
            ClientVegetationSetup settings = ClientRealm.VegetationSettings;
            int grassCount = settings.PlantsPerCell * cell.GrassLevel / Mathf.Max(1, ClientRealm.GrassSettings.NumGrassLevels);
            count = settings.PlantsPerCell;
            if (cell.IsWetLand)
                return settings.WetLandModels;

            switch (cell.CellType)
            {
                case GridCellType.DecidForest:
                    count = settings.TreesPerCell;
                    return settings.DecidTreeModels;
                case GridCellType.PineForest:
                    count = settings.TreesPerCell;
                    return settings.PineTreeModels;
                case GridCellType.DecidStumps:
                    return settings.DecidStumpModels;
                case GridCellType.PineStumps:
                    return settings.PineStumpModels;
                case GridCellType.Crop:
                    return Client.PlatformQualitySettings.WheatHighQuality ? null : settings.WheatModels;
                case GridCellType.Sand:
                    return settings.SandModels;
                case GridCellType.Barren:
                case GridCellType.Riverbed:
                    return settings.BarrenModels;
                default:
                    count = grassCount;
                    return settings.GrassModels;
            }
        }

        /// <summary>
        /// A uniform point on the flat top: a random one of the six triangles around the centre,
        /// then a random point inside it.
        /// </summary>
        static Vector3 RandomPointOnTop(ClientGridCell cell, List<Vector3> polygon, System.Random rand)
        {
            int corner = rand.Next(6);
            float u = (float)rand.NextDouble();
            float v = (float)rand.NextDouble();
            if (u + v > 1f)
            {
                u = 1f - u;
                v = 1f - v;
            }
            Vector3 centre = cell.Position;
            return centre + (polygon[corner] - centre) * u + (polygon[(corner + 1) % 6] - centre) * v;
        }
    }
}
