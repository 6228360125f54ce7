/*
 * Spins a fish model slowly around its vertical axis outside winter. Every frame it also keeps the
 * model one unit above the cell's water pool height.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientFishStructure : ClientStructure
    {
        private float m_rotation;

        public ClientFishStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell)
        {
            // Seeding Unity's shared random generator with the cell key gives each cell the same
            // starting angle on every load. It also resets the generator's state for later
            // callers.
            UnityEngine.Random.seed = (int)GridCell.Key;
            m_rotation = UnityEngine.Random.Range(0, 360);
        }

        public override void FrameStepUpdate()
        {
            base.FrameStepUpdate();

            if (Model != null)
            {
                if (ClientRealmState.Season != SeasonType.Winter)
                {
                    Vector3 rotation = Model.transform.rotation.eulerAngles;
                    // Advances one degree per second of frame time, wrapped at 360.
                    m_rotation = (m_rotation + Time.deltaTime) % 360;
                    Model.transform.rotation = new Quaternion() { eulerAngles = new Vector3(rotation.x, m_rotation, rotation.z) };
                }
                // they follow the water level.
                Vector3 pos = Model.transform.position;
                pos.y = ((ClientGridCell)GridCell).WaterPoolHeight + 1;
                Model.transform.position = pos;
            }
        }
    }
}
