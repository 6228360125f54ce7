/*
 * Places one harbour boat each frame from the state its owner sets. SetNavigating, SetCircling and
 * SetDocked only store a state with its path, target cell and timer. FrameStepUpdate reads them,
 * together with the harbour's tier, to show either the docked or the sailing model and to move it.
 * Both models are made once and start hidden, and they stay until Destroy removes them.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// One of a harbour's boats. Docked it lies at its parking marker; fishing, it sails the
    /// water path to the fishing cell at four seconds a cell, then circles the cell until the
    /// action ends. A harbour of tier n shows n boats.
    /// </summary>
    public class ClientFishingBoat
    {
        /// <summary>
        /// A navigating boat moves forward one path cell for every four seconds on its timer.
        /// </summary>
        const float SecondsPerCell = 4f;
        /// <summary>
        /// The seconds one full lap around the fishing cell takes.
        /// </summary>
        const float CirclingSeconds = 12f;

        enum State
        {
            Docked,
            Navigating,
            Circling
        }

        readonly ClientHarbourStructure m_harbour;
        readonly int m_index;
        readonly GameObject m_sailingBoat;
        readonly GameObject m_dockedBoat;
        State m_state;
        /// <summary>
        /// Read while navigating and ignored while circling.
        /// </summary>
        List<GridCell> m_path;
        GridCell m_target;
        EventTimer m_timer;

        public ClientFishingBoat(ClientHarbourStructure harbour, int index, Transform parent)
        {
            m_harbour = harbour;
            m_index = index;
            m_sailingBoat = CreateModel(ClientRealm.BoatsSettings.FishingBoatModels, parent);
            m_dockedBoat = CreateModel(ClientRealm.BoatsSettings.DockedBoatModels, parent);
            // A new boat starts docked, with no path, target or timer.
            SetDocked();
        }

        public void SetNavigating(List<GridCell> path, EventTimer timer)
        {
            m_state = State.Navigating;
            m_path = path;
            m_timer = timer;
        }

        public void SetCircling(GridCell target, EventTimer timer)
        {
            m_state = State.Circling;
            m_target = target;
            m_timer = timer;
        }

        public void SetDocked()
        {
            m_state = State.Docked;
            m_path = null;
            m_target = null;
            m_timer = null;
        }

        public void FrameStepUpdate(int tier)
        {
            // Boat indices start at zero, so tier 2 shows boats 0 and 1 and hides both models of
            // boat 2.
            bool visible = m_index < tier;
            bool sailing = visible && m_state != State.Docked;
            SetActive(m_sailingBoat, sailing);
            SetActive(m_dockedBoat, visible && !sailing);
            if (!visible)
                return;

            if (!sailing)
            {
                // The harbour needs a parking marker at this boat's index. The docked model is
                // copied onto it every frame, so moving the marker moves the boat.
                Transform parking = m_harbour.ParkingTransforms[m_index];
                if (m_dockedBoat != null && parking != null)
                {
                    m_dockedBoat.transform.position = parking.position;
                    m_dockedBoat.transform.rotation = parking.rotation;
                }
                return;
            }

            if (m_sailingBoat == null)
                return;

            Vector3 position;
            Vector3 heading;
            if (m_state == State.Navigating && m_path.Count > 1)
            {
                // The path runs from the harbour to the fishing cell.
                float along = Mathf.Clamp(m_timer.SecondsPassed / SecondsPerCell, 0f, m_path.Count - 1.001f);
                // along counts the path cells passed and is clamped just below the last index, so
                // segment + 1 stays inside the path. For a three-cell path after 6 seconds, along
                // is 1.5 and segment is 1, so the boat is halfway from cell 1 to cell 2.
                int segment = (int)along;
                Vector3 from = WaterPosition(m_path[segment]);
                Vector3 to = WaterPosition(m_path[segment + 1]);
                position = Vector3.Lerp(from, to, along - segment);
                heading = to - from;
            }
            else
            {
                // A navigating boat whose path has fewer than two cells circles the path's last
                // cell.
                GridCell target = m_state == State.Circling ? m_target : m_path[m_path.Count - 1];
                // The index moves each boat a third of a lap on, so boats 0, 1 and 2 circle 120
                // degrees apart.
                float angle = (m_timer.SecondsPassed / CirclingSeconds + m_index / 3f) * 2f * Mathf.PI;
                float radius = ClientRealm.TerrainSettings.CellInnerRadius * 0.5f;
                Vector3 offset = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
                position = WaterPosition(target) + offset * radius;
                // Anticlockwise around the cell.
                heading = new Vector3(-offset.z, 0f, offset.x);
            }

            m_sailingBoat.transform.position = position;
            // LookRotation needs a direction that is not zero, and two path cells at the same
            // position give a zero one. In that case the boat keeps its last rotation.
            if (heading.sqrMagnitude > 0f)
                m_sailingBoat.transform.rotation = Quaternion.LookRotation(heading, Vector3.up);
        }

        public void Destroy()
        {
            if (m_sailingBoat != null)
                Object.Destroy(m_sailingBoat);
            if (m_dockedBoat != null)
                Object.Destroy(m_dockedBoat);
        }

        GameObject CreateModel(GameObject[] models, Transform parent)
        {
            if (models == null || models.Length == 0)
                return null;
            // Boats take the models in turn by index, so with two models boat 2 reuses model 0.
            GameObject boat = (GameObject)Object.Instantiate(models[m_index % models.Length]);
            boat.transform.parent = parent;
            boat.SetActive(false);
            return boat;
        }

        static void SetActive(GameObject boat, bool active)
        {
            // Changes the object only when the state differs, because this runs every frame.
            if (boat != null && boat.activeSelf != active)
                boat.SetActive(active);
        }

        static Vector3 WaterPosition(GridCell cell)
        {
            // Every cell passed in must be a ClientGridCell, or the cast throws
            // InvalidCastException.
            ClientGridCell clientCell = (ClientGridCell)cell;
            Vector3 position = clientCell.Position;
            position.y = clientCell.WaterHeight;
            return position;
        }
    }
}
