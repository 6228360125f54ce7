/*
 * Displays an enemy watchtower and switches on its flag and particle effects during frame updates.
 * The first time the tower connects to the castle, it pans the camera there once. The pan's
 * completion callback selects the tower's cell and shows a message if the cell is flooded.
 * Removing the tower also removes its "guardTower" icon from the UI.
 */
using UnityEngine;
using KingdomsRealm;
 
namespace KingdomsClient
{
    public class ClientEnemyTowerStructure : ClientStructure
    {
        public ClientEnemyTowerStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
        }

        public override void CreateDisplay()
        {
            base.CreateDisplay();

            // Game performance - see DE79607 (Home - Castle ground colour flickers when 5th structure appears - low end android)
            if (Model && !Client.PlatformQualitySettings.HighQuality && Model.GetComponent<Renderer>())
            {
                // Relies on the model having a child named "RE_watchtower".
                GameObject tower = Model.transform.FindChild("RE_watchtower").gameObject;
                tower.GetComponent<Renderer>().material.renderQueue = 20000; // after other transparent objects
                GameObject flag = Model.transform.FindChild("RE_watchtower_flag").gameObject;
                if (flag)
                {
                    flag.GetComponent<Renderer>().material.renderQueue = 20000; // after other transparent objects
                }
            }
        }

        public override void FrameStepUpdate()
        {
            if (Model != null)
            {
                GameObject flagGameObject = TransformHelpers.FindIncludingInactive(Model.transform, "RE_watchtower_flag").gameObject;
                // The flag may start inactive in the model. Turning it on also enables emission on
                // every particle system under the model.
                if (!flagGameObject.activeSelf)
                {
                    flagGameObject.SetActive(true);
                    var particles = Model.GetComponentsInChildren<ParticleSystem>();
                    foreach (var particle in particles)
                    {
                        particle.enableEmission = true;
                    }
                }
            }
            // Pan camera to new structure
            if (Common.EnemyTowerInspected == false &&
                GridCell.IsPathOrEnemyTowerConnectedToCastle == true &&
                !ClientRealmState.HasPendingUnlockedContent &&
                !ClientRealmState.UIManager.GamePanelManager.HasActiveModalPanel &&
                ClientRealmState.TryPanCamera(ClientGridCell.Position + new Vector3(-7.0f, 0.0f, 60.0f), 2.0f, 0.0f, OnCameraPanComplete))
            {
                // TryPanCamera is tested last, so a pan starts only for an uninspected tower
                // connected to the castle, with no pending unlocked content and no modal panel
                // open. The inspected order and flag are set only once the pan starts, which stops
                // it repeating.
                ClientRealmState.IssueEnemyTowerInspectedOrder(this);
                Common.EnemyTowerInspected = true;
            }
            base.FrameStepUpdate();
        }
        public override void DestroySelf()
        {
            // The realm state may not be a client realm state, in which case there is no UI icon
            // to remove.
            if (RealmState as ClientRealmState != null) 
            {
                ((ClientRealmState)RealmState).UIManager.TryRemoveGridCellIcon(ClientGridCell, "guardTower");
            }

            base.DestroySelf();
        }

        private void OnCameraPanComplete()
        {
            ClientRealmState.ForceChangeSelection(new CellSelection(ClientGridCell, ClientRealmState));
            if (ClientGridCell.IsFlooded)
            {
                ClientRealmState.ShowMessage(LocalizedStringID.EnemyTower_Message_Flooded);
            }
        }
    }
}
