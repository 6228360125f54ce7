/*
 * Builds the visual for a dam cell out of six wall pieces, one per hex side, hung under the
 * structure's model. CreateDisplay hides the model's own meshes and creates the pieces once. It
 * then passes each piece through SetWallModel, which swaps in a normal or tall variant, tints it
 * with the model's colour and positions it. RequiresCornerPiece checks the neighbouring cell one
 * side round to decide whether each wall shows its corner child. Ruined cells take their meshes
 * from the ruined structure settings in every step.
 */
using UnityEngine;
using System;
using KingdomsRealm;
 
namespace KingdomsClient
{
    public class ClientDamStructure : ClientStructure
    {
        /// <summary>
        /// One wall piece per hex direction, indexed by direction 0 to 5; entries stay null until
        /// CreateDisplay instantiates them.
        /// </summary>
        private readonly GameObject[] m_damWalls = new GameObject[6];

        public ClientDamStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
        }

        public override void CreateDisplay()
        {
            base.CreateDisplay();

            ClientStructuresLoad loader = GridCell.IsRuined ? ClientRealm.RuinedStructureSettings : ClientRealm.StructureSettings;

            MeshRenderer rendererDam = Model.GetComponent<MeshRenderer>();
            // Without a renderer on the model there is no colour to copy, so no walls are built or
            // updated.
            if (rendererDam == null)
            {
                return;
            }

            Color colourDam = rendererDam.material.color;

            // A single child marks a model with no wall pieces yet. After six pieces are parented
            // the count exceeds one, so later calls on the same model skip creation and reuse
            // m_damWalls.
            if (Model.transform.childCount == 1)
            {
                Model.GetComponent<MeshRenderer>().enabled = false;
                Model.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = false;

                GameObject oType = loader.GetDamWallStructure(false, false);
                if (oType != null)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        GameObject go = (GameObject)UnityEngine.Object.Instantiate(oType);
                        go.transform.parent = Model.transform;
                        go.name = "Wall Piece";
                        m_damWalls[i] = go;
                    }
                }
            }

            // Entries are null when the wall prefab was missing at creation.
            for (int i = 0; i < 6; i++)
            {
                GameObject go = m_damWalls[i];

                if (go == null)
                {
                    continue;
                }

                SetWallModel(go, i, true, false, colourDam);
            }
        }

        private void SetWallModel(GameObject go, int direction, bool active, bool isTall, Color colour)
        {
            ClientStructuresLoad loader = GridCell.IsRuined ? ClientRealm.RuinedStructureSettings : ClientRealm.StructureSettings;

            go.GetComponent<MeshRenderer>().enabled = active;

            bool cornerVisible = active && RequiresCornerPiece(direction);

            if (active)
            {
                // The name records which variant is applied, for example "Normal", "NormalBurning"
                // or "TallWithCorner". Pieces start as "Wall Piece", so the first call always
                // loads a mesh, and later calls reload only when the variant changes.
                string name = (isTall ? "Tall" : "Normal") + (cornerVisible ? "WithCorner" : string.Empty + (GridCell.IsBeingBurnt ? "Burning" : string.Empty));

                if (go.name != name)
                {
                    go.name = name;
                    GameObject modelGameObject = loader.GetDamWallStructure(isTall, false);
                    if (modelGameObject != null)
                    {
                        go.GetComponent<MeshFilter>().mesh = modelGameObject.GetComponent<MeshFilter>().sharedMesh;
                        Material material = modelGameObject.GetComponent<MeshRenderer>().sharedMaterial;
                        // Reading .material after assigning the shared one gives this piece its
                        // own material instance, so the colour tint does not alter the prefab's
                        // shared material.
                        go.GetComponent<MeshRenderer>().material = material;
                        go.GetComponent<MeshRenderer>().material.color = colour;
                        go.transform.GetChild(0).GetComponent<MeshRenderer>().material.color = colour;

                        PositionWallModel(go, direction);
                    }
                }
            }
            // Runs even when the name already matches, so the corner child's visibility follows
            // cornerVisible on every call.
            SetCornerPiece(go, cornerVisible, isTall);
        }

        private void PositionWallModel(GameObject go, int direction)
        {
            go.transform.position = Model.transform.position;
            // Yaw is the hex direction's angle plus 90, wrapped to 360; a direction of 300 degrees
            // gives (90 + 300) % 360 = 30.
            go.transform.rotation = new Quaternion() { eulerAngles = new Vector3(0, (90 + HexDirection.ToUnityDegrees(direction)) % 360, 0) };
        }

        private void SetCornerPiece(GameObject wall, bool cornerVisible, bool isTall)
        {
            ClientStructuresLoad loader = GridCell.IsRuined ? ClientRealm.RuinedStructureSettings : ClientRealm.StructureSettings;

            // The wall's first child, if it has one, is its corner piece.
            GameObject go = wall.transform.childCount > 0 ? wall.transform.GetChild(0).gameObject : null;

            if (go != null)
            {
                go.GetComponent<MeshRenderer>().enabled = cornerVisible;

                if (cornerVisible)
                {
                    GameObject oType = loader.GetDamWallStructure(isTall, true);
                    if (oType != null)
                    {
                        go.GetComponent<MeshFilter>().mesh = oType.GetComponent<MeshFilter>().sharedMesh;

                        Vector3 localPosition = go.transform.localPosition;
                        // Local height is zeroed so the corner sits level with its wall.
                        go.transform.localPosition = new Vector3(localPosition.x, 0, localPosition.z);
                    }
                }
            }
        }

        private bool RequiresCornerPiece(int wallDirection)
        {
            // Rotating by -1 picks the side next to this wall. A corner is needed only when that
            // neighbour exists, is an active dam and is at the same level.
            GridCell neighbour = GridCell.Neighbours[HexDirection.Rotate(wallDirection, -1)];
            return neighbour != null && neighbour.IsActiveDam && neighbour.Level == GridCell.Level;
        }
    }
}
