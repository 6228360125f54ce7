/*
 * Drives one selection marker over a grid cell together with a height level display. The
 * constructor hides the marker. Show stores the selection item and places the marker, and Hide
 * deactivates it and drops the item. While the marker is active, each FrameStepUpdate moves it
 * again and refreshes the height display for the selected cell. After Destroy, GameObject is null,
 * so the highlight must not be used again.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class CellHighlight
    {
        private SelectionItem m_selectionItem;
        private readonly HeightLevelDisplay m_heightLevelDisplay;

        public CellHighlight(GameObject gameObject)
        {
            GameObject = gameObject;
            GameObject.SetActive(false);

            m_heightLevelDisplay = new HeightLevelDisplay();
        }

        public GameObject GameObject { get; private set; }

        public void Destroy()
        {
            m_heightLevelDisplay.Destroy();

            Object.Destroy(GameObject);
            GameObject = null;
        }

        public void ShowBlockingCells(ClientGridCell forCell)
        {
            m_heightLevelDisplay.ShowBlockingCells(forCell);
        }

        public void EnableInfoHeightLevels(bool enable)
        {
            // When an item is selected, the display is refreshed at once instead of waiting for
            // the next frame step.
            m_heightLevelDisplay.Enable = enable;

            if (m_selectionItem != null)
                m_heightLevelDisplay.Update(m_selectionItem.Cell);
        }

        public void Show(SelectionItem selectionItem)
        {
            m_selectionItem = selectionItem;

            GameObject.SetActive(true);

            UpdatePosition();
        }

        public void Hide()
        {
            GameObject.SetActive(false);
            m_selectionItem = null;
        }

        public void FrameStepUpdate(HashSet<GridCell> blockingCells = null, bool lowering = false)
        {
            // An inactive marker has no selection item after Hide, so returning here keeps the
            // update from reading a missing item.
            if (!GameObject.activeSelf)
                return;

            UpdatePosition();

            m_heightLevelDisplay.Update(m_selectionItem.Cell, blockingCells, lowering);
        }

        private void UpdatePosition()
        {
            Vector3 position = m_selectionItem.Position;
            ClientGridCell cell = m_selectionItem.Cell;

            // The diamond is found by name even when inactive. Its world y is set to the item's y
            // plus the selection height for this cell type.
            var diamond = GameObject.transform.FindIncludingInactive("RE_hex_selector_diamond").transform;
            Vector3 diamondPosition = diamond.position;
            diamondPosition.y = position.y + ClientRealm.RealmUISettings.HexSelectionHeight(cell.CellType);
            diamond.position = diamondPosition;

            // On water cells the marker rises to the pool surface. For example, a pool height of
            // 12 over a cell height of 10 adds 2.
            if (cell.HasWater)
            {
                float dif = cell.WaterPoolHeight - cell.Height;
                position.y += dif;
            }

            GameObject.transform.localScale = Vector3.one;
            // The root is then placed 51.5 units above that point, with the scale reset to one.
            GameObject.transform.position = position + new Vector3(0, 51.5f, 0);
        }
    }
}
