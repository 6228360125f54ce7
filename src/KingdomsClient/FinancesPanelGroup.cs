/*
 * Groups the shop, gold exchange and voucher panels under one set of tabs. Each tab icon is mapped
 * to its tab type in m_tabButtons. The current tab type indexes TabPanelTypes to find its panel,
 * which is shown and hidden together with the group. A tab click hides the old panel, changes
 * m_currentTab and shows the group again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Tabbed container of the shop, the gold exchange and the vouchers ("Tab0".."Tab2"); the
    /// current tab's panel is shown with the group, and a tab click switches to its panel.
    /// </summary>
    public class FinancesPanelGroup : GamePanel
    {
        /// <summary>
        /// Ordered to match FinancesPanelGroupTabType, since a tab's number indexes this array.
        /// </summary>
        private static readonly GamePanelType[] TabPanelTypes =
        {
            GamePanelType.ShopPanel,
            GamePanelType.GoldPurchasePanel,
            GamePanelType.ShopVoucherPanel
        };

        private readonly Dictionary<GameObject, FinancesPanelGroupTabType> m_tabButtons = new Dictionary<GameObject, FinancesPanelGroupTabType>();
        private FinancesPanelGroupTabType m_currentTab = FinancesPanelGroupTabType.Shop;

        public FinancesPanelGroup(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.FinancesPanelGroupPanel)
        {
            for (var tabType = FinancesPanelGroupTabType.Shop; tabType < FinancesPanelGroupTabType.Count; ++tabType)
            {
                // Each tab is the child "Tab0", "Tab1" and so on, and its "Icon" child takes the
                // click.
                Transform icon = TransformHelpers.FindIncludingInactive(TransformHelpers.FindIncludingInactive(Transform, "Tab" + (int)tabType), "Icon");
                icon.GetComponent<UIButtonClick>().OnClicked = OnTabClicked;
                m_tabButtons.Add(icon.gameObject, tabType);
            }
        }

        public FinancesPanelGroupTabType CurrentTab
        {
            get { return m_currentTab; }
        }

        /// <summary>
        /// Asks only the tab panels already made, so it never makes one.
        /// </summary>
        public bool HasVisiblePanel
        {
            get
            {
                foreach (GamePanelType panelType in TabPanelTypes)
                {
                    if (GamePanelManager.IsPanelVisible(panelType))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public override void Show(bool fade = false)
        {
            GamePanel panel = CurrentTabPanel;
            panel.Show(fade);
            // Showing a tab clears the panel changes recorded for that tab's panel.
            ClientRealmState.ClearPanelChanges(panel.PanelType);
            base.Show(fade);
        }

        public override void Hide(bool fade = false)
        {
            CurrentTabPanel.Hide(fade);
            base.Hide(fade);
        }

        private GamePanel CurrentTabPanel
        {
            get { return GamePanelManager.GetPanel(TabPanelTypes[(int)m_currentTab]); }
        }

        private void OnTabClicked(GameObject button)
        {
            FinancesPanelGroupTabType tabType = m_tabButtons[button];
            // Clicking the tab that is already open does nothing.
            if (tabType != m_currentTab)
            {
                // The old panel is hidden while m_currentTab still points at it; Show then finds
                // the new one.
                CurrentTabPanel.Hide();
                m_currentTab = tabType;
                Show();
            }
        }
    }
}
