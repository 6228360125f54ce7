using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Places the joins between neighbouring town residences, so that a town reads as one built
    /// area. A cell owns the joins towards its east, north-east and north-west neighbours.
    /// </summary>
    public class TownRendering
    {
        readonly Dictionary<ClientGridCell, GameObject[]> m_joins = new Dictionary<ClientGridCell, GameObject[]>();

        /// <summary>
        /// Replaces the cell's joins with those its residence and neighbours call for; ruined
        /// pairs take the ruined join.
        /// </summary>
        public void Update(ClientGridCell cell)
        {
            GameObject[] joins;
            if (!m_joins.TryGetValue(cell, out joins))
            {
                joins = new GameObject[3];
                m_joins.Add(cell, joins);
            }

            for (int direction = 0; direction < 3; direction++)
            {
                if (joins[direction] != null)
                {
                    Object.Destroy(joins[direction]);
                    joins[direction] = null;
                }

                ClientGridCell neighbour = (ClientGridCell)cell.Neighbours[direction];
                if (neighbour == null || !ClientTownLoad.IsResidence(cell.CellType) || !ClientTownLoad.IsResidence(neighbour.CellType))
                    continue;

                ClientTownLoad load = cell.IsRuined || neighbour.IsRuined ? ClientRealm.TownSettingsRuined : ClientRealm.TownSettings;
                GameObject prefab = load.GetJoinModel(cell.CellType, neighbour.CellType, direction);
                if (prefab == null)
                    continue;

                // Midway between the two cells, turned to the direction, on the lower of them.
                GameObject join = (GameObject)Object.Instantiate(prefab);
                Vector3 position = (cell.Position + neighbour.Position) * 0.5f;
                position.y = Mathf.Min(cell.Height, neighbour.Height);
                join.transform.position = position;
                join.transform.rotation = Quaternion.Euler(0f, -direction * 60f, 0f);
                join.transform.parent = cell.GroupNode;
                joins[direction] = join;
            }
        }

        public void Destroy()
        {
            foreach (GameObject[] joins in m_joins.Values)
            {
                foreach (GameObject join in joins)
                {
                    if (join != null)
                        Object.Destroy(join);
                }
            }
            m_joins.Clear();
        }
    }
}
