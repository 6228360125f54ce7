/*
 * Builds the battle-order setup panel from its scene nodes and keeps it in step with the realm's
 * military config. The constructor wraps each power node and each numbered slot node in a
 * UIPowerItem through CreateItem, which also links the node's drag item and any PowerButton back
 * to this panel. Drag callbacks come back into the panel. A release rewrites the assigned powers
 * in the config and issues the order, then Refresh redraws every item from the config. Describe
 * fills the name and description labels for one power.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The setups tab of battle orders: the powers ("1LeftPanel/Item" + power type, unlocked ones
    /// draggable) and the army's order slots ("2RightPanel/Item0", "Item1", ...). Dropping a power
    /// on a slot puts it there, and the new order list goes to the server.
    /// </summary>
    public class PowerSetupPanel : GamePanel
    {
        /// <summary>
        /// One power or slot of the panel, with the drag item and icon of its node.
        /// </summary>
        public class UIPowerItem
        {
            public Transform Transform;
            public PowerDragDropItem DragDropItem;
            public UISprite Icon;
            public UISprite Highlight;
            /// <summary>
            /// The item's position in m_slotItems for a slot, and -1 for a power on the left.
            /// </summary>
            public int SlotIndex;
        }

        /// <summary>
        /// Keyed by power type and filled once in the constructor, with one entry per type from
        /// LastStand up to but not including Count.
        /// </summary>
        private readonly Dictionary<PowerType, UIPowerItem> m_powerItems = new Dictionary<PowerType, UIPowerItem>();
        private readonly List<UIPowerItem> m_slotItems = new List<UIPowerItem>();
        private readonly UILabel m_nameLabel;
        private readonly UILabel m_descriptionLabel;

        public PowerSetupPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.PowerSetupPanel)
        {
            Transform leftPanel = TransformHelpers.FindIncludingInactive(Transform, "1LeftPanel");
            // Each power's node is found by its enum number, so a power of value 5 needs a node
            // named "Item5".
            for (var powerType = PowerType.LastStand; powerType < PowerType.Count; ++powerType)
            {
                m_powerItems.Add(powerType, CreateItem(TransformHelpers.FindIncludingInactive(leftPanel, "Item" + (int)powerType), true, -1));
            }

            Transform rightPanel = TransformHelpers.FindIncludingInactive(Transform, "2RightPanel");
            // Slots are found in sequence until a name is missing. After Item0 and Item1 are added
            // the loop asks for "Item2", so slot indices always match list positions.
            for (Transform slot = TransformHelpers.FindIncludingInactive(rightPanel, "Item0"); slot != null; slot = TransformHelpers.FindIncludingInactive(rightPanel, "Item" + m_slotItems.Count))
            {
                m_slotItems.Add(CreateItem(slot, false, m_slotItems.Count));
            }

            m_nameLabel = GetLabel("PowerName");
            m_descriptionLabel = GetLabel("PowerDescription");
            InitialiseButton("Exit", OnExitClicked);
        }

        /// <summary>
        /// power, when not None, is the one a church offered and is described first.
        /// </summary>
        public void Setup(PowerType power)
        {
            Refresh();
            Describe(power);
        }

        public void OnLeftItemDragStart(PowerDragDropItem item)
        {
            Describe(item.Type);
        }

        public void OnLeftItemDragMove(PowerDragDropItem item)
        {
        }

        /// <summary>
        /// A power dropped on a slot takes that slot; if it was in another slot already, the two
        /// slots swap their powers.
        /// </summary>
        public void OnLeftItemDragRelease(PowerType powerType, PowerDragDropItem item, PowerDragDropItem surface)
        {
            UIPowerItem slot = m_slotItems.Find(s => s.DragDropItem == surface);
            // Drops on anything but a slot, and a None power, change nothing.
            if (slot == null || powerType == PowerType.None)
            {
                return;
            }

            var slotPowers = new List<PowerType>();
            foreach (UIPowerItem slotItem in m_slotItems)
            {
                slotPowers.Add(slotItem.DragDropItem.Type);
            }

            // Example: with slots [A, B, None] and A dropped on slot 2, previousIndex is 0, slot 0
            // takes None and slot 2 takes A, giving [None, B, A]. A power not yet in a slot simply
            // replaces what the target held.
            int previousIndex = slotPowers.IndexOf(powerType);
            if (previousIndex >= 0)
            {
                slotPowers[previousIndex] = slotPowers[slot.SlotIndex];
            }
            slotPowers[slot.SlotIndex] = powerType;

            MilitaryConfig militaryConfig = ClientRealmState.MilitaryConfig;
            // The assigned list is rebuilt from scratch in slot order, skipping empty slots. So
            // [None, B, A] is stored as [B, A], and Refresh then shows B in slot 0 and A in slot
            // 1.
            militaryConfig.ClearAssignedPowers();
            foreach (PowerType slotPower in slotPowers)
            {
                if (slotPower != PowerType.None)
                {
                    militaryConfig.AddPowerToAssignedPowers(militaryConfig.GetUnlockedPower(slotPower));
                }
            }
            // Sent only once the config holds the whole new list.
            ClientRealmState.IssuePowerConfigOrder();

            OnHoverSlot(slot, false);
            // Redraws from the config rather than from slotPowers, so the slots show what was
            // actually stored.
            Refresh();
        }

        public void OnHoverSlot(UIPowerItem slot, bool hover)
        {
            // CreateItem leaves Highlight null when the node has no "Highlight" child.
            if (slot.Highlight != null)
            {
                NGUITools.SetActive(slot.Highlight.gameObject, hover);
            }
        }

        private UIPowerItem CreateItem(Transform transform, bool left, int slotIndex)
        {
            var item = new UIPowerItem
            {
                Transform = transform,
                DragDropItem = transform.GetComponent<PowerDragDropItem>(),
                Icon = transform.GetComponent<UISprite>(),
                SlotIndex = slotIndex
            };
            Transform highlight = TransformHelpers.FindIncludingInactive(transform, "Highlight");
            item.Highlight = highlight != null ? highlight.GetComponent<UISprite>() : null;
            // Every node is expected to carry a PowerDragDropItem, which is linked back to this
            // panel and marked as a left power or a slot.
            item.DragDropItem.PowerSetupPanel = this;
            item.DragDropItem.Left = left;

            // A PowerButton is optional and receives the panel and item when present.
            PowerButton button = transform.GetComponent<PowerButton>();
            if (button != null)
            {
                button.Setup(this, item);
            }
            return item;
        }

        /// <summary>
        /// Locked powers are greyed and cannot be dragged; each slot shows its assigned power,
        /// slots past the assigned ones are empty.
        /// </summary>
        private void Refresh()
        {
            MilitaryConfig militaryConfig = ClientRealmState.MilitaryConfig;
            foreach (var powerItem in m_powerItems)
            {
                bool unlocked = militaryConfig.IsPowerUnlocked(powerItem.Key);
                // A locked power keeps its icon, greyed, but its drag type becomes None, which
                // OnLeftItemDragRelease ignores.
                powerItem.Value.DragDropItem.Type = unlocked ? powerItem.Key : PowerType.None;
                powerItem.Value.Icon.spriteName = PowerTypeInfo.GetRealmPowerSpriteName(powerItem.Key);
                powerItem.Value.Icon.color = unlocked ? Color.white : Color.gray;
            }

            List<MilitaryConfig.PowerConfig> assignedPowers = militaryConfig.GetAssignedPowers();
            foreach (UIPowerItem slot in m_slotItems)
            {
                // With two assigned powers and four slots, slots 2 and 3 get None and an empty
                // sprite.
                PowerType power = slot.SlotIndex < assignedPowers.Count ? assignedPowers[slot.SlotIndex].Type : PowerType.None;
                slot.DragDropItem.Type = power;
                slot.Icon.spriteName = power != PowerType.None ? PowerTypeInfo.GetRealmPowerSpriteName(power) : string.Empty;
            }
        }

        private void Describe(PowerType power)
        {
            // None, as Setup passes when no power was offered, clears both labels.
            bool described = power != PowerType.None;
            m_nameLabel.text = described ? GamePanelManager.GetPowerName(power) : string.Empty;
            m_descriptionLabel.text = described ? GamePanelManager.GetPowerDescriptionText(power) : string.Empty;
        }

        private void OnExitClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
        }
    }
}
