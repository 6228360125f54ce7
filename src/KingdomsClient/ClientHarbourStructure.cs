/*
 * Displays a harbour with three fishing boats, their parking markers, and a model height that
 * follows the water level. CreateDisplay rebuilds the boats and gathers the markers. After the
 * realm loads, OnPostRealmDeserialize sets each boat navigating, circling or docked according to
 * the cell's extracting actions. Every frame the boats are updated with the cell's tier and the
 * model rises or falls with the water. Ruined harbours get no boats and no height tracking.
 */
using System.Collections.Generic;
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
{
    public class ClientHarbourStructure : ClientStructure
    {
        public const int MaxFishingBoats = 3;
        /// <summary>
        /// Filled by CreateDisplay from the markers named "RE_harbour_boat_position_01" to "_03";
        /// an entry is null when its marker is missing.
        /// </summary>
        private readonly Transform[] m_parkingTransforms = new Transform[MaxFishingBoats];
        private readonly List<ClientFishingBoat> m_fishingBoats = new List<ClientFishingBoat>();

        public ClientHarbourStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
        }

        #region Overrides

        public override void OnPostRealmDeserialize()
        {
            if (GridCell.IsRuined)
            {
                return;
            }
            // Indexes m_fishingBoats up to MaxFishingBoats, so CreateDisplay must already have
            // created the boats; ruined harbours have none and return above.
            AssignBoatActions();
        }

        public Transform[] ParkingTransforms
        {
            get { return m_parkingTransforms; }
        }

        public override void DestroySelf()
        {
            base.DestroySelf();
 
            foreach (var fishingBoat in m_fishingBoats)
            {
                fishingBoat.Destroy();
            }
            m_fishingBoats.Clear();
        }

        public override void FrameStepUpdate()
        {
            base.FrameStepUpdate();

            // Get tier
            var tier = GridCell.Tier + 1;

            // Update boat
            foreach (var fishingBoat in m_fishingBoats)
            {
                // Boats receive the cell's tier plus one.
                fishingBoat.FrameStepUpdate(tier);
            }
            // update the pension height
            if (Model != null && !GridCell.IsRuined)
            {
                // The lift is CellLevelHeight / 5 * 0.8 per unit of max(0, align - (global -
                // local)). For example, align 2, global 3 and local 2 give 1 unit, and a
                // CellLevelHeight of 5 then lifts the model by 0.8.
                Model.transform.position = ClientGridCell.Position + Vector3.up * (ClientRealm.TerrainSettings.CellLevelHeight / 5.0f) * 0.8f * Mathf.Max(0, (ClientGridCell.GlobalWaterLevelAlign - (ClientGridCell.GlobalWaterLevel - ClientGridCell.LocalWaterLevel)));
            }
        }

        public override void CreateDisplay()
        {
            base.CreateDisplay();
            // Delete preexisting boats
            foreach (var fishingBoat in m_fishingBoats)
            {
                // Old boats are destroyed first, so repeated calls never leave more than three.
                fishingBoat.Destroy();
            }
            m_fishingBoats.Clear();

            if (GridCell.IsRuined)
            {
                return;
            }

            // Create boats
            for (int i = 0; i < MaxFishingBoats; i++)
            {
                m_fishingBoats.Add(new ClientFishingBoat(this, i, ClientRealmState.ClientRealm.MobilesGroupNode));
            }

            // Rotate
            Vector3 oldRotation = Model.transform.rotation.eulerAngles;
            // Turns the model to the cell's stored direction minus 90 degrees, keeping its x and z
            // tilt.
            int newRotation = HexDirection.ToUnityDegrees(Common.Direction) - 90;
            Model.transform.rotation = Quaternion.Euler(new Vector3(oldRotation.x, newRotation, oldRotation.z));

            Transform bannerTransform = Model.transform.Find("MastersBanner");
            if (bannerTransform)
            {
                // The banner is reset to world rotation zero after the model turns, so it does not
                // follow the model's heading.
                bannerTransform.rotation = Quaternion.Euler(0, 0, 0);
            }

            // Force to ground position
            Vector3 position = ClientGridCell.Position;
            // Places the model 0.33 above the cell position; FrameStepUpdate later replaces this
            // with the water-based height.
            position.y += 0.33f;
            Model.transform.position = position;

            // Gather parking marker transforms
            for (int i = 0; i < m_parkingTransforms.Length; i++)
            {
                // Names are built as "..._0" plus i + 1, so this pattern holds for up to nine
                // markers.
                ParkingTransforms[i] = TransformHelpers.FindIncludingInactive(Model.transform, "RE_harbour_boat_position_0" + (i + 1));
            }
        }

        #endregion

        #region Internal

        private void AssignBoatActions()
        {
            // The first three extracting actions map to boats 0 to 2, and boats with no action are
            // docked.
            var fishingActions = ClientRealmState.GetCellActionsInvolving(GridCell, CellActionType.Extracting);
            for (int i = 0; i < MaxFishingBoats; i++)
            {
                if (i < fishingActions.Count)
                {
                    var action = fishingActions[i];
                    var targetPath = action.TargetCell.GeneratePathFrom(action.SourceCell, true, true);
                    // A null path leaves that boat in whatever state it already had.
                    if (targetPath != null)
                    {
                        // Allows four seconds per path step. With a 5-cell path, a boat whose
                        // action started under 20 seconds ago is still travelling; otherwise it
                        // circles the target cell.
                        if (action.EventTimer.SecondsPassed < targetPath.Count * 4f)
                        {
                            m_fishingBoats[i].SetNavigating(targetPath, action.EventTimer);
                        }
                        else
                        {
                            m_fishingBoats[i].SetCircling(action.TargetCell, action.EventTimer);
                        }
                    }
                }
                else
                {
                    m_fishingBoats[i].SetDocked();
                }
            }
        }

        #endregion
    }
}
