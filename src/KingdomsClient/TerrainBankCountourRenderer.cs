/*
 * Scatters reed and boulder models along the dry-land edges of one water cell at a time and adds
 * them to that cell's rendering-section batch. The model infos are built from the quality settings
 * on the first water cell and dropped by Destroy. A noise over world position picks the kind for
 * each edge piece. A System.Random seeded from the cell supplies the offsets, scale, colour,
 * rotation and model choice, so the same cell with the same neighbours and settings gets the same
 * layout each time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Lines the banks of water cells with reeds and boulders. Each edge of a water cell that
    /// faces dry land is cut into the setup's subdivisions; a noise over the ground decides for
    /// each piece whether it stays bare, grows reeds or holds a boulder.
    /// </summary>
    public class TerrainBankCountourRenderer
    {
        readonly RealmWorldRendering m_realmWorldRendering;
        readonly TerrainMasterGrid m_masterGrid;
        BatchModelInfo[] m_reedInfos;
        BatchModelInfo[] m_boulderInfos;

        public TerrainBankCountourRenderer(RealmWorldRendering realmWorldRendering, TerrainMasterGrid masterGrid)
        {
            m_realmWorldRendering = realmWorldRendering;
            m_masterGrid = masterGrid;
        }

        public void Update(ClientGridCell cell)
        {
            // Only water cells get bank dressing, and only on their edges facing dry neighbours.
            if (!cell.HasWater)
                return;

            ClientBankContourSetup settings = ClientRealm.BankContourSettings;
            ClientBankContourSetupQuality models = ClientRealm.BankContourSettingsQuality;
            // Both arrays are built together, so a null reed array means neither exists. After
            // Destroy, the next Update rebuilds them from the current quality settings.
            if (m_reedInfos == null)
            {
                m_reedInfos = m_realmWorldRendering.CreateModelInfos(models.ReedModels);
                m_boulderInfos = m_realmWorldRendering.CreateModelInfos(models.BoulderModels);
            }

            List<Vector3> polygon = m_masterGrid.GetPolygonFromCell(cell);
            System.Random rand = new System.Random(cell.RandomSeed);
            // At least one piece per edge, so a zero or negative EdgeSubdivisions still places one
            // item at the edge midpoint.
            int pieces = Mathf.Max(1, settings.EdgeSubdivisions);
            // In TerrainMasterGrid, the edge from corner d to corner d + 1 faces direction d. A
            // missing neighbour or a water neighbour gives no bank.
            for (int d = 0; d < 6; d++)
            {
                ClientGridCell neighbour = (ClientGridCell)cell.Neighbours[d];
                if (neighbour == null || neighbour.HasWater)
                    continue;

                for (int k = 0; k < pieces; k++)
                {
                    // Pieces sit at the middles of equal parts: with 4 pieces, at 0.125, 0.375,
                    // 0.625 and 0.875 of the way along the edge.
                    Vector3 edgePoint = Vector3.Lerp(polygon[d], polygon[(d + 1) % 6], (k + 0.5f) / pieces);
                    Vector3 inward = (cell.Position - edgePoint);
                    inward.y = 0f;
                    inward.Normalize();
                    // The noise is scaled to a percentage roll. For example, with BlankPercentage
                    // 30 and ReedPercentage 50, a roll of 20 stays bare, 60 gives reeds and 90 a
                    // boulder.
                    float roll = Mathf.PerlinNoise(edgePoint.x * settings.NoiseScale, edgePoint.z * settings.NoiseScale) * 100f;
                    // Skipped pieces draw no random numbers, so the kinds chosen upstream decide
                    // which random values later pieces receive.
                    if (roll < settings.BlankPercentage)
                        continue;

                    bool reed = roll < settings.BlankPercentage + settings.ReedPercentage;
                    BatchModelInfo[] infos = reed ? m_reedInfos : m_boulderInfos;
                    // If the chosen kind has no models, the piece stays bare instead of indexing
                    // an empty array.
                    if (infos.Length == 0)
                        continue;

                    float offset = reed ? settings.ReedsOffsetFromWater : settings.BoulderOffsetFromWater;
                    float displacement = reed ? settings.MaximumReedRandomDisplacement : settings.MaximumBoulderRandomDisplacement;
                    // Subtracting inward moves the item away from the cell centre, onto the land,
                    // by the kind's offset. A square jitter of up to the displacement is then
                    // added on x and z.
                    Vector3 position = edgePoint - inward * offset +
                        new Vector3((float)rand.NextDouble() * 2f - 1f, 0f, (float)rand.NextDouble() * 2f - 1f) * displacement;
                    Vector3 scale;
                    Color colour;
                    if (reed)
                    {
                        // One random width serves both x and z, with a separate random height, so
                        // reeds keep a round footprint.
                        float scaleX = Mathf.Lerp(settings.MinReedScaleX, settings.MaxReedScaleX, (float)rand.NextDouble());
                        scale = new Vector3(scaleX, Mathf.Lerp(settings.MinReedScaleY, settings.MaxReedScaleY, (float)rand.NextDouble()), scaleX);
                        colour = Color.Lerp(settings.ReedsColorA, settings.ReedsColorB, (float)rand.NextDouble());
                        // Reeds stand at the water surface plus ReedOffsetY; boulders sit on the
                        // cell's ground height.
                        position.y = cell.WaterHeight + settings.ReedOffsetY;
                    }
                    else
                    {
                        scale = Vector3.one * Mathf.Lerp(settings.MinRockScale, settings.MaxRockScale, (float)rand.NextDouble());
                        colour = Color.Lerp(settings.RockColorA, settings.RockColorB, (float)rand.NextDouble());
                        position.y = cell.Height;
                    }

                    // The order of the rand calls here and above fixes the layout for a given
                    // seed, so reordering them changes every placement.
                    cell.RenderingSection.AddModelsToBatch(infos[rand.Next(infos.Length)], position, (float)rand.NextDouble() * 360f, scale,
                        colour, rand.Next(2) == 0, (int)RealmWorldRendering.ELayer.Default);
                }
            }
        }

        public void Destroy()
        {
            m_reedInfos = null;
            m_boulderInfos = null;
        }
    }
}
