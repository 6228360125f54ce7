/*
 * Places a region name plate near a tower cell on the hex grid. The constructor shows the plate
 * and writes the region name into its label. Update repositions the plate on each call, using the
 * cell's neighbours, the plate's offset and the UI scale.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class RegionPlateGridCellIcon : GridCellIcon
    {
        public RegionPlateGridCellIcon(ClientRealmState clientRealmState, GameObject panel, GameObject prefab, ClientGridCell towerCell, string id, IconType iconType, string regionName)
            : base(clientRealmState, panel, prefab, towerCell, Vector3.zero, id, iconType, Color.white, Vector2.one, true ,0 , false)
        {
            NGUIHelpers.SetActive(GameObject, true);
            UILabel newLabel = TransformHelpers.FindIncludingInactive(GameObject.transform, "Label").GetComponent<UILabel>();
            NGUIHelpers.SetActive(newLabel.gameObject, true);
            // The label goes one depth above the background sprite so the text draws on top of it.
            newLabel.depth = TransformHelpers.FindIncludingInactive(GameObject.transform, "Background").GetComponent<UISprite>().depth + 1;
            newLabel.text = "<BULLET> " + regionName + " <BULLET>";
            
        }

        public override void Update()
        {
            // Stays at the cell's own centre when neither branch below chooses another position.
            var referencePosition = Cell.NGUIPosition(UIAnchor.Side.Center);
            {
                var neighbour = (ClientGridCell)Cell.NeighboursIncludingHardLocked[0];
                // If neighbour 0 exists and is locked in any way, the plate moves on to neighbour
                // 0's own neighbour 0 when present. From there it moves to that cell's neighbour 1
                // when present.
                if (neighbour != null && neighbour.LockType != GridCellLockingType.Unlocked)
                {
                    var newNeighbour = (ClientGridCell)neighbour.NeighboursIncludingHardLocked[0];
                    if (newNeighbour != null)
                    {
                        neighbour = newNeighbour;
                    }

                    if (neighbour.NeighboursIncludingHardLocked[1] != null)
                    {
                        neighbour = (ClientGridCell)neighbour.NeighboursIncludingHardLocked[1];
                    }

                    referencePosition = neighbour.NGUIPosition(UIAnchor.Side.Center);
                }
                else
                {
                    // Otherwise, with neighbours 1 and 2 both present, the cell four rows down (Y
                    // + 4) is used at the tower's own x. If that cell is missing, the midpoint of
                    // neighbours 1 and 2 is used.
                    neighbour = (ClientGridCell)Cell.NeighboursIncludingHardLocked[1];
                    var backwardsNeighbour = (ClientGridCell)Cell.NeighboursIncludingHardLocked[2];
                    if (neighbour != null && backwardsNeighbour != null)
                    {
                        var oneBelow = (ClientGridCell)Cell.HexGrid.GetCell(Cell.X, Cell.Y + 4);
                        if (oneBelow != null)
                        {
                            referencePosition = oneBelow.NGUIPosition(UIAnchor.Side.Center);
                            referencePosition.x = Cell.NGUIPosition(UIAnchor.Side.Center).x;
                        }
                        else
                        {
                            referencePosition = Vector3.Lerp(
                            neighbour.NGUIPosition(UIAnchor.Side.Center),
                            backwardsNeighbour.NGUIPosition(UIAnchor.Side.Center),
                            0.5f);
                        }
                    }
                }
            }

            // The offset is divided by the UI scale; for example, an x offset of 20 at scale 2
            // moves the plate 10 units.
            referencePosition.x += (Offset.x / NGUIHelpers.UIScale);
            referencePosition.y += (Offset.y / NGUIHelpers.UIScale);
            
            //the z-distance has to be high enough for the buildingplates to show
            GameObject.transform.localPosition = new Vector3(referencePosition.x, referencePosition.y, 10f);
        }
    }
}
