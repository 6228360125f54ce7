/*
 * Moves a grid of flat cloud-shadow objects across the map. When cloud shadows are enabled and the
 * grid size is positive, the constructor instantiates one random model per grid cell, with a
 * random position inside that cell and a random rotation and scale. FrameSteap advances every
 * cloud by the configured velocity each call. It respawns clouds that pass the far x limit back at
 * x = -250 within their row's z band, and shifts their displayed z by camera zoom. Destroy removes
 * all cloud objects.
 */
using UnityEngine;
using System.Collections.Generic;


namespace KingdomsClient
{
    public class CloudShadow
    {
        #region Public Methods
        public CloudShadow(ClientRealm realm, Transform parent)
        {
            // When disabled, no clouds are made and m_realm stays null; FrameSteap then loops over
            // an empty list.
            if (Client.PlatformQualitySettings.CloudShadows && ClientRealm.ClientCloudShadowSettings.CloudWidth > 0 && ClientRealm.ClientCloudShadowSettings.CloudHeight > 0)
            {
                m_realm = realm;
                KingdomsRealm.ClientRegionGrid grid = realm.ClientRealmState.RegionGrid as KingdomsRealm.ClientRegionGrid;
                // The spawn area spans four region widths in x and two region heights in z. Each
                // cloud cell is that size divided by the grid size, for example 2000 / 10 = 200
                // units.
                m_sizeWorld = new Vector3(grid.WorldRegionSizeX * 4, 0, grid.WorldRegionSizeY * 2);
                float stepX = m_sizeWorld.x / ClientRealm.ClientCloudShadowSettings.CloudWidth;
                float stepY = m_sizeWorld.z / ClientRealm.ClientCloudShadowSettings.CloudHeight;
                for (int y = 0; y < ClientRealm.ClientCloudShadowSettings.CloudHeight; y++)
                {
                    for (int x = 0; x < ClientRealm.ClientCloudShadowSettings.CloudWidth; x++)
                    {
                        var cloud = new Cloud();
                        GameObject[] g = ClientRealm.ClientCloudShadowSettings.CloudShadowModels;
                        cloud.m_go = Object.Instantiate(g[Random.Range(0, g.Length)]);
                        cloud.m_go.transform.parent = parent;
                        cloud.m_go.name += " " + x + " " + y;
                        cloud.m_y = y;
                        // Within its cell a cloud starts 25% to 50% across in x and 15% to 70% in
                        // z. With stepX = 200, the cloud at x = 3 lands between 650 and 700.
                        cloud.m_pos.x = Random.Range(stepX * x + stepX * 0.25f, stepX * x + stepX * 0.5f);
                        cloud.m_pos.y = m_height;
                        cloud.m_pos.z = Random.Range(stepY * y + stepY * 0.15f, stepY * y + stepY * 0.7f);
                        cloud.m_go.transform.localRotation = Quaternion.Euler(0, Random.Range(-ClientRealm.ClientCloudShadowSettings.RangAngle, ClientRealm.ClientCloudShadowSettings.RangAngle), 0);
                        cloud.m_go.transform.localPosition = cloud.m_pos;
                        // A zero y scale flattens the model, and the random x/z scale is reduced
                        // by 10%.
                        cloud.m_go.transform.localScale = new Vector3(Random.Range(ClientRealm.ClientCloudShadowSettings.CloudShadowScaleMin.x, ClientRealm.ClientCloudShadowSettings.CloudShadowScaleMax.x), 0, Random.Range(ClientRealm.ClientCloudShadowSettings.CloudShadowScaleMin.z, ClientRealm.ClientCloudShadowSettings.CloudShadowScaleMax.z)) * 0.9f;
                        m_clouds.Add(cloud);
                    }
                }
                // The wrap limit used by FrameSteap is three region widths, narrower than the
                // spawn area.
                m_sizeWorld = new Vector3(grid.WorldRegionSizeX * 3, 0, grid.WorldRegionSizeY * 2);
            }
        }

        public void Destroy()
        {
            foreach (Cloud cloud in m_clouds)
            {
                Object.Destroy(cloud.m_go);
            }
            m_clouds.Clear();
        }

        public void FrameSteap()
        {
            for (int i = 0; i < m_clouds.Count; i++)
            {
                Cloud currentCloud = m_clouds[i];
                currentCloud.m_pos += Time.deltaTime * ClientRealm.ClientCloudShadowSettings.CloudShadowVelocity;
                // Past sizeWorld.x + 500, a cloud restarts at x = -250 in the z band of its own
                // row, with a new rotation and scale.
                if (currentCloud.m_pos.x > m_sizeWorld.x + 500)
                {
                    float stepY = m_sizeWorld.z / ClientRealm.ClientCloudShadowSettings.CloudHeight;
                    currentCloud.m_pos.x = -250;
                    currentCloud.m_pos.y = m_height;
                    currentCloud.m_pos.z = Random.Range(stepY * currentCloud.m_y + stepY * 0.15f, stepY * currentCloud.m_y + stepY * 0.7f);
                    currentCloud.m_go.transform.localPosition = currentCloud.m_pos;
                    currentCloud.m_go.transform.localRotation = Quaternion.Euler(0, Random.Range(-ClientRealm.ClientCloudShadowSettings.RangAngle, ClientRealm.ClientCloudShadowSettings.RangAngle), 0);
                    currentCloud.m_go.transform.localScale = new Vector3(Random.Range(ClientRealm.ClientCloudShadowSettings.CloudShadowScaleMin.x, ClientRealm.ClientCloudShadowSettings.CloudShadowScaleMax.x), 0, Random.Range(ClientRealm.ClientCloudShadowSettings.CloudShadowScaleMin.z, ClientRealm.ClientCloudShadowSettings.CloudShadowScaleMax.z)) * 0.9f;
                }
                // Display z is the logical z plus zoom times 32 / scale z, so clouds with a
                // smaller z scale shift further. m_pos itself is left unchanged.
                currentCloud.m_go.transform.localPosition = new Vector3(currentCloud.m_pos.x, currentCloud.m_pos.y, currentCloud.m_pos.z + m_realm.ClientRealmState.CameraNormalisedZoom * (32f / currentCloud.m_go.transform.localScale.z));
            }
        }
        #endregion
        #region Properties

        private class Cloud
        {
            public GameObject m_go;
            /// <summary>
            /// Logical position, kept separate from the zoom-adjusted display position.
            /// </summary>
            public Vector3 m_pos;
            /// <summary>
            /// Grid row, used to keep the respawn z within the same band.
            /// </summary>
            public int m_y;
        }

        private const float m_height = 10;
        private readonly List<Cloud> m_clouds = new List<Cloud>();
        private Vector3 m_sizeWorld;
        private readonly ClientRealm m_realm;
        #endregion
    }
}
