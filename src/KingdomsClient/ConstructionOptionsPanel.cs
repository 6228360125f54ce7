/*
 * Keeps the build menu's tab and page transforms in arrays indexed by page number, and one
 * ConstructionButtonAction per building button, keyed by the button's GameObject. The constructor
 * finds the tabs and pages once and routes every button's click and disabled click to
 * OnButtonClicked, which hands the click to that button's action. SetupAndShow and each realm
 * deserialisation re-evaluate every button against the selected cell. In the PathExtension or
 * BridgeExtension state, arrows sit on the neighbours where the path or bridge could go; clicking
 * one goes to BuildTowards, which opens the construction popup and, on accept, issues the
 * construct order and returns the panel to its main state.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The build menu of an empty cell. Its pages (one per tab, "0CityTab" with its page
    /// "0CityPage", and so on) hold one button per building, named after the GridCellType it
    /// builds; each button gets a ConstructionButtonAction, enabled when the player can build
    /// that type on the cell. Paths and bridges then ask for a direction through arrows on the
    /// neighbouring cells.
    /// </summary>
    public class ConstructionOptionsPanel : SelectionOptionsPanel
    {
        /// <summary>
        /// Indexed by the digit that starts a tab's name, which matches ConstructionPanelPageType;
        /// a slot stays null when the hierarchy has no tab for that page.
        /// </summary>
        private readonly Transform[] m_tabs = new Transform[(int)ConstructionPanelPageType.Count];
        /// <summary>
        /// m_pages[i] pairs with m_tabs[i]; it is only ever set together with its tab, and loops
        /// over pages skip null slots.
        /// </summary>
        private readonly Transform[] m_pages = new Transform[(int)ConstructionPanelPageType.Count];
        private readonly Dictionary<GameObject, ConstructionButtonAction> m_buttonActions = new Dictionary<GameObject, ConstructionButtonAction>();
        /// <summary>
        /// Copies made by ShowSnapshot, kept so that HideSnapshots can destroy all of them.
        /// </summary>
        private readonly List<GameObject> m_snapshots = new List<GameObject>();
        /// <summary>
        /// Kept across SetupAndShow calls, so reopening the panel returns to the last page viewed.
        /// </summary>
        private ConstructionPanelPageType m_activePage = ConstructionPanelPageType.City;

        public ConstructionOptionsPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.ConstructionOptionsPanel)
        {
            // Tabs are the children whose names start with their page number and end in "Tab".
            foreach (Transform child in Transform.GetComponentsInChildren<Transform>(true))
            {
                // Example: "2MilitaryTab" gives pageIndex '2' - '0' = 2 and the page name
                // "2MilitaryPage". Only the first character is read, so "12Tab" would map to page
                // 1.
                if (child.name.EndsWith("Tab") && child.name.Length > 0 && char.IsDigit(child.name[0]))
                {
                    int pageIndex = child.name[0] - '0';
                    // With Count at 4, names starting with digits 4 to 9 are skipped instead of
                    // indexing past the arrays.
                    if (pageIndex < m_tabs.Length)
                    {
                        m_tabs[pageIndex] = child;
                        m_pages[pageIndex] = TransformHelpers.FindIncludingInactive(Transform, child.name.Substring(0, child.name.Length - "Tab".Length) + "Page");
                        // All tabs share one handler, which finds the tab's index by comparing
                        // GameObjects.
                        child.GetComponent<UIButtonClick>().OnClicked = OnTabClicked;
                    }
                }
            }

            foreach (Transform page in m_pages)
            {
                if (page != null)
                {
                    // GetComponentsInChildren is called with includeInactive, so buttons on hidden
                    // pages get their actions too.
                    CreateButtonActions(page);
                }
            }
        }

        public override bool ShowCellHeights
        {
            // Depends only on the active page, not on the panel state.
            get { return m_activePage == ConstructionPanelPageType.Construction; }
        }

        public override bool CanHandle(GridCell cell)
        {
            // With no type, only whether the cell can take a building at all.
            return PlayerActionEvaluator.EvaluateConstructionAction(ClientRealmState, cell, GridCellType.None).Capable;
        }

        public override void SetupAndShow(ClientGridCell cell)
        {
            // Selecting a different cell drops any pending path or bridge direction state and its
            // arrows; reopening on the same cell keeps them.
            if (m_selectedCell != cell)
            {
                SetState(PanelState.Main);
                ShowActionCells(false);
            }
            Show(false);
            m_selectedCell = cell;
            // m_selectedCell must be set before this point, because SetupButtons evaluates every
            // button against it.
            ShowPage(m_activePage);
            SetupButtons();
        }

        public override void PostRealmDeserialization(int ackID)
        {
            // Before any cell has been selected there is nothing to evaluate the buttons against.
            if (m_selectedCell != null)
            {
                SetupButtons();
            }
        }

        public override bool OnGridCellClicked(ClientGridCell cell)
        {
            // A click on the cell itself is handled exactly like a click on its arrow icon.
            return OnGridCellIconClicked(cell);
        }

        /// <summary>
        /// In a direction state a click on an arrowed neighbour builds towards it.
        /// </summary>
        public override bool OnGridCellIconClicked(ClientGridCell cell)
        {
            // Outside the two direction states, or on a cell that carries no arrow, nothing is
            // built and false is returned.
            if ((PanelState != PanelState.PathExtension && PanelState != PanelState.BridgeExtension) || !m_activeActionCells.Contains(cell))
            {
                return false;
            }

            BuildTowards(cell, PanelState == PanelState.PathExtension ? GridCellType.Path : GridCellType.Bridge);
            return true;
        }

        /// <summary>
        /// Offers the path towards the one cell it can go to.
        /// </summary>
        public void BuildPathDirectly(ClientGridCell targetCell)
        {
            // Needs no direction state or arrows; BuildTowards works the direction out from the
            // target cell.
            BuildTowards(targetCell, GridCellType.Path);
        }

        public void ShowPathArrowHighlights(bool show)
        {
            // Hiding skips the direction lookup and does not read m_selectedCell; showing needs a
            // selected cell.
            ShowDirectionIcons(show, IconType.ConnectPath, show ? m_selectedCell.CalculatePossiblePathDirections(false) : null);
        }

        public void ShowBridgeArrowHighlights(bool show)
        {
            ShowDirectionIcons(show, IconType.ConnectBridge, show ? m_selectedCell.CalculatePossibleBridgeDirections() : null);
        }

        /// <summary>
        /// The page holding a button of that name; the first page when none does.
        /// </summary>
        public ConstructionPanelPageType FindButtonsPageType(string buttonName)
        {
            // Pages are searched in index order, so a name found on two pages resolves to the
            // lower index.
            for (int i = 0; i < m_pages.Length; ++i)
            {
                if (m_pages[i] != null && TransformHelpers.FindIncludingInactive(m_pages[i], buttonName) != null)
                {
                    return (ConstructionPanelPageType)i;
                }
            }
            // City is page 0, so the result cannot tell a miss apart from a match on the City
            // page.
            return ConstructionPanelPageType.City;
        }

        /// <summary>
        /// A copy of the page as it stands, shown beside the panel for the unlock animation.
        /// </summary>
        public GameObject ShowSnapshot(ConstructionPanelPageType pageType)
        {
            // The copy is parented to the panel's parent, so ShowPage's toggling never reaches it;
            // it is moved to the source page's world position and forced active, because the
            // source page may be inactive.
            GameObject snapshot = NGUITools.AddChild(Transform.parent.gameObject, m_pages[(int)pageType].gameObject);
            snapshot.transform.position = m_pages[(int)pageType].position;
            NGUITools.SetActive(snapshot, true);
            m_snapshots.Add(snapshot);
            return snapshot;
        }

        public void HideSnapshots()
        {
            foreach (GameObject snapshot in m_snapshots)
            {
                NGUITools.Destroy(snapshot);
            }
            m_snapshots.Clear();
        }

        public bool IsActivePageTab(string tabName)
        {
            return GetActiveTabName() == tabName;
        }

        public string GetActiveTabName()
        {
            Transform tab = m_tabs[(int)m_activePage];
            // Empty when the active page has no tab.
            return tab != null ? tab.name : string.Empty;
        }

        /// <summary>
        /// Opens the page of the tab or button the path ends with; false when no page has it.
        /// </summary>
        public bool TryShowButtonsPage(string buttonPath)
        {
            // LastIndexOf gives -1 when there is no '/', so the whole string is used:
            // "Tabs/1ResourcesTab" gives "1ResourcesTab", while "Farm" stays "Farm".
            string buttonName = buttonPath.Substring(buttonPath.LastIndexOf('/') + 1);
            for (int i = 0; i < m_pages.Length; ++i)
            {
                // m_tabs[i] needs no null check here, because a page is only ever stored together
                // with its tab.
                if (m_pages[i] != null && (m_tabs[i].name == buttonName || TransformHelpers.FindIncludingInactive(m_pages[i], buttonName) != null))
                {
                    ShowPage((ConstructionPanelPageType)i);
                    return true;
                }
            }
            return false;
        }

        private void CreateButtonActions(Transform page)
        {
            foreach (UIButtonClick buttonClick in page.GetComponentsInChildren<UIButtonClick>(true))
            {
                GridCellType cellType;
                // Buttons whose names are not GridCellType names get neither an action nor a click
                // handler.
                if (!Enum.TryParse(buttonClick.name, out cellType))
                {
                    continue;
                }

                LocalizedStringID nameID = ClientGridCell.GetLocalizedNameID(cellType);
                ConstructionButtonAction action;
                // Path and Bridge get their own action subclasses; every other type uses the base
                // action.
                switch (cellType)
                {
                    case GridCellType.Path:
                        action = new PathExtensionButtonAction(buttonClick.name, cellType, nameID);
                        break;
                    case GridCellType.Bridge:
                        action = new BridgeConstructionButtonAction(buttonClick.name, cellType, nameID);
                        break;
                    default:
                        action = new ConstructionButtonAction(buttonClick.name, cellType, nameID);
                        break;
                }

                buttonClick.OnClicked = OnButtonClicked;
                // Disabled buttons reach the same handler, so the action decides what a click on
                // an unavailable building does.
                buttonClick.OnClickedDisabled = OnButtonClicked;
                m_buttonActions.Add(buttonClick.gameObject, action);
            }
        }

        /// <summary>
        /// A button is enabled when the evaluator lets the player build its type on the cell;
        /// types not yet unlocked show their lock.
        /// </summary>
        private void SetupButtons()
        {
            foreach (var buttonAction in m_buttonActions)
            {
                GameObject button = buttonAction.Key;
                GridCellType cellType = buttonAction.Value.CellType;
                // Either a UI-level disable or a rejected evaluation greys the button out.
                button.GetComponent<UIButton>().isEnabled = !ClientRealmState.UIManager.IsButtonDisabled(button)
                    && PlayerActionEvaluator.EvaluateConstructionAction(ClientRealmState, m_selectedCell, cellType).CanPerform;

                Transform lockSprite = TransformHelpers.FindIncludingInactive(button.transform, "Lock");
                if (lockSprite != null)
                {
                    // The lock follows the unlock state alone, so an unlocked type that the
                    // evaluator rejects is disabled and shows no lock.
                    NGUITools.SetActive(lockSprite.gameObject, !ClientRealmState.GatedContent.IsUnlocked(cellType));
                }
            }
        }

        private void ShowPage(ConstructionPanelPageType pageType)
        {
            // Recording the page first keeps ShowCellHeights and GetActiveTabName in step with the
            // page that is visible.
            m_activePage = pageType;
            for (int i = 0; i < m_pages.Length; ++i)
            {
                if (m_pages[i] != null)
                {
                    NGUITools.SetActive(m_pages[i].gameObject, i == (int)pageType);
                }
            }
        }

        private void ShowDirectionIcons(bool show, IconType iconType, List<int> directions)
        {
            // The old arrows are cleared first, so switching between path and bridge never leaves
            // both sets shown.
            ClearActionIcons();
            m_actionCellsIconType = IconType.None;
            if (!show)
            {
                return;
            }

            foreach (int direction in directions)
            {
                // Each direction indexes Neighbours; these cells are the ones
                // OnGridCellIconClicked later checks a click against.
                m_activeActionCells.Add(m_selectedCell.Neighbours[direction]);
            }
            m_actionCellsIconType = iconType;
            ShowActionIcons();
        }

        private void BuildTowards(ClientGridCell targetCell, GridCellType cellType)
        {
            // The direction and the source cell are captured now, so the accept callback still
            // builds from this cell if the selection changes while the popup is open.
            int direction = m_selectedCell.DirectionTo(targetCell);
            ClientGridCell sourceCell = m_selectedCell;
            GamePanelManager.ConstructionPopupPanel.Show(sourceCell, targetCell, cellType, (int type) => {
                GamePanelManager.ConstructionPopupPanel.Hide(false);
                ClientRealmState.IssueConstructStartOrder(cellType, direction, sourceCell);
                SetState(PanelState.Main);
                // After the order, the panel leaves its direction state and clears the arrows.
                ShowDirectionIcons(false, IconType.None, null);
            }, false, direction);
        }

        private void OnTabClicked(GameObject tab)
        {
            for (int i = 0; i < m_tabs.Length; ++i)
            {
                if (m_tabs[i] != null && m_tabs[i].gameObject == tab)
                {
                    SetState(PanelState.Main);
                    ShowDirectionIcons(false, IconType.None, null);
                    // A tab click drops any direction state and its arrows before switching page.
                    ShowPage((ConstructionPanelPageType)i);
                }
            }
        }

        private void OnButtonClicked(GameObject button)
        {
            // Only buttons registered in CreateButtonActions have this handler, so the key is
            // always present.
            m_buttonActions[button].TryPerform(this, button, ClientRealmState);
        }
    }
}
