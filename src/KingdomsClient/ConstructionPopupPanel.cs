/*
 * Shows a popup over the realm map that offers one action: building or upgrading a grid cell,
 * buying a mobile (cattle or sheep), or a generic action between two cells. It lists a title, up
 * to two resource costs, a build time and a confirm button, plus an optional neighbour-bonus
 * section that can be expanded. Each public Show method resets the mode fields, fills the labels,
 * positions the panel and fades it in. PanelFrameStepUpdate then re-checks every frame whether the
 * button is enabled and keeps the panel pinned to its cells. The confirm click reports the chosen
 * type to the caller's callback and hides the panel.
 */
using KingdomsRealm;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class ConstructionPopupPanel : GamePanel
    {
        /// <summary>
        /// Background heights for the expanded and collapsed bonus section; the toggle code tells
        /// the state apart by comparing the current height with BackgroundHeightOpen.
        /// </summary>
        private const int BackgroundHeightOpen = 400;
        private const int BackgroundHeightClosed = 230;

        /// <summary>
        /// The int is a GridCellType or a MobileType cast to int, depending on which mode the panel
        /// was shown in.
        /// </summary>
        public delegate void BuildClickedCallback(int gridCellOrMobileType);
        /// <summary>
        /// Cell passed to CanConstruct (falling back to SelectedCell when null) and to
        /// CanConstructVia for mobiles.
        /// </summary>
        private ClientGridCell m_cellProxy;

        private BuildClickedCallback m_clickedCallback;
        private BuildClickedCallback m_clickedCallbackWhenDisabled;
        /// <summary>
        /// Build direction forwarded to ClientRealmState.CanConstruct; every shown path other than
        /// the private Show resets it to 0.
        /// </summary>
        private int m_direction;
        /// <summary>
        /// When false, PopupPosition clamps x so the background stays on screen; every Show path
        /// shown here sets it to true.
        /// </summary>
        private bool m_allowOffscreen;

        private ClientGridCell m_sourceCell;
        private ClientGridCell m_targetCell;

        /// <summary>
        /// Polled every frame by PanelFrameStepUpdate while set; when present it alone decides
        /// whether the confirm button is enabled.
        /// </summary>
        public delegate void IsActionEnabled(out bool enabled);
        private IsActionEnabled m_isActionEnabled;

        /// <summary>
        /// Cleared in Hide, so only the overload that passes a cost uses it; an upgrade cost takes
        /// precedence over it.
        /// </summary>
        private ConstructionCost m_providedCost; // Provide an override cost

        /// <summary>
        /// Sum of the LeftPart and RightPart widths, computed once in the constructor and used for
        /// on-screen clamping.
        /// </summary>
        private readonly int m_backgroundWidth;
        private readonly UIWidget m_background;

        private readonly UILabel m_nameLabel;
        private readonly UILabel m_resource1Label;
        private readonly UILabel m_resource2Label;
        private readonly UILabel m_timeLabel;
        private readonly UILabel m_bonusesLabel;

        private readonly UISprite m_resource1Icon;
        private readonly UISprite m_resource2Icon;
        private readonly UISprite m_timeIcon;

        private readonly UIButton m_buildButton;
        private readonly UIButton m_bonusButton;

        private readonly UIButtonClick m_buildButtonClick;

        private readonly UIGridExtended m_iconGrid;

        /// <summary>
        /// Static, so every instance shares the player's last expanded or collapsed choice, and it
        /// carries over to later shows of the popup.
        /// </summary>
        private static bool ms_startOpen = false;

        /// <summary>
        /// In grid-cell mode only CellType is set, in mobile mode only MobileType; ShowBetween
        /// leaves both None and relies on m_isActionEnabled instead.
        /// </summary>
        private MobileType MobileType { get; set; }
        private GridCellType CellType { get; set; }

        /// <summary>
        /// Child widgets are looked up by name, including inactive ones, so the prefab must contain
        /// each named child. The click handlers are wired once here.
        /// </summary>
        public ConstructionPopupPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.ConstructionPopupPanel)
        {
            m_background = TransformHelpers.FindIncludingInactive(Transform, "Background").GetComponent<UIWidget>();
            m_nameLabel = GetLabel("Title");
            m_resource1Label = GetLabel("Resource1Label");
            m_resource2Label = GetLabel("Resource2Label");
            m_timeLabel = GetLabel("TimeLabel");
            m_resource1Icon = GetSprite("Resource1Icon");
            m_resource2Icon = GetSprite("Resource2Icon");
            m_timeIcon = GetSprite("TimeIcon");
            m_buildButtonClick = TransformHelpers.FindIncludingInactive(Transform, "ActionConfirm").GetComponent<UIButtonClick>();
            m_buildButton = TransformHelpers.FindIncludingInactive(Transform, "ActionConfirm").GetComponent<UIButton>();
            m_backgroundWidth = TransformHelpers.FindIncludingInactive(Transform, "LeftPart").GetComponent<UIWidget>().width + TransformHelpers.FindIncludingInactive(Transform, "RightPart").GetComponent<UIWidget>().width;
            m_iconGrid = TransformHelpers.FindIncludingInactive(Transform, "IconGrid").GetComponent<UIGridExtended>();
            m_bonusesLabel = TransformHelpers.FindIncludingInactive(Transform, "Bonuses").GetComponent<UILabel>();
            m_bonusButton = TransformHelpers.FindIncludingInactive(Transform, "BonusButton").GetComponent<UIButton>();

            m_bonusButton.GetComponent<UIButtonClick>().OnClicked = OnToggleBonusSection;

            m_buildButtonClick.OnClicked = OnConfirmClicked;
            m_buildButtonClick.OnClickedDisabled = OnBuildClickedWhenDisabled;
        }

        /// <summary>
        /// Runs only when the panel is not already hidden. It removes the neighbour bonus icons
        /// drawn on the map and drops any override cost, so a later show without a cost falls back
        /// to the standard construction cost.
        /// </summary>
        public override void Hide(bool fade = false)
        {
            if (m_state != StateType.Hidden) {
                ClientRealmState.UIManager.ClearNeighbourBonusIcons();
                m_providedCost = null;
                base.Hide(fade);
            }
        }

        /// <summary>
        /// The private Show runs first and sets up the contents; SetPosition then anchors the panel
        /// to sourceCell for later frame updates.
        /// </summary>
        public void Show(ClientGridCell sourceCell, GridCellType cellType, BuildClickedCallback clickedCallback,
            bool allowOffscreen = false, int direction = 0, ClientGridCell cellProxy = null)
        {
            CellType = GridCellType.None;
            MobileType = MobileType.None;

            Show(Vector3.zero, cellType, clickedCallback, allowOffscreen, direction, cellProxy);
            SetPosition(sourceCell);
        }

        /// <summary>
        /// The cost has to be stored before the private Show runs, because that method reads
        /// m_providedCost when it picks the cost to display.
        /// </summary>
        public void Show(ClientGridCell sourceCell, ClientGridCell targetCell, GridCellType cellType, BuildClickedCallback clickedCallback,
            bool allowOffscreen = false, int direction = 0, ClientGridCell cellProxy = null, ConstructionCost cost = null)
        {
            CellType = GridCellType.None;
            MobileType = MobileType.None;

            m_providedCost = cost;
            Show(Vector3.zero, cellType, clickedCallback, allowOffscreen, direction, cellProxy);
            SetPosition(sourceCell, targetCell);
        }

        /// <summary>
        /// Mobile purchase mode: the title comes from the mobile type, the cost from
        /// GetConstructionCost(mobileType), and the time is a fixed five seconds. There is no bonus
        /// section, and the button state depends on affordability and CanConstructVia through
        /// m_cellProxy.
        /// </summary>
        public void Show(ClientGridCell sourceCell, MobileType mobileType, BuildClickedCallback clickedCallback)
        {
            CellType = GridCellType.None;
            MobileType = MobileType.None;
            m_isActionEnabled = null;

            m_cellProxy = sourceCell;
            MobileType = mobileType;
            CellType = GridCellType.None;

            m_clickedCallback = clickedCallback;
            m_direction = 0;
            m_allowOffscreen = true;

            var cost = ClientRealmState.GetConstructionCost(mobileType);
            SetupTextAndIcons(cost, mobileType);

            m_buildButtonClick.SetLocalizedButtonName(LocalizedStringID.Action_Confirmation);

            SetPosition(sourceCell);
            ShowExpandButton(false);
            Show(fade: true);
        }

        public void ShowBetween(ClientGridCell cell0, ClientGridCell cell1, LocalizedStringID titleLabel, ConstructionCost cost, int seconds, LocalizedStringID actionLabel,
                                    IsActionEnabled isActionEnabled, BuildClickedCallback clickedCallback)
        {
            CellType = GridCellType.None;
            MobileType = MobileType.None;

            // A non-null delegate puts PanelFrameStepUpdate into its first branch, so neither
            // CellType nor MobileType affects the button.
            m_isActionEnabled = isActionEnabled;

            // Collects the positive amounts in ResourceType order and keeps only the first two.
            // For example, costs of 50 for type 2 and 20 for type 5 give slot one 50 and slot two
            // 20.
            var orderedCosts = new List<KeyValuePair<IconType, int>>();
            for (int i = 0; i < 14; ++i) {
                int amount = cost.Amount((ResourceType)i);
                if (cost.Amount((ResourceType)i) > 0) {
                    orderedCosts.Add(new KeyValuePair<IconType, int>(IconTypeInfo.GetIconType((ResourceType)i), amount));
                }
            }

            Setup(titleLabel,
                  orderedCosts.Count > 0 ? orderedCosts[0].Key : IconType.None,
                  orderedCosts.Count > 0 ? orderedCosts[0].Value : 0,
                  orderedCosts.Count > 1 ? orderedCosts[1].Key : IconType.None,
                  orderedCosts.Count > 1 ? orderedCosts[1].Value : 0,
                  seconds);


            m_buildButtonClick.SetLocalizedButtonName(actionLabel);

            // Updates the button state right away, before the fade-in begins.
            PanelFrameStepUpdate(0.0f);
            SetPosition(cell0, cell1);

            m_clickedCallback = clickedCallback;
            m_clickedCallbackWhenDisabled = null;
            m_direction = 0;
            m_allowOffscreen = true;

            // No bonus section in this mode; the background is collapsed if it was open.
            ShowExpandButton(false);

            Show(fade: true);
        }

        /// <summary>
        /// The enabled check has three branches. With a custom delegate, its answer is used as
        /// given. In grid mode, an upgrade the realm state allows enables the button even if the UI
        /// manager has disabled it, while a new build needs both CanConstruct and a non-disabled
        /// button. Otherwise (mobile mode) the button also needs the resources and a valid
        /// construction cell.
        /// </summary>
        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            // Skipped while the GameObject is inactive; the position is still refreshed after this
            // block.
            if (NGUITools.GetActive(GameObject)) {
                if (m_isActionEnabled != null) {
                    bool enabled;
                    m_isActionEnabled(out enabled);
                    m_buildButton.isEnabled = enabled;
                }
                else if (CellType != GridCellType.None) {
                    bool isUpgrade = ShownForUpgrade && ClientRealmState.CanUpgrade(ClientRealmState.SelectedCell);
                    bool isBuilding = !ShownForUpgrade && ClientRealmState.CanConstruct(m_cellProxy ?? ClientRealmState.SelectedCell, CellType, m_direction);
                    m_buildButton.isEnabled = (!m_uiManager.IsButtonDisabled(m_buildButton.gameObject) && isBuilding) || isUpgrade;
                }
                else {
                    m_buildButton.isEnabled = !m_uiManager.IsButtonDisabled(m_buildButton.gameObject) && ClientRealmState.CanAfford(MobileType) && ClientRealmState.CanConstructVia(m_cellProxy, MobileType);
                }

                UpdateBonusSection();
            }

            UpdatePosition();
        }

        /// <summary>
        /// Stores the anchor cells so that UpdatePosition can recompute the placement each frame,
        /// since the cells' screen positions move with the map.
        /// </summary>
        public void SetPosition(ClientGridCell sourceCell, ClientGridCell targetCell = null)
        {
            m_sourceCell = sourceCell;
            m_targetCell = targetCell;

            Transform.localPosition = PopupPosition;
        }

        /// <summary>
        /// Flips the background between the two heights; any other height counts as closed and
        /// opens. The resulting state is saved to ms_startOpen so that the next show opens the same
        /// way.
        /// </summary>
        private void OnToggleBonusSection(GameObject button)
        {
            if (m_background.height == BackgroundHeightOpen) {
                m_background.height = BackgroundHeightClosed;
            }
            else {
                m_background.height = BackgroundHeightOpen;
            }
            bool open = m_background.height == BackgroundHeightOpen;

            NGUITools.SetActive(m_bonusesLabel.gameObject, open);
            UpdateBonusSection();

            ms_startOpen = m_background.height == BackgroundHeightOpen;
        }

        /// <summary>
        /// Called every frame as well as on toggle. It keeps the bonus label visibility and the
        /// arrow sprite in line with the background height.
        /// </summary>
        private void UpdateBonusSection()
        {
            bool open = m_background.height == BackgroundHeightOpen;
            NGUITools.SetActive(m_bonusesLabel.gameObject, open);

            if (open) {
                // Assigning a different string first means the final assignment differs from the
                // label's stored text, so the label takes it in again rather than skipping an
                // unchanged value.
                string temp = m_bonusesLabel.text.Trim();
                m_bonusesLabel.text = temp + " ";
                m_bonusesLabel.text = temp;
            }

            UISprite expandIcon = TransformHelpers.FindIncludingInactive(m_bonusButton.transform, "Arrow").GetComponent<UISprite>();
            expandIcon.spriteName = open ? "RE_arrow_contract" : "RE_arrow_expand";
        }

        private Vector3 PopupPosition
        {
            get
            {
                // Midpoint of the two cells when there is a target, otherwise the source cell's
                // centre.
                Vector3 position = m_targetCell != null ? Vector3.Lerp(m_sourceCell.NGUIPosition(UIAnchor.Side.Center), m_targetCell.NGUIPosition(UIAnchor.Side.Center), 0.5f) : m_sourceCell.NGUIPosition(UIAnchor.Side.Center);
                float realmMapScale = Transform.parent.localScale.x;
                // The y offset (height/2 − 100) is divided by the map scale, then the whole sum is
                // divided by it again. For example, at scale 1 a 230-high background lifts the
                // panel 15 units and a 400-high one lifts it 100.
                Vector3 outPosition = (position + new Vector3(0.0f, ((TransformHelpers.FindIncludingInactive(Transform, "Background").GetComponent<UIWidget>().height * 0.5f) - 100.0f) / realmMapScale, 0.0f)) / realmMapScale;
                if (!m_allowOffscreen) {
                    // Keeps x within ±(Screen.width − width)/2. With a width of 300 on a 1280
                    // screen that is −490 to 490.
                    outPosition.x = Mathf.Max(0.5f * (m_backgroundWidth - UnityEngine.Screen.width), outPosition.x);
                    outPosition.x = Mathf.Min(0.5f * (UnityEngine.Screen.width - m_backgroundWidth), outPosition.x);
                }

                return new Vector3(outPosition.x, outPosition.y, 10.0f);
            }
        }

        /// <summary>
        /// True only when a cell type is set, the selected cell has that same type, and the realm
        /// state has an upgrade cost for it. In that case the popup shows the upgrade rather than a
        /// new build.
        /// </summary>
        private bool ShownForUpgrade
        {
            get
            {
                return CellType != GridCellType.None && ClientRealmState.SelectedCell != null && ClientRealmState.SelectedCell.CellType == CellType && ClientRealmState.HasUpgradeCost(ClientRealmState.SelectedCell);
            }
        }

        /// <summary>
        /// Shared setup for both grid-cell overloads. The position argument is not used; callers
        /// position the panel afterwards with SetPosition.
        /// </summary>
        private void Show(Vector2 position, GridCellType cellType, BuildClickedCallback clickedCallback,
            bool allowOffscreen = false, int direction = 0, ClientGridCell cellProxy = null)
        {
            CellType = GridCellType.None;
            MobileType = MobileType.None;
            m_isActionEnabled = null;

            m_cellProxy = cellProxy;
            CellType = cellType;
            MobileType = MobileType.None;

            m_clickedCallback = clickedCallback;
            m_direction = direction;
            m_allowOffscreen = true;

            ConstructionCost cost;
            // Cost precedence: upgrade cost for the selected cell's current tier, then the
            // caller's override, then the standard construction cost.
            if (ShownForUpgrade) {
                cost = ClientRealmState.GetUpgradeCost(CellType, ClientRealmState.SelectedCell.Tier);
            }
            else {
                cost = m_providedCost ?? ClientRealmState.GetConstructionCost(CellType);
            }

            SetupTextAndIcons(cost, MobileType.None);

            LocalizedStringID buttonTitle;
            bool showExpand;
            bool showBonusIcons;

            // These terrain actions get the Confirm label, and their neighbour bonus text is
            // hidden even when the expand button is shown.
            showExpand = (cellType == GridCellType.Path) || (cellType == GridCellType.Raising) || (cellType == GridCellType.Lowering) || (cellType == GridCellType.Clearing);

            // Bonus details apply only to new builds, and only when the selected cell and type
            // yield a bonus type other than None.
            showBonusIcons = !ShownForUpgrade;
            if (showBonusIcons) {
                ClientGridCell selectedCell = ClientRealmState.SelectedCell;
                NeighbousBonusDetails neighbourBonusDetails = new NeighbousBonusDetails(selectedCell, CellType);
                if (neighbourBonusDetails.BonusType == NeighboursBonusType.None) {
                    showBonusIcons = false;
                }
            }
            ShowExpandButton(showBonusIcons);
            if (showBonusIcons) {
                ShowNeighbourBonuses(!ShownForUpgrade && !showExpand);
            }

            if (ShownForUpgrade) {
                buttonTitle = LocalizedStringID.Structure_Action_Upgrade;
            }
            else if (showExpand) {
                buttonTitle = LocalizedStringID.Action_Confirmation;
            }
            else {
                buttonTitle = LocalizedStringID.Structure_Build;
            }

            m_buildButtonClick.SetLocalizedButtonName(buttonTitle);

            // Sets the button state once before fade-in instead of waiting for the next frame.
            PanelFrameStepUpdate(0.0f);
            Show(fade: true);
        }

        /// <summary>
        /// Hiding the button also collapses an open background. Showing it toggles the section when
        /// its current state differs from ms_startOpen, so the saved preference is restored.
        /// </summary>
        private void ShowExpandButton(bool show)
        {
            if (!show && m_background.height == BackgroundHeightOpen) {
                m_background.height = BackgroundHeightClosed;
            }
            else if (show && ms_startOpen != (m_background.height == BackgroundHeightOpen)) {
                OnToggleBonusSection(null);
            }
            
            NGUITools.SetActive(m_bonusButton.gameObject, show);
        }

        private void UpdatePosition()
        {
            if (m_sourceCell != null) {
                SetPosition(m_sourceCell, m_targetCell);
            }
        }

        /// <summary>
        /// The callback receives MobileType in mobile mode and CellType otherwise, both as int. The
        /// sound is chosen from mobile, then upgrade, then build, and the panel hides without
        /// fading. Nothing happens if no callback is set.
        /// </summary>
        private void OnConfirmClicked(GameObject button)
        {
            if (m_clickedCallback != null) {
                bool isMobile = MobileType != MobileType.None;
                m_clickedCallback((int)(isMobile ? MobileType : (MobileType)CellType));

                if (isMobile) {
                    SoundEngine.TriggerUISound("realm_ui_action_build_mobile_confirm");
                }
                else if (ShownForUpgrade) {
                    SoundEngine.TriggerUISound("realm_ui_action_upgrade_confirm");
                }
                else {
                    SoundEngine.TriggerUISound("realm_ui_action_build_confirm");
                }

                Hide(fade : false);
            }
        }

        /// <summary>
        /// Only acts when a disabled-click callback has been assigned; ShowBetween clears it.
        /// </summary>
        private void OnBuildClickedWhenDisabled(GameObject button)
        {
            if (m_clickedCallbackWhenDisabled != null) {
                m_clickedCallbackWhenDisabled((int)CellType);
            }
        }

        /// <summary>
        /// Fills the title, the two cost slots and the time row. Resource types 0 to 13 are scanned
        /// in order: the first positive amount fills slot one and every later one is written to
        /// slot two. An amount is shown red when it exceeds the player's current stock.
        /// </summary>
        private void SetupTextAndIcons(ConstructionCost cost, MobileType mobileType)
        {
            if (mobileType == MobileType.None) {
                m_nameLabel.text = Client.Instance.LanguageManager.GetLocalizedString(ShownForUpgrade ? ClientGridCell.GetLocalizedNameID(ClientRealmState.SelectedCell) : ClientGridCell.GetLocalizedNameID(CellType));
            }
            else if (mobileType == MobileType.Cattle) {
                m_nameLabel.text = Client.Instance.LanguageManager.GetLocalizedString(LocalizedStringID.Structure_Action_BuyCattle);
            }
            else { // Sheep
                m_nameLabel.text = Client.Instance.LanguageManager.GetLocalizedString(LocalizedStringID.Structure_Action_BuySheep);
            }
            int resourcesDisplayed = 0;
            for (int i = 0; i < 14; ++i) {
                UILabel label = resourcesDisplayed == 0 ? m_resource1Label : m_resource2Label;
                UISprite icon = resourcesDisplayed == 0 ? m_resource1Icon : m_resource2Icon;

                // A null cost shows no resources.
                int tempAmount = cost != null ? cost.Amount((ResourceType)i) : 0;
                if (tempAmount > 0) {
                    NGUIHelpers.SetActive(label.gameObject, true);
                    label.text = tempAmount.ToString();
                    label.color = tempAmount <= ClientRealmState.GetResourceAmount((ResourceType)i) ? Color.white : Color.red;
                    NGUIHelpers.SetActive(icon.gameObject, true);
                    icon.spriteName = IconTypeInfo.GetIconSpriteName((ResourceType)i);
                    ++resourcesDisplayed;
                }
            }

            float seconds = 0;
            if (mobileType == MobileType.None) {
                // Re-picking the selected cell's own type when it is not upgradable shows a zero
                // time. An upgrade shows the time for the next tier, and a new build shows the
                // time for tier 0.
                bool upgradingToSameType = !ShownForUpgrade && ClientRealmState.SelectedCell.CellType == CellType;
                seconds = upgradingToSameType ? 0 : ShownForUpgrade ? ClientRealmState.GetConstructionSeconds(ClientRealmState.SelectedCell.CellType, ClientRealmState.SelectedCell.Tier + 1) : ClientRealmState.GetConstructionSeconds(CellType, 0);
            }
            else {
                seconds = 5.0f;
            }
            m_timeLabel.text = UIManager.FormatTimePartial(seconds, UIManager.TimeFormat.Dynamic);
            // With zero seconds the time label is hidden but the icon stays visible, greyed out.
            NGUIHelpers.SetActive(m_timeLabel.gameObject, seconds > 0);
            NGUIHelpers.SetActive(m_timeIcon.gameObject, true);
            m_timeIcon.color = seconds > 0 ? Color.white : Color.gray;

            // Hides the slots that no resource filled, since earlier shows may have left them
            // active.
            if (resourcesDisplayed < 2) {
                NGUIHelpers.SetActive(m_resource2Label.gameObject, false);
                NGUIHelpers.SetActive(m_resource2Icon.gameObject, false);
                if (resourcesDisplayed < 1) {
                    NGUIHelpers.SetActive(m_resource1Label.gameObject, false);
                    NGUIHelpers.SetActive(m_resource1Icon.gameObject, false);
                }
            }

            m_iconGrid.Reposition();
        }

        /// <summary>
        /// Used by ShowBetween, where the costs are already chosen. A slot shows only if its amount
        /// is positive, and amounts are not coloured against the player's stock here.
        /// </summary>
        private void Setup(LocalizedStringID stringID, IconType resourceType0, int resourceCost1, IconType resourceType2, int resourceCost2, int seconds)
        {
            m_nameLabel.text = Client.Instance.LanguageManager.GetLocalizedString(stringID);

            NGUIHelpers.SetActive(m_resource1Label.gameObject, resourceCost1 > 0);
            NGUIHelpers.SetActive(m_resource1Icon.gameObject, resourceCost1 > 0);
            if (resourceCost1 > 0) {
                m_resource1Label.text = resourceCost1.ToString();
                m_resource1Icon.spriteName = IconTypeInfo.GetIconSpriteName(resourceType0);
            }

            NGUIHelpers.SetActive(m_resource2Label.gameObject, resourceCost2 > 0);
            NGUIHelpers.SetActive(m_resource2Icon.gameObject, resourceCost2 > 0);
            if (resourceCost2 > 0) {
                m_resource2Label.text = resourceCost2.ToString();
                m_resource2Icon.spriteName = IconTypeInfo.GetIconSpriteName(resourceType2);
            }

            NGUIHelpers.SetActive(m_timeLabel.gameObject, seconds > 0);
            if (seconds > 0) {
                m_timeLabel.text = UIManager.FormatTimePartial(seconds, UIManager.TimeFormat.Dynamic);
            }
            m_timeIcon.color = seconds > 0 ? Color.white : Color.gray;

            m_iconGrid.Reposition();
        }

        /// <summary>
        /// Asks the UI manager to draw or clear the neighbour bonus icons on the map, then builds
        /// the bonus text for the expandable label. Nothing is written when there are no potential
        /// values.
        /// </summary>
        private void ShowNeighbourBonuses(bool show)
        {
            ClientRealmState.UIManager.ShowNeighbourBonusIcons(ClientRealmState.SelectedCell, CellType, show);

            ClientGridCell selectedCell = ClientRealmState.SelectedCell;
            NeighbousBonusDetails neighbourBonusDetails = new NeighbousBonusDetails(selectedCell, CellType);
            if (neighbourBonusDetails.PotentialValues == null) {
                show = false;
            }

            string bonusText = string.Empty;
            if (show) {

                // Each case writes a header indented by spaces, then one line per potential value.
                // A line is white when it equals the active value and grey otherwise, and no
                // newline follows the last line.
                switch (neighbourBonusDetails.BonusType) {
                    case NeighboursBonusType.MilitaryWorkerBonus: {
                        bonusText += "           " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_CraftsmanBonus_Header) + "\n";
                        for (int i = 0; i < neighbourBonusDetails.PotentialValues.Length; ++i) {
                            UnityEngine.Color colour = neighbourBonusDetails.ActiveValue == neighbourBonusDetails.PotentialValues[i] ? Color.white : Color.gray;
                            bonusText += HTMLHelpers.Colour(string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_CraftsmanBonus), i + 1, neighbourBonusDetails.PotentialValues[i]) + (i < neighbourBonusDetails.PotentialValues.Length - 1 ? "\n" : string.Empty), colour);
                        }
                        break;
                    }
                    case NeighboursBonusType.WorkerCreationBonus: {
                        bonusText += "     " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_HousingBonus_Header) + "\n";
                        for (int i = 0; i < neighbourBonusDetails.PotentialValues.Length; ++i) {
                            UnityEngine.Color colour = neighbourBonusDetails.ActiveValue == neighbourBonusDetails.PotentialValues[i] ? Color.white : Color.gray;
                            bonusText += HTMLHelpers.Colour(string.Format(LanguageManager.GetLocalizedString("AdvInfoPanel_Info_NeighbourBonus_HousingBonus" + (i + 1)), neighbourBonusDetails.PotentialValues[i]) + (i < neighbourBonusDetails.PotentialValues.Length - 1 ? "\n" : string.Empty), colour);
                        }
                        break;
                    }
                    case NeighboursBonusType.UnitAttackBonus: {
                        // The ranged variant is used when the selected cell is already an archery
                        // range or the type being built is one.
                        bool archeryRangeBonus = selectedCell.IsArcheryRange || (CellType == GridCellType.ArcheryRange);
                        bonusText += archeryRangeBonus ? "   " : "           ";
                        bonusText += LanguageManager.GetLocalizedString(archeryRangeBonus ? LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_MilitaryBonusRanged_Header : LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_MilitaryBonus_Header) + "\n";
                        string stringID = archeryRangeBonus ? "AdvInfoPanel_Info_NeighbourBonus_MilitaryBonusRanged" : "AdvInfoPanel_Info_NeighbourBonus_MilitaryBonus";

                        for (int i = 0; i < neighbourBonusDetails.PotentialValues.Length; ++i) {
                            UnityEngine.Color colour = neighbourBonusDetails.ActiveValue == neighbourBonusDetails.PotentialValues[i] ? Color.white : Color.gray;
                            bonusText += HTMLHelpers.Colour(string.Format(LanguageManager.GetLocalizedString(stringID + (i + 1)), neighbourBonusDetails.PotentialValues[i]) + (i < neighbourBonusDetails.PotentialValues.Length - 1 ? "\n" : string.Empty), colour);
                        }

                        break;
                    }
                    case NeighboursBonusType.OrderCooldownBonus: {
                        bonusText += "     " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_OrderBonus_Header) + "\n";
                        for (int i = 0; i < neighbourBonusDetails.PotentialValues.Length; ++i) {
                            UnityEngine.Color colour = neighbourBonusDetails.ActiveValue == neighbourBonusDetails.PotentialValues[i] ? Color.white : Color.gray;
                            // The second format argument is (i+1)*2, giving 2, 4, 6 and so on for
                            // successive lines.
                            bonusText += HTMLHelpers.Colour(string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_OrderBonus), neighbourBonusDetails.PotentialValues[i], (i+1)*2) + (i < neighbourBonusDetails.PotentialValues.Length - 1 ? "\n" : string.Empty), colour);
                        }
                        break;
                    }
                    case NeighboursBonusType.FishingBonus: {
                        bonusText += "    " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_HarbourBonus_Header) + "\n";
                        for (int i = 0; i < neighbourBonusDetails.PotentialValues.Length; ++i) {
                            UnityEngine.Color colour = neighbourBonusDetails.ActiveValue == neighbourBonusDetails.PotentialValues[i] ? Color.white : Color.gray;
                            bonusText += HTMLHelpers.Colour(string.Format(LanguageManager.GetLocalizedString("AdvInfoPanel_Info_NeighbourBonus_HarbourBonus" + (i + 1)), neighbourBonusDetails.PotentialValues[i]) + (i < neighbourBonusDetails.PotentialValues.Length - 1 ? "\n" : string.Empty), colour);
                        }
                        break;
                    }
                    default: {
                        // Nothing
                        break;
                    }

                }
                // When no bonus is active yet, the contributor types already present around the
                // cell are highlighted in the text.
                if (neighbourBonusDetails.ActiveValue == 0) {
                    bonusText = CellInfoPanel.HighlightBonusEmoticons(bonusText, NeighboursBonus.PresentContributorTypes(ClientRealmState.SelectedCell, CellType));
                }
            }


            NGUITools.SetActive(m_bonusesLabel.gameObject, show);
            // The background opens only when there is text to show and the saved preference is
            // open; otherwise it is collapsed.
            TransformHelpers.FindIncludingInactive(Transform, "Background").GetComponent<UIWidget>().height = show && ms_startOpen ? BackgroundHeightOpen : BackgroundHeightClosed;

            m_bonusesLabel.text = bonusText;
        }
    }
}
