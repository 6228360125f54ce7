/*
 * Defines the actions behind the selection panel's buttons. Each action pairs a button name with
 * either a localized text ID or a plain string, and reports through CanPerform whether the current
 * selection allows it. When a button is pressed, TryPerform either explains why it is disabled or
 * opens the construction popup, and the popup's callback then issues the real order to the realm
 * state. Path and bridge actions switch the options panel into an arrow-picking state instead of
 * opening the popup. Every TryPerform here returns false.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Exactly one of ButtonTextID or ButtonTextString is set, depending on which constructor ran.
    /// The other keeps its default value.
    /// </summary>
    public abstract class ButtonAction
    {
        protected ButtonAction(string buttonName, LocalizedStringID buttonTextID)
        {
            ButtonName = buttonName;
            ButtonTextID = buttonTextID;
        }

        protected ButtonAction(string buttonName, string nonlocalizedButtonText)
        {
            ButtonName = buttonName;
            ButtonTextString = nonlocalizedButtonText;
        }

        public string ButtonTextString { get; private set; }
        public string ButtonName { get; private set; }
        public LocalizedStringID ButtonTextID { get; private set; }
        public string AdditionalInfo { get; set; }

        /// <summary>
        /// The cell type used for error checks and popups. Subclasses override it: the path and
        /// bridge actions return a fixed type whatever was passed to their constructor.
        /// </summary>
        public virtual GridCellType CellType => GridCellType.None;

        public abstract bool CanPerform(ClientRealmState realmState);
        public abstract bool TryPerform(SelectionOptionsPanel panel, GameObject button, ClientRealmState realmState);
    }

    public class ConstructionButtonAction : ButtonAction
    {
        protected readonly GridCellType m_cellType;

        public ConstructionButtonAction(string buttonName, GridCellType cellType, LocalizedStringID buttonTextID) : base(buttonName, buttonTextID)
        {
            m_cellType = cellType;
        }

        public ConstructionButtonAction(string buttonName, GridCellType cellType, string nonlocalizedButtonText) : base(buttonName, nonlocalizedButtonText)
        {
            m_cellType = cellType;
            // NonLocalizedName is only set here. With the localized constructor it stays null.
            NonLocalizedName = nonlocalizedButtonText;
        }

        public override GridCellType CellType => m_cellType;

        public string NonLocalizedName { get; private set; }

        public override bool TryPerform(SelectionOptionsPanel panel, GameObject button, ClientRealmState realmState)
        {
            // A disabled button still reacts to a press. The action is evaluated again so the
            // player sees the first reason it can't be done.
            if (!button.GetComponent<UIButton>().isEnabled)
            {
                realmState.UIManager.GamePanelManager.ConstructionPopupPanel.Hide(false);

                PlayerActionEvaluatorResult result = PlayerActionEvaluator.EvaluateConstructionAction(realmState, realmState.SelectedCell, CellType);

                // During the tutorial, the message is modal only when this button is the
                // highlighted widget.
                bool messageIsModal = realmState.TutorialActive && realmState.UIManager.IsWidgetHighlighted(button);

                realmState.ShowMessage(result.FirstError, messageIsModal);
                // Only some failures report blocking cells. The flag tells the UI whether those
                // cells block a lowering of the terrain.
                if (result.BlockingCells != null)
                {
                    realmState.UIManager.SetTerrainChangeBlockingCells(result.BlockingCells, m_cellType == GridCellType.Lowering, false);
                }
                return false;
            }

            // The panel goes back to its main state before any popup opens.
            panel.SetState(PanelState.Main);
            switch (m_cellType)
            {
                // A construction action with no cell type just shows a "not available" message and
                // closes the popup.
                case GridCellType.None:
                    realmState.ShowMessage(realmState.UIManager.LanguageManager.GetLocalizedString(LocalizedStringID.Building_Message_NotAvailable));
                    realmState.UIManager.GamePanelManager.ConstructionPopupPanel.Hide(false);
                    break;
                case GridCellType.Clearing:
                    realmState.UIManager.GamePanelManager.ConstructionPopupPanel.Show(
                        realmState.CurrentSelection.Cell,
                        m_cellType,
                        (int cellType) => {
                            realmState.UIManager.GamePanelManager.ConstructionPopupPanel.Hide(false);
                            realmState.IssueClearOrder();
                        });
                    break;
                case GridCellType.EnemyTower:
                    int enemyTowerCount = realmState.EnemyTowerCount;
                    // Example: with two enemy towers the popup offers TownWall; with none it
                    // offers Barracks.
                    GridCellType towerType = enemyTowerCount > 0 ? GridCellType.TownWall : GridCellType.Barracks;
                    realmState.UIManager.GamePanelManager.ConstructionPopupPanel.Show(
                        realmState.CurrentSelection.Cell,
                        towerType,
                        (int cellType) => {
                            realmState.UIManager.GamePanelManager.ConstructionPopupPanel.Hide(false);
                            // Uses the towerType captured when the popup opened. ButtonName must
                            // hold an integer string here, or int.Parse throws when the popup
                            // confirms.
                            realmState.IssueConstructStartOrder(towerType, int.Parse(ButtonName));
                        });
                    break;
                default:
                    realmState.UIManager.GamePanelManager.ConstructionPopupPanel.Show(
                        realmState.CurrentSelection.Cell,
                        m_cellType,
                        (int cellType) => {
                            realmState.UIManager.GamePanelManager.ConstructionPopupPanel.Hide(false);
                            // Builds whatever type the popup hands back, which can differ from
                            // m_cellType.
                            realmState.IssueConstructStartOrder((GridCellType)cellType);
                        });
                    break;
            }
            return false;
        }

        /// <summary>
        /// Requires a current selection, then asks the realm state whether m_cellType can be built
        /// on the selected cell.
        /// </summary>
        public override bool CanPerform(ClientRealmState realmState)
        {
            return realmState.CurrentSelection != null && realmState.CanConstruct(realmState.CurrentSelection.Cell, m_cellType);
        }

        /// <summary>
        /// Maps a cell type to the name of its building sprite.
        /// </summary>
        public static string SpriteName(GridCellType cellType)
        {
            switch (cellType)
            {
                case GridCellType.Base: return "RE_building_castle";
                case GridCellType.Farm: return "RE_building_farm";
                case GridCellType.WoodCutter: return "RE_building_woodcutter";
                case GridCellType.Digsite: return "RE_building_landfill";
                case GridCellType.Quarry: return "RE_building_quarry";
                case GridCellType.Tavern: return "RE_building_tavern";
                case GridCellType.Church: return "RE_building_church";
                case GridCellType.Market: return "RE_building_market";
                case GridCellType.Blacksmith: return "RE_building_blacksmith";
                case GridCellType.Slums: return "RE_building_slums";
                case GridCellType.Houses: return "RE_building_houses";
                case GridCellType.Mansions: return "RE_building_mansion";
                case GridCellType.SheepFarm: return "RE_building_sheep";
                case GridCellType.CattleFarm: return "RE_building_cattle";
                case GridCellType.Barracks: return "RE_building_barracks";
                case GridCellType.ArcheryRange: return "RE_building_archery_range";
                case GridCellType.Stables: return "RE_building_stable";
                case GridCellType.KnightsQuarters: return "RE_building_knights_manor";
                case GridCellType.Workshop: return "RE_building_workshop";
                case GridCellType.Path: return "RE_building_road";
                case GridCellType.Dam: return "RE_building_dam";
                case GridCellType.Bridge: return "RE_building_bridge";
                case GridCellType.Harbour: return "RE_building_harbour";
                case GridCellType.Raising: return "RE_building_raise_terrain";
                case GridCellType.Lowering: return "RE_building_lower_terrain";
                // Terrain, resource, natural, enemy and other non-building types, and None, all
                // share the generic sprite.
                case GridCellType.Clearing:
                case GridCellType.Tomb:
                case GridCellType.StoneDeposit:
                case GridCellType.CoalDeposit:
                case GridCellType.SilverDeposit:
                case GridCellType.GoldDeposit:
                case GridCellType.Barren:
                case GridCellType.Riverbed:
                case GridCellType.Grass:
                case GridCellType.PineForest:
                case GridCellType.DecidForest:
                case GridCellType.Crop:
                case GridCellType.DecidStumps:
                case GridCellType.PineStumps:
                case GridCellType.Ruins:
                case GridCellType.FishingBoat:
                case GridCellType.TownWall:
                case GridCellType.Fish:
                case GridCellType.EnemyTowerBase:
                case GridCellType.EnemyTower:
                case GridCellType.BanditCamp:
                case GridCellType.InvaderCamp:
                case GridCellType.RaiderCamp:
                case GridCellType.Sand:
                case GridCellType.Sea:
                case GridCellType.Tree:
                case GridCellType.NaturalFood:
                case GridCellType.NaturalWood:
                case GridCellType.NaturalStone:
                case GridCellType.NaturalSilver:
                case GridCellType.HuntingBears:
                case GridCellType.HuntingBoars:
                case GridCellType.HuntingWolves:
                case GridCellType.None:
                    return "RE_building_normal";
            }
            // Reached only for a value that no case above lists, in which case the result is null.
            return null;
        }
    }

    /// <summary>
    /// Path action. Pressing it builds straight away when only one direction is possible, and
    /// otherwise lets the player pick a direction with arrows.
    /// </summary>
    public class PathExtensionButtonAction : ConstructionButtonAction
    {
        public PathExtensionButtonAction(string buttonName, GridCellType cellType, LocalizedStringID buttonTextID) : base(buttonName, cellType, buttonTextID)
        {
        }

        public override GridCellType CellType => GridCellType.Path;

        public override bool TryPerform(SelectionOptionsPanel panel, GameObject button, ClientRealmState realmState)
        {
            if (!button.GetComponent<UIButton>().isEnabled)
            {
                realmState.UIManager.GamePanelManager.ConstructionPopupPanel.Hide(false);

                PlayerActionEvaluatorResult result = PlayerActionEvaluator.EvaluateConstructionAction(realmState, realmState.SelectedCell, CellType);
                realmState.ShowMessage(result.FirstError);
                return false;
            }

            // The direct cast throws if panel is another type of panel. The null check only
            // catches a null panel.
            ConstructionOptionsPanel constructionOptionsPanel = (ConstructionOptionsPanel)panel;
            if (constructionOptionsPanel != null)
            {
                // The list holds neighbour indices into SelectedCell.Neighbours. Exactly one entry
                // builds into that neighbour at once; zero or several entries show the direction
                // arrows.
                List<int> pathDirections = realmState.SelectedCell.CalculatePossiblePathDirections(false);
                if (pathDirections.Count == 1)
                {
                    constructionOptionsPanel.BuildPathDirectly((ClientGridCell)realmState.SelectedCell.Neighbours[pathDirections[0]]);
                }
                else
                {
                    constructionOptionsPanel.SetState(PanelState.PathExtension);
                    constructionOptionsPanel.ShowPathArrowHighlights(true);
                }
            }
            return false;
        }

        public override bool CanPerform(ClientRealmState realmState)
        {
            // Checks the type given to the constructor, while the disabled-button message
            // evaluates CellType, which is always Path here.
            return realmState.CurrentSelection != null && realmState.CanConstruct(realmState.CurrentSelection.Cell, m_cellType);
        }
    }

    /// <summary>
    /// Bridge action. Pressing it always enters the arrow-picking state, and it has no
    /// single-direction shortcut.
    /// </summary>
    public class BridgeConstructionButtonAction : ConstructionButtonAction
    {
        public BridgeConstructionButtonAction(string buttonName, GridCellType cellType, LocalizedStringID buttonTextID) : base(buttonName, cellType, buttonTextID)
        {
        }

        public override GridCellType CellType => GridCellType.Bridge;

        public override bool TryPerform(SelectionOptionsPanel panel, GameObject button, ClientRealmState realmState)
        {
            // Unlike the other actions, a disabled bridge button leaves the construction popup as
            // it is.
            if (!button.GetComponent<UIButton>().isEnabled)
            {
                PlayerActionEvaluatorResult result = PlayerActionEvaluator.EvaluateConstructionAction(realmState, realmState.SelectedCell, CellType);
                realmState.ShowMessage(result.FirstError);
                return false;
            }

            // If the panel isn't a ConstructionOptionsPanel, an enabled press does nothing.
            ConstructionOptionsPanel constructionOptionsPanel = panel as ConstructionOptionsPanel;
            if (constructionOptionsPanel != null)
            {
                constructionOptionsPanel.SetState(PanelState.BridgeExtension);
                constructionOptionsPanel.ShowBridgeArrowHighlights(true);
            }
            return false;
        }

        public override bool CanPerform(ClientRealmState realmState)
        {
            return realmState.CurrentSelection != null && realmState.CanConstruct(realmState.CurrentSelection.Cell, m_cellType);
        }
    }
}
