/*
 * Lets the player arrange units from a scrollable list into a 3 by 3 army grid by tapping or
 * dragging, then sends the result to the realm. The panel edits a local list of slot entries (unit
 * ID plus X and Y). The grid helpers read and change that list, and ApplyChanges copies it into
 * the realm's military config and issues the army order. PanelFrameStepUpdate runs every frame. It
 * compares the realm's available units with a cached snapshot and rebuilds the list rows whenever
 * the dirty flag is set. It then recolours rows and slots and advances the flash, fade, slide and
 * scroll animations. Rows are grouped and sorted by a numeric prefix written into each row's
 * transform name.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public class ArmySetupPanel : GamePanel
	{
		#region Subtypes

		/// <summary>
		/// Widget references for one cloned list row. AddUnitToList builds each one, and the rows
		/// are kept in m_unitDictionary keyed by unit ID.
		/// </summary>
		private class ListItem
		{
			public Transform Transform;
			public UISprite Background;
			public UISprite UnitIcon;
			public UILabel Name;
			public UILabel Experience;
			public UILabel Stats;
			public UISprite Skill;
			public UILabel Status;
			public MilitaryUnitDragDropItem DragItem;
			public UILabel RankLabel;
		}

		/// <summary>
		/// A pooled sprite that slides a unit portrait from one grid slot to the slot in front of
		/// it when PullItemsDown closes a gap. Used stays true until PanelFrameStepUpdate finishes
		/// the slide and hides the sprite.
		/// </summary>
		private class GhostItem
		{
			public UISprite UnitIcon;
			public float AnimationTimer;
			public Vector3 StartPosition;
			public Vector3 EndPosition;
			public bool Used;
		}

		/// <summary>
		/// Current interaction state. UpdateDropButtons uses it to decide which slots are enabled
		/// and highlighted, and OnDropItemClicked and TryPlaceOrSwapItemsAtSlot use it to decide
		/// what a tap or drop does.
		/// </summary>
		private enum ActionType 
		{
			Idle,
			TappingScrollList,
			TappingButtonGrid,
			DraggingScrollList,
			DraggingButtonGrid
		}

		/// <summary>
		/// The integer values become the first digit of each row's transform name in
		/// UpdateItemInList. SortUnitList parses that digit, so rows land under the separators
		/// named "000", "100" and "200". Reordering these values would move rows into other
		/// sections.
		/// </summary>
		private enum ListSectionType 
		{
			RequiresAttention, 
			MilitiaUnits, 
			RecruitedUnits
		}

		/// <summary>
		/// The declaration order must match the order in which the constructor adds header buttons.
		/// UpdateHeaderButtons treats the enum's integer value as the index into m_headerButtons.
		/// </summary>
		private enum UnitListSortType
		{
			Name,
			Rank,
			Attribs,
			Skill,
			XP,
			Status
		}

		/// <summary>
		/// SortUnitList computes every comparison in descending order first and negates the result
		/// for Ascending.
		/// </summary>
		private enum UnitListSortMode 
		{
			Ascending, 
			Decending
		}

		#endregion Subtypes
		
		#region Fields

		/// <summary>
		/// Sentinel for "no unit". SetSelectedUnit treats any negative ID as clearing the
		/// selection.
		/// </summary>
		private const int UnitIDNone = -1;
		/// <summary>
		/// Compared with ListHeight() in OnDropItemClicked. The list scrolls to the tapped unit's
		/// row only when the rows are taller than this.
		/// </summary>
		private const float ListSize = 800f;
		
		private GameObject m_exitGameObject;
		
		/// <summary>
		/// A slot object on the panel root used as the floating portrait under the pointer.
		/// StartDrag shows it, UpdateDrag moves it and ReleaseDrag hides it.
		/// </summary>
		private UIArmyLayout.UnitSlot m_dragItem;
		
		/// <summary>
		/// Section header rows inside the list grid. Their names start with the section digits, so
		/// SortUnitList places each one above its section's rows.
		/// </summary>
		private Transform m_attentionSeparator;
		private Transform m_militiaSeparator;
		private Transform m_recruitedSeparator;
		/// <summary>
		/// Inactive template row that AddUnitToList clones for each unit.
		/// </summary>
		private Transform m_uiItemTransform;
		private Transform m_uiDetailsTransform;
		private Transform m_uiLocateTransform;
		private Transform m_uiHealAllTransform;
		private Transform m_uiHealTransform;

		private UIScrollView m_uiScrollView;
		private UIPanel m_uiPanel;
		private Transform m_uiGridTransform;
		private Transform m_uiScrollViewTransform;
		private UIGridExtended m_uiGrid;

		private UILabel m_healSingleValue;
		private UILabel m_healAllValue;
		private UISprite m_healSingleIcon;
		private UISprite m_healAllIcon;

		/// <summary>
		/// Arrow sprites on the separators. The Update…Visibility methods rotate them to -90
		/// degrees when a section is open and 90 when it is collapsed.
		/// </summary>
		private Transform m_attentionPip;
		private Transform m_militiaPip;
		private Transform m_recruitedPip;

		private ActionType m_actionType = ActionType.Idle;

		/// <summary>
		/// Kept in step with m_selectedUnit by SetSelectedUnit. m_selectedUnit is null when the ID
		/// is negative or the realm has no such unit.
		/// </summary>
		private int m_currentSelectedId = UnitIDNone;
		private MilitaryConfig.Unit m_selectedUnit;

		/// <summary>
		/// Slot under the pointer during a tap or drag. PanelFrameStepUpdate pulses its overbright
		/// while the action type is not Idle.
		/// </summary>
		private UIArmyLayout.UnitSlot m_hoveringSurface;
		/// <summary>
		/// Slots that were just given a unit with animation. Each flashes until its FlashingTimer
		/// reaches the configured highlight length.
		/// </summary>
		private List<UIArmyLayout.UnitSlot> m_highlightingSurfaces = new List<UIArmyLayout.UnitSlot>();
		/// <summary>
		/// Number of grid entries removed when the current drag began. A positive count lets
		/// ReleaseDrag put the unit back in its origin slot when it is dropped outside the grid.
		/// </summary>
		private int m_deletedItemsInDropSurface;

		/// <summary>
		/// Scroll bar value saved when leaving for customisation or exiting. It is written back
		/// during the first frames after Setup.
		/// </summary>
		private float m_lastScrollValue;

		/// <summary>
		/// Set while a drag is in progress and cleared on release.
		/// </summary>
		private MilitaryConfig.Unit m_unlockDraggedUnit;
		
		/// <summary>
		/// Frame counter reset by Setup and wrapped at 10000. While it is below 2, the saved scroll
		/// value is reapplied. Because it is incremented before the check, that happens on the
		/// first frame after the reset.
		/// </summary>
		private int m_absoluteScrolling;
		private float m_hoveringTimer;
		
		/// <summary>
		/// Starts at 1 so no scroll animation runs until ScrollTo resets it. ScrollTo sets the old
		/// and new positions and the length, and PanelFrameStepUpdate eases between them.
		/// </summary>
		private float m_animatedScrollTimer = 1f;
		private float m_animatedScrollNewPosition;
		private float m_animatedScrollOldPosition;
		private float m_animatedScrollTimeLenght = 0.3f;
		private bool m_animatingScrollView;

		/// <summary>
		/// Set after PostRealmDeserialization triggers a rebuild, so later deserialisations return
		/// early until the next Setup clears it.
		/// </summary>
		private bool m_reinitialised;
		/// <summary>
		/// While m_dirty is set, each frame rebuilds the list. m_dirtyTimes keeps the flag set for
		/// that many extra frames. For example, with m_dirtyTimes = 2, three consecutive frames
		/// rebuild (2→1, 1→0, then the flag clears).
		/// </summary>
		private bool m_dirty;
		private int m_dirtyTimes;

		// Local fields to keep track of data in running list
		private UIGridExtended m_buttonGrid;
		/// <summary>
		/// Disband button. UpdateButtons shows it only when a non-militia unit is selected.
		/// </summary>
		private Transform m_disbandTransform;

		/// <summary>
		/// Grid slots that gated content keeps locked. Setup rebuilds the set, ClearLists empties
		/// it and IsSlotUnlocked checks it.
		/// </summary>
		private HashSet<MilitaryConfig.ArmyUnitConfig> m_tierLockedSlots = new HashSet<MilitaryConfig.ArmyUnitConfig>();
		
		/// <summary>
		/// Open or collapsed state of the attention (assigned), militia and recruited list
		/// sections. SetSelectedUnit reopens a collapsed section that contains the newly selected
		/// unit.
		/// </summary>
		private bool m_unitsListMilitiaSectionOpen = true;		private bool m_unitsListAssignedSectionOpen = true;
		private bool m_unitsListAvailableSectionOpen = true;

		/// <summary>
		/// Grid slots indexed [x, y]. Column x = 2 carries the catapult icon and is the only column
		/// where CanPlaceArtilleryAt allows artillery.
		/// </summary>
		private readonly UIArmyLayout.UnitSlot[,] m_dropButtons = new UIArmyLayout.UnitSlot[3, 3];
		/// <summary>
		/// Origin slot of the unit being moved. SetSelectedUnit and RemoveUnitfromDropButtons set
		/// both coordinates to -99 to mean there is no origin, and a negative SlotX lets a
		/// placement replace the occupant outright.
		/// </summary>
		private readonly MilitaryConfig.ArmyUnitConfig m_armySlotInTheAir = new MilitaryConfig.ArmyUnitConfig();

		/// <summary>
		/// Snapshot of the realm's available units taken at the last rebuild. Each frame it is
		/// compared position by position to detect changes.
		/// </summary>
		private readonly List<MilitaryConfig.Unit> m_unitsCache = new List<MilitaryConfig.Unit>();
		/// <summary>
		/// IDs of units that cannot battle (wounded, disconnected or unsupported). Their rows are
		/// refreshed every frame so healing timers count down.
		/// </summary>
		private readonly List<int> m_unitsInWoundedList = new List<int>();
		/// <summary>
		/// Unit IDs split by list section during BuildUnitsList. A unit in the local army goes to
		/// the assigned set, other militia go to the militia list, and the rest go to the available
		/// list.
		/// </summary>
		private readonly HashSet<int> m_unitsInAssignedList = new HashSet<int>();
		private readonly List<int> m_unitsInMilitiaList = new List<int>();
		private readonly List<int> m_unitsInAvailableList = new List<int>();
		/// <summary>
		/// Unit ID to list row.
		/// </summary>
		private readonly Dictionary<int, ListItem> m_unitDictionary = new Dictionary<int, ListItem>();
		/// <summary>
		/// Card transform to grid slot, filled once in the constructor.
		/// </summary>
		private readonly Dictionary<Transform, UIArmyLayout.UnitSlot> m_cardDictionary = new Dictionary<Transform, UIArmyLayout.UnitSlot>();

		// Local armies.
		private readonly List<MilitaryConfig.ArmyUnitConfig> m_localArmyConfig = new List<MilitaryConfig.ArmyUnitConfig>();
		/// <summary>
		/// Copy of the local army as it was after loading or the last ApplyChanges.
		/// </summary>
		private readonly List<MilitaryConfig.ArmyUnitConfig> m_initialLocalArmyConfig = new List<MilitaryConfig.ArmyUnitConfig>();
		/// <summary>
		/// Slots whose portrait is fading out after removal. While a slot is in this set,
		/// UpdateDropButtons does not redraw it.
		/// </summary>
		private readonly HashSet<UIArmyLayout.UnitSlot> m_clearingItems = new HashSet<UIArmyLayout.UnitSlot>();
		/// <summary>
		/// Nine ghost sprites, one per card, reused for slide animations. m_movingItems maps each
		/// destination slot to the ghost currently sliding into it.
		/// </summary>
		private readonly List<GhostItem> m_movingItemsPool = new List<GhostItem>();
		private readonly Dictionary<UIArmyLayout.UnitSlot, GhostItem> m_movingItems = new Dictionary<UIArmyLayout.UnitSlot, GhostItem>();

		/// <summary>
		/// Default list order is by stats, highest first.
		/// </summary>
		private UnitListSortType m_unitListSortType = UnitListSortType.Attribs;
		private UnitListSortMode m_unitListSortMode = UnitListSortMode.Decending;
		private readonly List<UIButton> m_headerButtons = new List<UIButton>();

		private ConfirmationPanel m_confirmationPanel;

		#endregion Fields

		#region Constructors
		
		public ArmySetupPanel(GamePanelManager panelManager)
			: base(panelManager, GamePanelType.ArmySetupPanel)
		{
			// Kept so the disband handlers can hide the confirmation dialog after the player
			// answers.
			m_confirmationPanel = (ConfirmationPanel) panelManager.GetPanel(GamePanelType.ConfirmationPanel);


			SetTitle(LocalizedStringID.ArmySetup_Title);

			// Header buttons are added in the same order as UnitListSortType, which
			// UpdateHeaderButtons relies on to grey out all but the active sort column.
			var header = TransformHelpers.FindIncludingInactive(Transform, "Headers");

			var label1 = InitialiseLabel("Header1", LocalizedStringID.ArmySetup_Header_Unit, header);
			label1.GetComponent<UIButtonClick>().OnClicked = OnNameHeaderClicked;
			m_headerButtons.Add(label1.GetComponent<UIButton>());

			var label2 = InitialiseLabel("Header2", LocalizedStringID.ArmySetup_Header_Rank, header);
			label2.GetComponent<UIButtonClick>().OnClicked = OnRankHeaderClicked;
			m_headerButtons.Add(label2.GetComponent<UIButton>());

			var label3 = InitialiseLabel("Header3", LocalizedStringID.ArmySetup_Header_Statistics, header);
			label3.GetComponent<UIButtonClick>().OnClicked = OnAttribsHeaderClicked;
			m_headerButtons.Add(label3.GetComponent<UIButton>());

			var label3b	= InitialiseLabel("Header3.5", LocalizedStringID.UnitCustomise_SubHeader_Skills, header);
			label3b.GetComponent<UIButtonClick>().OnClicked = OnSkillHeaderClicked;
			m_headerButtons.Add(label3b.GetComponent<UIButton>());

			var label4 = InitialiseLabel("Header4", LocalizedStringID.ArmySetup_Header_EXP, header);
			label4.GetComponent<UIButtonClick>().OnClicked = OnXPHeaderClicked;
			m_headerButtons.Add(label4.GetComponent<UIButton>());

			var label5 = InitialiseLabel("Header5", LocalizedStringID.ArmySetup_Header_Status, header);
			label5.GetComponent<UIButtonClick>().OnClicked = OnStatusHeaderClicked;
			m_headerButtons.Add(label5.GetComponent<UIButton>());

			// Tapping empty panel background clears the selection (see OnBackgroundClicked).
			TransformHelpers.FindIncludingInactive(Transform, "ArmySetupPanel").GetComponent<UIButtonClick>().OnClicked = OnBackgroundClicked;

			m_exitGameObject = TransformHelpers.FindIncludingInactive(Transform, "Exit").gameObject;
			m_exitGameObject.GetComponent<UIButtonClick>().OnClicked = OnExitClicked;
			

			// List Setup
			var listContainer = TransformHelpers.FindIncludingInactive(Transform, "Container");
			m_uiScrollViewTransform = listContainer;

			m_uiPanel = listContainer.GetComponent<UIPanel>();
			m_uiScrollView = listContainer.GetComponent<UIScrollView>();

			m_uiGridTransform = TransformHelpers.FindIncludingInactive(Transform, "Grid");
			m_uiGrid = m_uiGridTransform.gameObject.GetComponent<UIGridExtended>();
			// The grid orders its children with SortUnitList, so every Reposition call re-sorts
			// the rows by the current sort type and mode.
			m_uiGrid.CustomSort = SortUnitList;

			m_uiItemTransform = TransformHelpers.FindIncludingInactive(m_uiGridTransform, "Item");
			// The template row stays hidden. Only its clones appear in the list.
			NGUITools.SetActive(m_uiItemTransform.gameObject, false);

			// The leading digits in these names put each separator first within its section when
			// SortUnitList parses them.
			m_attentionSeparator = TransformHelpers.FindIncludingInactive(m_uiGridTransform, "000 AttentionSeparator");
			m_militiaSeparator = TransformHelpers.FindIncludingInactive(m_uiGridTransform, "100 BasicSeparator");
			m_recruitedSeparator = TransformHelpers.FindIncludingInactive(m_uiGridTransform, "200 RecruitedSeparator");

			m_attentionPip = TransformHelpers.FindIncludingInactive(m_attentionSeparator, "Pip");
			m_militiaPip = TransformHelpers.FindIncludingInactive(m_militiaSeparator, "Pip");
			m_recruitedPip = TransformHelpers.FindIncludingInactive(m_recruitedSeparator, "Pip");

			TransformHelpers.FindIncludingInactive(m_attentionSeparator, "Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Categories_RequiresAttention);
			TransformHelpers.FindIncludingInactive(m_militiaSeparator, "Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Categories_BasicUnits);
			TransformHelpers.FindIncludingInactive(m_recruitedSeparator, "Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Categories_RecruitedUnits);

			m_attentionSeparator.GetComponent<UIButtonClick>().OnClicked = ToggleOpenSectionAttentionItems;
			m_militiaSeparator.GetComponent<UIButtonClick>().OnClicked = ToggleOpenSectionMilitiaItems;
			m_recruitedSeparator.GetComponent<UIButtonClick>().OnClicked = ToggleOpenSectionRecruitedItems;


			// Buttons behind modal

			m_buttonGrid = TransformHelpers.FindIncludingInactive(Transform, "CenterButtons").GetComponent<UIGridExtended>();

			m_uiDetailsTransform = TransformHelpers.FindIncludingInactive(m_buttonGrid.transform, "0Details");
			m_uiLocateTransform = TransformHelpers.FindIncludingInactive(m_buttonGrid.transform, "1Locate");
			m_uiHealTransform = TransformHelpers.FindIncludingInactive(m_buttonGrid.transform, "2Heal");
			m_uiHealAllTransform = TransformHelpers.FindIncludingInactive(m_buttonGrid.transform, "3HealAll");
			m_healSingleValue = TransformHelpers.FindIncludingInactive(m_uiHealTransform, "HealValue").GetComponent<UILabel>();
			m_healSingleIcon = TransformHelpers.FindIncludingInactive(m_uiHealTransform, "HealIcon").GetComponent<UISprite>();
			m_healAllValue	 = TransformHelpers.FindIncludingInactive(m_buttonGrid.transform, "HealAllValue").GetComponent<UILabel>();
			m_healAllIcon = TransformHelpers.FindIncludingInactive(m_buttonGrid.transform, "HealAllIcon").GetComponent<UISprite>();

			// Both heal buttons show their cost in gold. UpdateButtons writes the amounts each
			// frame.
			m_healSingleIcon.spriteName = IconTypeInfo.GetIconSpriteName(IconType.Gold);
			m_healAllIcon.spriteName = IconTypeInfo.GetIconSpriteName(IconType.Gold);

			InitialiseLabel("Label", LocalizedStringID.UI_Action_Customise, m_uiDetailsTransform);
			InitialiseLabel("Label", LocalizedStringID.Masters_Action_Locate, m_uiLocateTransform);
			InitialiseLabel("Label", LocalizedStringID.UI_Action_ReinforceAll, m_uiHealAllTransform);
			InitialiseLabel("Label", LocalizedStringID.UI_Action_Reinforce, m_uiHealTransform);

			m_uiDetailsTransform.GetComponent<UIButtonClick>().OnClicked = OnUpgradeClicked;
			m_uiLocateTransform.GetComponent<UIButtonClick>().OnClicked = OnLocateClicked;
			m_uiHealAllTransform.GetComponent<UIButtonClick>().OnClicked = OnHealAllClicked;
			m_uiHealTransform.GetComponent<UIButtonClick>().OnClicked = OnHealClicked;

			// Disabled buttons still get click handlers that explain to the player why the action
			// is unavailable.
			m_uiDetailsTransform.GetComponent<UIButtonClick>().OnClickedDisabled = OnDetailsClickedWhenDisabled;
			m_uiLocateTransform.GetComponent<UIButtonClick>().OnClickedDisabled = OnLocateClickedWhenDisabled;
			m_uiHealAllTransform.GetComponent<UIButtonClick>().OnClickedDisabled = OnHealAllClickedWhenDisabled;
			m_uiHealTransform.GetComponent<UIButtonClick>().OnClickedDisabled = OnHealClickedWhenDisabled;

			// Buttons in front of mask

			m_dragItem = new UIArmyLayout.UnitSlot(Transform);
			m_cardDictionary.Clear();

			// Builds the nine cards and one ghost sprite per card. Each card is looked up by name
			// "card0" to "card8", and its grid coordinates come from the layout's index mapping.
			m_movingItemsPool.Clear();
			for (var i = 0; i < 9; i++)
			{
				int x, y;
				UIArmyLayout.GetCoordinateFromIndex(i, out x, out y);
				var card = TransformHelpers.FindIncludingInactive(Transform, "card" + i);
				var button = new UIArmyLayout.UnitSlot(card, i);

				// Only the x = 2 column has a catapult icon. Setup and the locked-slot code toggle
				// it only for that column.
				if (x == 2)
				{
					button.CatapultIcon = TransformHelpers.FindIncludingInactive(card, "catapult").GetComponent<UISprite>();
				}
				
				card.GetComponent<UIButtonClick>().OnClicked = OnDropItemClicked;
				card.GetComponent<MilitaryUnitButton>().Setup(this, button);

				button.RemoveButton.GetComponent<UIButtonClick>().OnClicked = OnRemoveClicked;
				
				m_dropButtons[x, y] = button;
				// Grid cards act as drag sources of type ButtonGrid, so StartDrag knows the unit
				// is moving from one slot to another rather than coming from the list.
				m_dropButtons[x, y].DropItem.ArmySetupPanel = this;
				m_dropButtons[x, y].DropItem.UnitID = UnitIDNone;
				m_dropButtons[x, y].DropItem.Type = MilitaryUnitDragDropItem.ItemType.ButtonGrid;
				NGUITools.SetActive(m_dropButtons[x, y].RemoveButton.gameObject, true);

				m_cardDictionary.Add(card, button);

				var ghost = new GhostItem
				{
					UnitIcon = TransformHelpers.FindIncludingInactive(Transform, "ghost" + i).GetComponent<UISprite>(),
					Used = false
				};
				NGUITools.SetActive(ghost.UnitIcon.gameObject, false);
				m_movingItemsPool.Add(ghost);
			}

			// Starts with nothing selected, which also resets the origin slot to -99.
			SetSelectedUnit(UnitIDNone);
			
			m_disbandTransform = TransformHelpers.FindIncludingInactive(Transform, "4Disband");
			TransformHelpers.FindIncludingInactive(m_disbandTransform, "Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.UI_Action_Disband);
			m_disbandTransform.GetComponent<UIButtonClick>().OnClicked = OnDisbandClick;
			m_disbandTransform.GetComponent<UIButtonClick>().OnClickedDisabled = OnDisbandClickedWhenDisabled;
		}
		
		#endregion Constructors

		#region Properties

		/// <summary>
		/// Returns the transform name of the first Swordsmen row found while enumerating the row
		/// dictionary, or an empty string when there is none.
		/// </summary>
		public string SwordsmenItemName
		{
			get
			{
				foreach (var kvp in m_unitDictionary)
				{
					var unit = ClientRealmState.MilitaryConfig.GetUnit(kvp.Key);

					if (unit != null && unit.Type == UnitType.Swordsmen)
					{
						return kvp.Value.Transform.name;
					}
				}

				return string.Empty;
			}
		}
		
		#endregion Properties

		#region Methods

		/// <summary>
		/// Rebuilds the panel after realm data arrives, but only if the realm's units no longer
		/// match what the list shows. The counts of available units against rows, and of assigned
		/// entries against the assigned set, are compared first. Then each available ID must have a
		/// row and each assigned ID must be in the assigned set.
		/// </summary>
		public override void PostRealmDeserialization(int ackID)
		{
			if (m_reinitialised)
			{
				return;
			}

			var availableUnits = ClientRealmState.MilitaryConfig.GetAvailableUnits();
			var assignedUnits = ClientRealmState.MilitaryConfig.GetAssignedUnits();

			m_dirty = (availableUnits.Count != m_unitDictionary.Count) || (m_unitsInAssignedList.Count != assignedUnits.Count);

			if (!m_dirty)
			{
				foreach (var unit in availableUnits)
				{
					if (!m_unitDictionary.ContainsKey(unit.ID))
					{
						m_dirty = true;
						break;
					}
				}
				
				foreach (var configUnit in assignedUnits)
				{
					if (!m_unitsInAssignedList.Contains(configUnit.ID))
					{
						m_dirty = true;
						break;
					}
				}
			}

			if (m_dirty)
			{
				Setup();
				m_reinitialised = true;
				// This makes sure the reinint doesn't get stuck between two states due to wrong order when sowing custoler/battle results
				m_dirtyTimes = 2;
			}
		}

		/// <summary>
		/// Behaves like ChangeSortType(Name, Ascending). A second click on the active header flips
		/// the mode, and Reposition re-sorts the rows.
		/// </summary>
		private void OnNameHeaderClicked(GameObject button)
		{
			if (m_unitListSortType == UnitListSortType.Name)
			{
				m_unitListSortMode = (m_unitListSortMode == UnitListSortMode.Decending ? UnitListSortMode.Ascending : UnitListSortMode.Decending);
			}
			else
			{
				m_unitListSortType = UnitListSortType.Name;
				m_unitListSortMode = UnitListSortMode.Ascending;
			}

			m_uiGrid.Reposition();
		}

		private void OnRankHeaderClicked(GameObject button)
		{
			ChangeSortType(UnitListSortType.Rank, UnitListSortMode.Decending);
		}

		private void OnAttribsHeaderClicked(GameObject button)
		{
			ChangeSortType(UnitListSortType.Attribs, UnitListSortMode.Decending);
		}

		private void OnSkillHeaderClicked(GameObject button)
		{
			ChangeSortType(UnitListSortType.Skill, UnitListSortMode.Decending);
		}

		private void OnXPHeaderClicked(GameObject button)
		{
			ChangeSortType(UnitListSortType.XP, UnitListSortMode.Decending);
		}

		private void OnStatusHeaderClicked(GameObject button)
		{
			ChangeSortType(UnitListSortType.Status, UnitListSortMode.Ascending);
		}

		/// <summary>
		/// Clicking the active column flips between ascending and descending, and switching column
		/// starts in the column's own mode. For example, from Attribs Descending, clicking Rank
		/// gives Rank Descending and clicking Rank again gives Rank Ascending.
		/// </summary>
		private void ChangeSortType(UnitListSortType newSortType, UnitListSortMode startMode)
		{
			if (m_unitListSortType == newSortType)
			{
				m_unitListSortMode = (m_unitListSortMode == UnitListSortMode.Decending ? UnitListSortMode.Ascending : UnitListSortMode.Decending);
			}
			else
			{
				m_unitListSortType = newSortType;
				m_unitListSortMode = startMode;
			}

			m_uiGrid.Reposition();
		}

		/// <summary>
		/// Hides this panel and opens the disband confirmation, with artillery-specific text. The
		/// disband button is shown only while a non-militia unit is selected, so m_selectedUnit is
		/// set here.
		/// </summary>
		private void OnDisbandClick(GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
			var messageText = LanguageManager.GetLocalizedString(UnitTypeInfo.IsArtillery(m_selectedUnit.Type) ? LocalizedStringID.ArmySetup_DisbandArtillery_Confirm : LocalizedStringID.ArmySetup_Disband_Confirm);
			var confirmText = LanguageManager.GetLocalizedString(LocalizedStringID.UI_Action_Confirm);
			var initialiser = new ConfirmDisbandUnitPanelInitialiser(
				LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Disband_Title),
				messageText,
				confirmText,
				m_selectedUnit.Type,
				m_selectedUnit.RankIndex,
				OnDisbandConfirmed,
				OnDisbandCanceled);
			
			GamePanelManager.TryShowConfirmDisbandUnitPanel(initialiser);
		}

		/// <summary>
		/// The unit is captured before SetSelectedUnit clears m_selectedUnit. It is removed from
		/// the grid (pulling its row forward), its row is dropped, the new army is committed, and
		/// only then is the disband order issued. Setting m_dirtyTimes keeps the list rebuilding
		/// for extra frames while the realm catches up.
		/// </summary>
		private void OnDisbandConfirmed(GameObject button)
		{
			RemoveUnlockHighlight();
			var unit = m_selectedUnit;

			var activeSlot = GetSlotWithUnit(unit.ID);

			if (activeSlot != null)
			{
				RemoveUnitfromDropButtons(unit.ID, activeSlot.SlotY, false);
			}

			ClearUnitEverywhere(unit.ID);
			
			ApplyChanges();

			m_confirmationPanel.Hide(false);

			SetSelectedUnit(UnitIDNone);
			
			ClientRealmState.IssueDisbandUnitFromBuilding(unit);

			GamePanelManager.HideCurrentPanel();
			GamePanelManager.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Army, null);
			
			m_dirtyTimes = 2;
		}

		/// <summary>
		/// Closes the dialog and returns to the army tab of the setups panel without changing
		/// anything.
		/// </summary>
		private void OnDisbandCanceled(GameObject button)
		{
			m_confirmationPanel.Hide(false);
			GamePanelManager.HideCurrentPanel();
			GamePanelManager.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Army, null);
		}

		/// <summary>
		/// Fully reinitialises the panel from realm data. It clears and rebuilds rows and the local
		/// army, runs one frame update to classify units, and applies gated-content slot locks to
		/// the cards. It then sets section visibility and refreshes the list layout and scroll
		/// view. A second frame update draws the grid with the locks applied.
		/// </summary>
		public void Setup()
		{
			m_hoveringTimer = 0f;
			m_animatedScrollNewPosition = 0f;
			m_animatedScrollOldPosition = 0f;
			m_animatedScrollTimer = 1f;
			m_animatedScrollTimeLenght = 0.3f;
			m_animatingScrollView = false;
			m_reinitialised = false;

			m_dirty = true;

			// SetupInitialList empties m_tierLockedSlots through ClearLists, so the lock set is
			// rebuilt below after this call.
			SetupInitialList();

			// With m_dirty set, this frame update runs BuildUnitsList, which fills the section
			// lists that the militia check below reads.
			PanelFrameStepUpdate(0f);
			
			m_actionType = ActionType.Idle;

			var gatedContent = m_clientRealm.ClientRealmState.GatedContent;
			m_tierLockedSlots = MilitaryConfig.GetLockedSlotsForGatedContent(
				gatedContent.IsUnlocked(GatedContentType.ArmySlot6),
				gatedContent.IsUnlocked(GatedContentType.ArmySlot7),
				gatedContent.IsUnlocked(GatedContentType.ArmySlot8),
				gatedContent.IsUnlocked(GatedContentType.ArmySlot9));
			
			// Resets every card to an unlocked look. A card's collider stays off if the UI manager
			// has its button disabled.
			for (var y = 0; y < 3; y++)
			{
				for (var x = 0; x < 3; x++)
				{
					m_dropButtons[x, y].Background.color = Color.white;
					m_dropButtons[x, y].Button.isEnabled = true;
					m_dropButtons[x, y].Collider.enabled = !ClientRealmState.UIManager.IsButtonDisabled(m_dropButtons[x, y].Button.gameObject);
					m_dropButtons[x, y].RemoveButton.GetComponent<Collider>().enabled = !ClientRealmState.UIManager.IsButtonDisabled(m_dropButtons[x, y].Button.gameObject);

					NGUITools.SetActive(m_dropButtons[x, y].Frame.gameObject, true);
					NGUITools.SetActive(m_dropButtons[x, y].PadLockIcon.gameObject, false);

					if (x == 2)
					{
						NGUITools.SetActive(m_dropButtons[x, y].CatapultIcon.gameObject, true);
					}
				}
			}

			// Locked slots are greyed, lose their frame and catapult icon, and show a padlock.
			// OnDropItemClicked shows the unlock requirements when they are tapped.
			foreach (var slotConfig in m_tierLockedSlots)
			{
				m_dropButtons[slotConfig.SlotX, slotConfig.SlotY].Background.color = new Color(0.5f, 0.5f, 0.5f, 1f);

				NGUITools.SetActive(m_dropButtons[slotConfig.SlotX, slotConfig.SlotY].Frame.gameObject, false);
				NGUITools.SetActive(m_dropButtons[slotConfig.SlotX, slotConfig.SlotY].PadLockIcon.gameObject, true);

				if (slotConfig.SlotX == 2)
				{
					NGUITools.SetActive(m_dropButtons[slotConfig.SlotX, slotConfig.SlotY].CatapultIcon.gameObject, false);
				}
			}

			var availableUnits = ClientRealmState.MilitaryConfig.GetAvailableUnits();

			// Collapses the militia section when any unit has a rank above 0 and the recruited
			// section has units. This only closes the section, never reopens it.
			foreach (var unit in availableUnits)
			{
				if (unit.RankIndex > 0 && m_unitsInAvailableList.Count > 0)
				{
					m_unitsListMilitiaSectionOpen = false;
					break;
				}
			}

			UpdateAssignedUnitsVisibility();
			UpdateMilitiaUnitsVisibility();
			UpdateRecruitedUnitsVisibility();

			NGUITools.SetActive(m_attentionSeparator.gameObject, m_unitsInAssignedList.Count > 0);
			NGUITools.SetActive(m_recruitedSeparator.gameObject, m_unitsInAvailableList.Count > 0);

			m_uiDetailsTransform.GetComponent<UIButton>().isEnabled = false;
			m_uiHealAllTransform.GetComponent<UIButton>().isEnabled = false;
			m_uiHealTransform.GetComponent<UIButton>().isEnabled = false;

			m_uiDetailsTransform.GetComponent<UIButton>().isEnabled = false;
			m_uiHealAllTransform.GetComponent<UIButton>().isEnabled = false;
			m_uiHealTransform.GetComponent<UIButton>().isEnabled = false;
			
			NGUITools.SetActive(m_dragItem.Background.gameObject, false);

			// Lays out the grid without smooth animation so rows snap straight to their sorted
			// places.
			m_uiGrid.animateSmoothly = false;
			RepositionUnitGrid();

			m_uiPanel.Update();
			m_uiScrollView.enabled = true;
			NGUITools.SetActive(m_uiScrollView.gameObject, true);
			
			PanelFrameStepUpdate(0f);

			// Resetting the counter makes the next frame restore the saved scroll value. Setting
			// the timer to 1 cancels any pending scroll animation.
			m_absoluteScrolling = 0;
			m_animatedScrollTimer = 1f;

		}

		/// <summary>
		/// Per-frame driver for the panel. It refreshes rows of units that cannot battle, detects
		/// realm changes, and rebuilds the list while dirty. It then recolours rows, updates the
		/// grid cards and action buttons, and advances all animations. Each animation loop drops at
		/// most one finished entry per frame and then breaks, because it has just modified the
		/// collection it is enumerating.
		/// </summary>
		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);
			UpdateRecruitedUnitsVisibility();

			// Next line is a fix for missing images from the unit portraits, Unity Bug maybe? 
			m_uiPanel.clipping = UIDrawCall.Clipping.None;
			m_uiPanel.clipping = UIDrawCall.Clipping.AlphaClip;
			
			// deal with wounded changing like on customise
			foreach (var unitID in m_unitsInWoundedList)
			{
				var unit = ClientRealmState.MilitaryConfig.GetUnit(unitID);
				
				if (unit != null)
				{
					var item = m_unitDictionary[unitID];
					UpdateItemInList(item, unit);
				}
			}

			// The cached snapshot is compared position by position. A different count, a different
			// ID at any index, or a change in wounded, disconnected or supported state marks the
			// list dirty.
			var availableUnits = ClientRealmState.MilitaryConfig.GetAvailableUnits();

			if (availableUnits.Count != m_unitsCache.Count)
			{
				m_dirty = true;
			}
			else
			{
				for (var i = 0; i < availableUnits.Count; ++i)
				{
					var unit = availableUnits[i];
					var localUnit = m_unitsCache[i];
					
					if ((unit == null) || (localUnit == null) ||
					    (unit.ID != localUnit.ID) ||
					    (ClientRealmState.IsUnitWounded(unit.ID) != ClientRealmState.IsUnitWounded(localUnit.ID)) ||
					    (unit.IsDisconnected != localUnit.IsDisconnected ) ||
					    (ClientRealmState.IsUnitSupported(unit) != ClientRealmState.IsUnitSupported(localUnit)))
					{
						m_dirty = true;
						break;
					}
				}
			}

			// Every dirty frame rebuilds. The flag clears only once m_dirtyTimes has counted down
			// to zero.
			if (m_dirty)
			{
				if (m_dirtyTimes <= 0)
				{
					m_dirty = false;
				}
				else
				{
					--m_dirtyTimes;
				}
				BuildUnitsList();
			}

			// The selection counts for the grid and buttons only when the selected ID still has a
			// list row.
			MilitaryConfig.Unit currentSelectedUnit = null;
			if (m_unitDictionary.ContainsKey(m_currentSelectedId))
			{
				currentSelectedUnit = ClientRealmState.MilitaryConfig.GetUnit(m_currentSelectedId);
			}

			foreach (var pair in m_unitDictionary)
			{
				// Rows for the selected unit and for units not in the grid keep white text. Units
				// already placed use the "used" font colour.
				if ((m_selectedUnit != null && m_selectedUnit.ID == pair.Key) ||
				    (GetSlotWithUnit(pair.Key) == null))
				{
					pair.Value.Name.color = Color.white;
					pair.Value.Stats.color = Color.white;
					pair.Value.Skill.color = Color.white;
					pair.Value.RankLabel.color = Color.white;
					pair.Value.Status.color = Color.white;
				}
				else
				{
					pair.Value.Name.color = ClientRealm.RealmUISettings.ArmySetupPanelListUsedFontColor;
					pair.Value.Stats.color = ClientRealm.RealmUISettings.ArmySetupPanelListUsedFontColor;
					pair.Value.Skill.color = ClientRealm.RealmUISettings.ArmySetupPanelListUsedFontColor;
					pair.Value.RankLabel.color = ClientRealm.RealmUISettings.ArmySetupPanelListUsedFontColor;
					pair.Value.Status.color = ClientRealm.RealmUISettings.ArmySetupPanelListUsedFontColor;
				}

				pair.Value.Background.color = GetListItemColor(pair.Key);
			}

			UpdateDropButtons(currentSelectedUnit);
			UpdateButtons(currentSelectedUnit);

			// Frame counter for restoring the saved scroll value. It wraps at 10000 so it cannot
			// overflow.
			m_absoluteScrolling++;
			m_absoluteScrolling = m_absoluteScrolling % 10000;
			if (m_uiScrollView.panel != null && m_absoluteScrolling < 2)
			{
				m_uiScrollView.verticalScrollBar.value = m_lastScrollValue;
				m_uiScrollView.RestrictWithinBounds(true);
			}

			// Pulses the hovered slot with |sin(t·f)|, giving an overbright that swings between 0
			// and 1.
			if (m_hoveringSurface != null && m_actionType != ActionType.Idle)
			{
				m_hoveringTimer += deltaTime;
				var interpolant = Mathf.Abs(Mathf.Sin(m_hoveringTimer * ClientRealm.RealmUISettings.ArmySetupPanelDropHighlightFrequency));
				m_hoveringSurface.Highlight.overbright = interpolant;
				m_hoveringSurface.UnitIcon.overbright = interpolant;
			}

			// Flash fades overbright from 1 to 0 over the configured length. For example, with a
			// length of 0.5 s, overbright is 0.5 after 0.25 s. Slots that are still fading out or
			// waiting for a ghost are skipped.
			foreach (var dropSurface in m_highlightingSurfaces)
			{
				if (m_clearingItems.Contains(dropSurface) || m_movingItems.ContainsKey(dropSurface))
				{
					continue;
				}

				dropSurface.FlashingTimer += deltaTime;
				dropSurface.UnitIcon.overbright = Mathf.LerpAngle(1f, 0f, dropSurface.FlashingTimer / ClientRealm.RealmUISettings.ArmySetupPanelDropHighlightAnimationLength);
				dropSurface.RankLabel.alpha = 1f;

				var unit = ClientRealmState.MilitaryConfig.GetUnit(dropSurface.DropItem.UnitID);

				if (unit != null)
				{
					// A freshly placed unit that cannot battle keeps its highlight and warning
					// icon at full alpha.
					var canBattle = UnitCanBattle(unit);
					NGUITools.SetActive(dropSurface.Highlight.gameObject, !canBattle);
					NGUITools.SetActive(dropSurface.WarningIcon.gameObject, !canBattle);
					
					if (!canBattle)
					{
						dropSurface.Highlight.alpha = 1f;
						dropSurface.WarningIcon.alpha = 1f;
					}
				}

				if (dropSurface.FlashingTimer >= ClientRealm.RealmUISettings.ArmySetupPanelDropHighlightAnimationLength)
				{
					m_highlightingSurfaces.Remove(dropSurface);
					break;
				}
			}
			
			// The alpha is computed before the timer advances, so the first frame of a fade still
			// draws at full opacity.
			foreach (var clearingSlot in m_clearingItems)
			{
				var interpolant = Mathf.LerpAngle(1f, 0f, clearingSlot.RemovalTimer / ClientRealm.RealmUISettings.ArmySetupPanelDropHidingAnimationLength);
				clearingSlot.RemovalTimer += deltaTime;

				clearingSlot.UnitIcon.alpha = interpolant;
				clearingSlot.WarningIcon.alpha = interpolant;
				clearingSlot.RankLabel.alpha = interpolant;
				NGUITools.SetActive(clearingSlot.Highlight.gameObject, false);

				if (clearingSlot.RemovalTimer >= ClientRealm.RealmUISettings.ArmySetupPanelDropHidingAnimationLength)
				{
					m_clearingItems.Remove(clearingSlot);
					break;
				}
			}

			// The ghost eases out along sin(t·π/2). Halfway through the length it has covered
			// about 71% of the distance. When it finishes, the ghost returns to the pool and is
			// hidden.
			foreach (var current in m_movingItems)
			{
				current.Value.AnimationTimer += deltaTime;
				var interp = current.Value.AnimationTimer / ClientRealm.RealmUISettings.ArmySetupPanelDropMovingAnimationLength;
				current.Value.UnitIcon.transform.position = Vector3.Lerp(current.Value.StartPosition, current.Value.EndPosition, Mathf.Sin(interp * Mathf.PI * 0.5f));

				if (current.Value.AnimationTimer >= ClientRealm.RealmUISettings.ArmySetupPanelDropMovingAnimationLength)
				{
					current.Value.Used = false;
					NGUITools.SetActive(current.Value.UnitIcon.gameObject, false);
					m_movingItems.Remove(current.Key);
					break;
				}
			}
			
			// Eases the scroll bar toward the target. ScrollTo's instant mode sets the timer to
			// infinity, so the clamped interpolant is 1 and the target is reached on the next
			// frame.
			if (m_animatingScrollView)
			{
				m_animatedScrollTimer += deltaTime;

				var interp = m_animatedScrollTimer / m_animatedScrollTimeLenght;
				interp = Mathf.Clamp(interp, 0f, 1f);
				m_uiScrollView.verticalScrollBar.value = Mathf.Lerp(m_animatedScrollOldPosition, m_animatedScrollNewPosition, Mathf.Sin(interp * Mathf.PI * 0.5f));

				if (m_animatedScrollTimer >= m_animatedScrollTimeLenght)
				{
					m_animatingScrollView = false;
					m_uiScrollView.verticalScrollBar.value = m_animatedScrollNewPosition;
				}
			}
			
			UpdateHeaderButtons();
		}

		/// <summary>
		/// Re-reads the realm's units, removes rows for units that no longer exist, and sorts the
		/// rest into the wounded, assigned, militia and available groups. It then refreshes row
		/// contents and re-sorts the grid.
		/// </summary>
		private void BuildUnitsList()
		{
			m_unitsCache.Clear();
			m_unitsCache.AddRange(ClientRealmState.MilitaryConfig.GetAvailableUnits());

			m_unitsInWoundedList.Clear();
			m_unitsInMilitiaList.Clear();
			m_unitsInAssignedList.Clear();
			m_unitsInAvailableList.Clear();

			// Removes one vanished unit per pass and restarts the scan, because
			// ClearUnitEverywhere removes entries from the dictionary being enumerated.
			do
			{
				var found = false;
				foreach (var pair in m_unitDictionary)
				{
					if (ClientRealmState.MilitaryConfig.GetUnit(pair.Key) == null)
					{
						ClearUnitEverywhere(pair.Key);
						found = true;
						break;
					}
				}

				if (!found)
				{
					break;
				}
			} while (true);

			// A unit in the local army goes to the assigned section even if it is militia. The
			// wounded list is independent of the section.
			foreach (var unit in ClientRealmState.MilitaryConfig.GetAvailableUnits())
			{
				if (!UnitCanBattle(unit))
				{
					m_unitsInWoundedList.Add(unit.ID);
				}

				if (IsUnitInArmy(unit.ID))
				{
					m_unitsInAssignedList.Add(unit.ID);
				}
				else if (unit.IsMilitia)
				{
					m_unitsInMilitiaList.Add(unit.ID);
				}
				else
				{
					m_unitsInAvailableList.Add(unit.ID);
				}
			}

			UpdateAssignedUnitsVisibility();
			UpdateMilitiaUnitsVisibility();
			UpdateRecruitedUnitsVisibility();

			NGUITools.SetActive(m_attentionSeparator.gameObject, m_unitsInAssignedList.Count > 0);
			NGUITools.SetActive(m_militiaSeparator.gameObject, m_unitsInMilitiaList.Count > 0);
			NGUITools.SetActive(m_recruitedSeparator.gameObject, m_unitsInAvailableList.Count > 0);

			foreach (var pair in m_unitDictionary)
			{
				var unit = ClientRealmState.MilitaryConfig.GetUnit(pair.Key);

				if (unit != null)
				{
					UpdateItemInList(pair.Value, unit);
				}
			}

			RepositionUnitGrid();
		}

		/// <summary>
		/// Highlights the header whose index equals the current sort type. Writing defaultColor too
		/// makes the button return to that colour after hover or press states.
		/// </summary>
		private void UpdateHeaderButtons()
		{
			for (var i = 0; i < m_headerButtons.Count; ++i)
			{
				var color = ((int) m_unitListSortType == i ? Color.white : Color.gray);
				m_headerButtons[i].GetComponent<UIWidget>().color = m_headerButtons[i].defaultColor = color;
			}
		}
		
		/// <summary>
		/// A unit can fight only when it is not wounded, not disconnected and still supported.
		/// </summary>
		private bool UnitCanBattle(MilitaryConfig.Unit unit)
		{
			return !ClientRealmState.IsUnitWounded(unit.ID) && !unit.IsDisconnected && ClientRealmState.IsUnitSupported(unit);
		}

		/// <summary>
		/// Begins a drag from a grid card or a list row. Selection is set first because
		/// SetSelectedUnit resets the origin slot, which the ButtonGrid case then records. The unit
		/// is removed from the local army right away, so slot checks during the drag see the grid
		/// without it.
		/// </summary>
		public void StartDrag(int unitId, Transform itemTransfrom, MilitaryUnitDragDropItem.ItemType type)
		{
			SetSelectedUnit(unitId);
			m_deletedItemsInDropSurface = 0;

			switch (type)
			{
				case MilitaryUnitDragDropItem.ItemType.ButtonGrid:
					m_actionType = ActionType.DraggingButtonGrid;
					var grid = itemTransfrom.gameObject.GetComponent<MilitaryUnitDragDropSurface>();

					m_armySlotInTheAir.SlotX = grid.X;
					m_armySlotInTheAir.SlotY = grid.Y;

					m_deletedItemsInDropSurface = ClearUnitInGrid(grid.X, grid.Y, false);
					break;

				case MilitaryUnitDragDropItem.ItemType.ScrollList:
					m_actionType = ActionType.DraggingScrollList;
					// ClearUnitInDropButtons also records the slot it empties as the origin, so a
					// list drag of an already placed unit behaves like a move from that slot.
					m_deletedItemsInDropSurface = ClearUnitInDropButtons(unitId);
					break;
			}
			
			// The dragged item's own visuals are hidden while the floating portrait stands in for
			// it.
			for (var i = 0; i < itemTransfrom.childCount; ++i)
			{
				NGUITools.SetActive(itemTransfrom.GetChild(i).gameObject, false);
			}

			NGUITools.SetActive(m_dragItem.Background.gameObject, true);
			NGUITools.SetActive(m_dragItem.Highlight.gameObject, true);
			NGUITools.SetActive(m_dragItem.WarningIcon.gameObject, false);

			var unit = ClientRealmState.MilitaryConfig.GetUnit(unitId);
			m_dragItem.SetRank(unit.RankIndex);
			NGUITools.SetActive(m_dragItem.RankLabel.gameObject, !UnitTypeInfo.IsArtillery(unit.Type));
			m_unlockDraggedUnit = ClientRealmState.MilitaryConfig.GetUnit(unitId); 
			m_dragItem.UnitIcon.spriteName = UnitTypeInfo.GetPortraitSpriteName(m_unlockDraggedUnit.Type);

			SoundEngine.TriggerUISound("realm_ui_army_drag");
		}

		/// <summary>
		/// Ends a drag. A drop on a slot goes through the normal place-or-swap rules. A drop
		/// elsewhere puts the unit back in its origin slot when the drag had removed it from the
		/// grid. A list unit that was never placed simply stays out.
		/// </summary>
		public void ReleaseDrag(int unitId, MilitaryUnitDragDropSurface surface)
		{
			if (surface != null)
			{
				var unit = GetUnitInSlot(surface.X, surface.Y);

				if (unit != null && unitId == unit.ID)
				{
					return;
				}

				TryPlaceOrSwapItemsAtSlot(unitId, surface.X, surface.Y);
			}
			else if (m_deletedItemsInDropSurface > 0)
			{
				// We try to restore the item if the drag doesn't end in a valid new position within the button grid
				SetUnitInSlot(unitId, m_armySlotInTheAir.SlotX, m_armySlotInTheAir.SlotY, true);
			}

			SetSelectedUnit(UnitIDNone);
			m_actionType = ActionType.Idle;

			NGUITools.SetActive(m_dragItem.Background.gameObject, false);
			m_unlockDraggedUnit = null;

			SoundEngine.TriggerUISound("realm_ui_army_drop");
		}

		/// <summary>
		/// Moves the floating portrait to the pointer. The position is divided by the UI canvas's x
		/// scale to convert it into the canvas's local units, and the canvas is looked up by its
		/// path on each call.
		/// </summary>
		public void UpdateDrag()
		{
			if (m_dragItem != null)
			{
				var canvas = GameObject.Find("UIRoot/UICamera/GameUI");
				m_dragItem.Background.transform.localPosition = NGUIHelpers.MousePos(true) / canvas.transform.localScale.x;
			}
		}

		/// <summary>
		/// Used to colour a row's experience label. Artillery never counts as upgradeable. Any
		/// other unit qualifies if a rank upgrade, any of stat types 0 to 3, or any skill of its
		/// unit setup reports Possible.
		/// </summary>
		private bool CanUpgradeUnit(MilitaryConfig.Unit unit)
		{
			if (UnitTypeInfo.IsArtillery(unit.Type))
			{
				return false;
			}

			if (ClientRealmState.CanUnitUpgradeRank(unit) == BattleSystemSetup.CanUpgradeMessageType.Possible)
			{
				return true;
			}

			for (var i = 0; i < 4; ++i)
			{
				if (m_clientRealm.BattleSystemSettings.CanUnitUpgradeStat(unit, (StatType) i) == BattleSystemSetup.CanUpgradeMessageType.Possible)
				{
					return true;
				}
			}

			var unitSetup = m_clientRealm.BattleSystemSettings.GetUnitSetup(unit.Type, unit.TierIndex);
			for (var i = 0; i < unitSetup.Skills.Length; ++i)
			{
				if (m_clientRealm.BattleSystemSettings.CanUnitUpgradeSkill(unit, i) == BattleSystemSetup.CanUpgradeMessageType.Possible)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Changing the selection always clears the origin slot to -99. If the unit's section is
		/// collapsed, it is opened and the list re-laid out so the selected row is visible.
		/// </summary>
		private void SetSelectedUnit(int id)
		{
			m_currentSelectedId = id;
			m_armySlotInTheAir.SlotX = -99;
			m_armySlotInTheAir.SlotY = -99;
			m_selectedUnit = id >= 0 ? ClientRealmState.MilitaryConfig.GetUnit(id) : null;

			if (id >= 0)
			{
				if (m_unitsInAssignedList.Contains(id) && !m_unitsListAssignedSectionOpen)
				{
					m_unitsListAssignedSectionOpen = true;
					UpdateAssignedUnitsVisibility();
					RepositionUnitGrid();
				}
				if (m_unitsInMilitiaList.Contains(id) && !m_unitsListMilitiaSectionOpen)
				{
					m_unitsListMilitiaSectionOpen = true;
					UpdateMilitiaUnitsVisibility();
					RepositionUnitGrid();
				}
				if (m_unitsInAvailableList.Contains(id) && !m_unitsListAvailableSectionOpen)
				{
					m_unitsListAvailableSectionOpen = true;
					UpdateRecruitedUnitsVisibility();
					RepositionUnitGrid();
				}
			}
		}

		/// <summary>
		/// Collapsing a section jumps the list to the top so the scroll position is not left past
		/// the shortened content.
		/// </summary>
		private void ToggleOpenSectionRecruitedItems(GameObject button)
		{
			m_unitsListAvailableSectionOpen = !m_unitsListAvailableSectionOpen;

			UpdateRecruitedUnitsVisibility();
			RepositionUnitGrid();

			if (!m_unitsListAvailableSectionOpen)
			{
				ScrollTo(0f, true);
			}
		}

		private void ToggleOpenSectionMilitiaItems(GameObject button)
		{
			m_unitsListMilitiaSectionOpen = !m_unitsListMilitiaSectionOpen;

			UpdateMilitiaUnitsVisibility();
			RepositionUnitGrid();

			if (!m_unitsListMilitiaSectionOpen)
			{
				ScrollTo(0f, true);
			}
		}

		private void ToggleOpenSectionAttentionItems(GameObject button)
		{
			m_unitsListAssignedSectionOpen = !m_unitsListAssignedSectionOpen;

			UpdateAssignedUnitsVisibility();
			RepositionUnitGrid();

			if (!m_unitsListAssignedSectionOpen)
			{
				ScrollTo(0f, true);
			}
		}

		/// <summary>
		/// Shows or hides each row of the section and turns the pip to match.
		/// </summary>
		private void UpdateRecruitedUnitsVisibility()
		{
			foreach (var unitId in m_unitsInAvailableList)
			{
				if (m_unitDictionary.ContainsKey(unitId))
				{
					var item = m_unitDictionary[unitId];
					NGUITools.SetActive(item.Transform.gameObject, m_unitsListAvailableSectionOpen);
				}
			}

			m_recruitedPip.transform.localRotation = Quaternion.AngleAxis((m_unitsListAvailableSectionOpen ? -90 : 90), Vector3.forward);
		}

		private void UpdateMilitiaUnitsVisibility()
		{
			foreach (var unitId in m_unitsInMilitiaList)
			{
				if (m_unitDictionary.ContainsKey(unitId))
				{
					var item = m_unitDictionary[unitId];
					NGUITools.SetActive(item.Transform.gameObject, m_unitsListMilitiaSectionOpen);
				}
			}

			m_militiaPip.transform.localRotation = Quaternion.AngleAxis((m_unitsListMilitiaSectionOpen ? -90 : 90), Vector3.forward);
		}

		private void UpdateAssignedUnitsVisibility()
		{
			foreach (var unitId in m_unitsInAssignedList)
			{
				if (m_unitDictionary.ContainsKey(unitId))
				{
					var item = m_unitDictionary[unitId];
					NGUITools.SetActive(item.Transform.gameObject, m_unitsListAssignedSectionOpen);
				}
			}

			m_attentionPip.transform.localRotation = Quaternion.AngleAxis((m_unitsListAssignedSectionOpen ? -90 : 90), Vector3.forward);
		}

		/// <summary>
		/// During the tutorial, background taps are ignored so the selection cannot be dropped.
		/// </summary>
		private void OnBackgroundClicked(GameObject button)
		{
			if (ClientRealmState.TutorialActive)
			{
				return;
			}

			SetSelectedUnit(UnitIDNone);
			m_actionType = ActionType.Idle;
		}

		/// <summary>
		/// First pass redraws every card from the local army, skipping slots that are fading out or
		/// receiving a ghost. The second pass sets which cards can be tapped or dragged. With
		/// nothing selected, occupied and locked slots respond. With a selection, the origin is
		/// highlighted and other slots are enabled only where the current action could place the
		/// unit.
		/// </summary>
		private void UpdateDropButtons(MilitaryConfig.Unit selectedUnit)
		{
			for (var y = 0; y < 3; y++)
			{
				for (var x = 0; x < 3; x++)
				{
					var unit = GetUnitInSlot(x, y);

					if ((unit != null) && !m_clearingItems.Contains(m_dropButtons[x, y]) && !m_movingItems.ContainsKey(m_dropButtons[x, y]))
					{
						// This local holds the negation of UnitCanBattle, so the red tint and
						// warning icon appear for units that cannot fight.
						var canBattle = !UnitCanBattle(unit);
						m_dropButtons[x, y].UnitIcon.spriteName = UnitTypeInfo.GetPortraitSpriteName(unit.Type);
						m_dropButtons[x, y].UnitIcon.color = canBattle ? Color.red : Color.white;
						m_dropButtons[x, y].SetRank(unit.RankIndex);
						m_dropButtons[x, y].WarningIcon.alpha = canBattle ? 1 : 0;

						NGUITools.SetActive(m_dropButtons[x, y].WarningIcon.gameObject, canBattle);
						NGUITools.SetActive(m_dropButtons[x, y].UnitIcon.gameObject, true);
						NGUITools.SetActive(m_dropButtons[x, y].RankLabel.gameObject, !UnitTypeInfo.IsArtillery(unit.Type));
					}
					else if (!m_clearingItems.Contains(m_dropButtons[x, y]))
					{
						m_dropButtons[x, y].CleanCard();
					}
				}
			}

			if (selectedUnit == null)
			{
				for (var y = 0; y < 3; y++)
				{
					for (var x = 0; x < 3; x++)
					{
						var unit = GetUnitInSlot(x, y);
						var slotLocked = !IsSlotUnlocked(x, y);
						var buttonEnabled = !ClientRealmState.UIManager.IsButtonDisabled(m_dropButtons[x, y].Button.gameObject);

						// Locked slots stay tappable so OnDropItemClicked can show their unlock
						// requirements.
						m_dropButtons[x, y].Button.isEnabled = (unit != null) || slotLocked;
						m_dropButtons[x, y].Collider.enabled = ((unit != null) || slotLocked) && buttonEnabled;
						m_dropButtons[x, y].RemoveButton.GetComponent<Collider>().enabled = buttonEnabled;
						m_dropButtons[x, y].DropItem.enabled = unit != null && !ClientRealmState.TutorialActive;
						m_dropButtons[x, y].DropItem.UnitID = unit != null ? unit.ID : UnitIDNone;

						if (!m_clearingItems.Contains(m_dropButtons[x, y]) && !m_movingItems.ContainsKey(m_dropButtons[x, y]))
						{
							NGUITools.SetActive(m_dropButtons[x, y].RemoveButton.gameObject, unit != null);
						}
						else
						{
							NGUITools.SetActive(m_dropButtons[x, y].RemoveButton.gameObject, false);
						}

						UpdateSlotHighlight(unit, m_dropButtons[x, y]);
					}
				}
			}
			else
			{
				for (var y = 0; y < 3; y++)
				{
					for (var x = 0; x < 3; x++)
					{
						var unit = GetUnitInSlot(x, y);
						var isSwappingUnit = ((unit != null && unit.ID == m_currentSelectedId) || (m_armySlotInTheAir.SlotX == x && m_armySlotInTheAir.SlotY == y));
						var buttonEnabled = !ClientRealmState.UIManager.IsButtonDisabled(m_dropButtons[x, y].Button.gameObject);

						if (isSwappingUnit)
						{
							if (m_actionType != ActionType.DraggingButtonGrid && m_actionType != ActionType.DraggingScrollList)
							{
								m_dropButtons[x, y].Highlight.color = ClientRealm.RealmUISettings.ArmySetupPanelDropHighlightColor;
								NGUITools.SetActive(m_dropButtons[x, y].Highlight.gameObject, true);
							}
							else
							{
								NGUITools.SetActive(m_dropButtons[x, y].RemoveButton.gameObject, false);
							}
						}
						else
						{
							UpdateSlotHighlight(unit, m_dropButtons[x, y]);

							switch (m_actionType)
							{
								case ActionType.TappingScrollList:
								case ActionType.DraggingScrollList:
								case ActionType.DraggingButtonGrid:
									// When a list tap selects a unit that is already in the army,
									// only the slot holding that unit counts as available.
									// Otherwise the placement rules decide.
									var available = (m_actionType == ActionType.TappingScrollList && m_unitsInAssignedList.Contains(m_selectedUnit.ID)
										? GetUnitInSlot(x, y) == m_selectedUnit
										: IsSlotAvailableForAction(m_actionType, selectedUnit, x, y));

									if (available)
									{
										m_dropButtons[x, y].Button.isEnabled = true;
										m_dropButtons[x, y].Collider.enabled = buttonEnabled;
										m_dropButtons[x, y].RemoveButton.GetComponent<Collider>().enabled = buttonEnabled;
										m_dropButtons[x, y].DropItem.enabled = (unit != null && !ClientRealmState.TutorialActive);
										
										m_dropButtons[x, y].Highlight.color = ClientRealm.RealmUISettings.ArmySetupPanelDropUsedColor;
										NGUITools.SetActive(m_dropButtons[x, y].Highlight.gameObject, true);
									}
									else
									{
										m_dropButtons[x, y].Button.isEnabled = false;
										m_dropButtons[x, y].Collider.enabled = false;
										m_dropButtons[x, y].DropItem.enabled = false;
										NGUITools.SetActive(m_dropButtons[x, y].Highlight.gameObject, false);
									}
									break;

								case ActionType.Idle:
								case ActionType.TappingButtonGrid:
									var slotLocked = !IsSlotUnlocked(x, y);
									m_dropButtons[x, y].Button.isEnabled = unit != null || slotLocked;
									m_dropButtons[x, y].Collider.enabled = (unit != null || slotLocked) && buttonEnabled;
									m_dropButtons[x, y].RemoveButton.GetComponent<Collider>().enabled = buttonEnabled;
									m_dropButtons[x, y].DropItem.enabled = unit != null;

									UpdateSlotHighlight(unit, m_dropButtons[x, y]);
									break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The origin row passed on is the recorded origin's Y, which is -99 when there is none.
		/// </summary>
		private bool IsSlotAvailableForAction(ActionType actionType, MilitaryConfig.Unit unit, int x, int y)
		{
			var originY = (m_armySlotInTheAir != null ? m_armySlotInTheAir.SlotY : -1);

			switch (actionType)
			{
				case ActionType.TappingScrollList:
				case ActionType.DraggingScrollList:
				case ActionType.DraggingButtonGrid:
					bool canSwap;
					return CanPlaceOrSwapUnitsAt(unit.IsArtillery, x, y, originY, out canSwap);
				default:
					return false;
			}
		}

		/// <summary>
		/// Decides whether the selected unit may go to (x, y). The origin is the unit's current
		/// grid entry if it has one, otherwise the recorded origin. The target must be unlocked and
		/// differ from the origin, and must pass the artillery or non-artillery rule. An occupied
		/// target also needs a valid swap, where the occupant must fit the origin and artillery
		/// cannot swap with non-artillery. The exception is a negative origin X (a unit from the
		/// list), where the occupant is simply replaced.
		/// </summary>
		private bool CanPlaceOrSwapUnitsAt(bool isArtillery, int x, int y, int rowOrigin, out bool canSwap)
		{
			canSwap = false;
			var armyUnit = m_selectedUnit != null ? GetSlotWithUnit(m_selectedUnit.ID) : null;
			var originX = (armyUnit != null ? armyUnit.SlotX : m_armySlotInTheAir != null ? m_armySlotInTheAir.SlotX : -1);
			var originY = (armyUnit != null ? armyUnit.SlotY : m_armySlotInTheAir != null ? m_armySlotInTheAir.SlotY : -1);

			if (!IsSlotUnlocked(x, y) || (originX == x && originY == y))
			{
				return false;
			}

			var canPlaceAnywhere = (isArtillery ? CanPlaceArtilleryAt(x, y, rowOrigin) : CanPlaceNonArtilleryAt(x, y, rowOrigin, false));
			var overridenUnit = GetUnitInSlot(x, y);

			if (canPlaceAnywhere)
			{
				canSwap = overridenUnit == null 
					|| m_armySlotInTheAir == null 
					|| (overridenUnit.IsArtillery 
						? CanPlaceArtilleryAt(m_armySlotInTheAir.SlotX, m_armySlotInTheAir.SlotY, -1)
						:CanPlaceNonArtilleryAt(m_armySlotInTheAir.SlotX, m_armySlotInTheAir.SlotY, -1, true));

				if (overridenUnit != null && m_armySlotInTheAir != null && isArtillery && !overridenUnit.IsArtillery)
				{
					canSwap = false;
				}
			}

			return canPlaceAnywhere && (overridenUnit == null || canSwap || (m_armySlotInTheAir != null && m_armySlotInTheAir.SlotX < 0));
		}
	
		/// <summary>
		/// Artillery may stand only in column 2. Since that column has one slot per row, excluding
		/// the origin row excludes the slot it came from.
		/// </summary>
		private bool CanPlaceArtilleryAt(int x, int y, int rowOrigin)
		{
			return x == 2 && y != rowOrigin;
		}
		
		/// <summary>
		/// Column 0 is always open. When not swapping, the middle slot of column 2 is refused, and
		/// other slots need a unit directly in front (x - 1) outside the origin row. The slot right
		/// ahead of the origin is the exception, and it must itself be occupied. For example,
		/// moving from (0, 2) to an empty (1, 2) is refused, because vacating (0, 2) would leave
		/// the unit with nothing in front.
		/// </summary>
		private bool CanPlaceNonArtilleryAt(int x, int y, int rowOrigin, bool swapping)
		{
			if (x == 0)
			{
				return true;
			}
			
			var canPlaceInFrontLine = x < 2 || y != 1;

			if (swapping)
			{
				// If the player sees the option to perform a swap there's no need to check if the space in front is empty, because the player will do
				//  more things than just swapping. He will also reposition units to fill the gap that opens up in the origin. This will give space in
				//  the row of origin to the unit on the other end of the swap.

				// However, we still need to check we are not going to break the formation when repositioning to cover the gap. Because of that we
				//  have to check the row we are swapping with and the row of origin to verify the space in front can be filled.

				return true;
			}

			if (canPlaceInFrontLine)
			{
				var sameRow = m_armySlotInTheAir != null && m_armySlotInTheAir.SlotY == y;
				var isSlotRightInFrontOrigin = sameRow && m_armySlotInTheAir.SlotX+1 == x;

				if (isSlotRightInFrontOrigin)
				{
					return GetUnitInSlot(x, y) != null;
				}

				var slotInFront = GetUnitInSlot(x-1, y);
				return slotInFront != null && !sameRow;
			}

			return false;
		}

		/// <summary>
		/// Both branches hide the highlight. A placed unit that cannot battle also gets the injured
		/// tint on its portrait.
		/// </summary>
		private void UpdateSlotHighlight(MilitaryConfig.Unit unit, UIArmyLayout.UnitSlot unitSlot)
		{
			if (unit == null || UnitCanBattle(unit))
			{
				NGUITools.SetActive(unitSlot.Highlight.gameObject, false);
			}
			else
			{
				NGUITools.SetActive(unitSlot.Highlight.gameObject, false);
				unitSlot.UnitIcon.color = ClientRealm.RealmUISettings.ArmySetupPanelInjuredColor;
			}
		}

		/// <summary>
		/// Refreshes the action buttons each frame. Heal All depends on the tutorial gate and
		/// whether any heal is possible. Details, Heal, Locate and Disband depend on the selected
		/// unit. Locate is shown only for non-militia, connected units outside the tutorial. The
		/// button grid is re-laid out after buttons appear or vanish, and both gold costs are
		/// written, with 0 shown for the single heal when nothing is selected.
		/// </summary>
		private void UpdateButtons(MilitaryConfig.Unit selectedUnit)
		{
			var currentGoldCost = 0;
			var enabled = TutorialEnabled(m_uiHealAllTransform);
			m_uiHealAllTransform.GetComponent<UIButton>().isEnabled = enabled && ClientRealmState.CanHealAllUnits(ClientRealmState.ClientRealm.BattleSystemSettings.HealSettings);
			var allGoldCost = ClientRealmState.GetHealAllUnitsGoldCost(ClientRealmState.ClientRealm.BattleSystemSettings.HealSettings);

			if (selectedUnit != null)
			{
				currentGoldCost = ClientRealmState.GetHealSingleUnitGoldCost(ClientRealmState.ClientRealm.BattleSystemSettings.HealSettings, selectedUnit.ID);
				enabled = TutorialEnabled(m_uiDetailsTransform);
				m_uiDetailsTransform.GetComponent<UIButton>().isEnabled = enabled && !UnitTypeInfo.IsArtillery(selectedUnit.Type);
				enabled = TutorialEnabled(m_uiHealTransform);
				m_uiHealTransform.GetComponent<UIButton>().isEnabled = enabled && ClientRealmState.CanHealUnit(ClientRealmState.ClientRealm.BattleSystemSettings.HealSettings, selectedUnit);
				NGUITools.SetActive(m_uiLocateTransform.gameObject, !selectedUnit.IsMilitia && !selectedUnit.IsDisconnected && !ClientRealmState.TutorialActive);
			}
			else
			{
				m_uiHealTransform.GetComponent<UIButton>().isEnabled = false;
				m_uiDetailsTransform.GetComponent<UIButton>().isEnabled = false;
				NGUITools.SetActive(m_uiLocateTransform.gameObject, false);
			}
			
			NGUITools.SetActive(m_disbandTransform.gameObject, selectedUnit != null && !selectedUnit.IsMilitia);
			m_disbandTransform.GetComponent<UIButton>().isEnabled = TutorialEnabled(m_disbandTransform);

			m_buttonGrid.Reposition();

			m_healSingleValue.text = currentGoldCost.ToString();
			m_healAllValue.text = allGoldCost.ToString();
		}

		/// <summary>
		/// Linear scan of the local army, used to classify units into the assigned section.
		/// </summary>
		private bool IsUnitInArmy(int id)
		{
			foreach (var config in m_localArmyConfig)
			{
				if (id == config.ID)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Puts a unit into (x, y), swapping or replacing the occupant per the placement rules. An
		/// invalid move onto an occupied slot sends the unit back to its origin. Otherwise the unit
		/// is removed from the grid and placed. During grid moves the displaced unit goes to the
		/// origin, then the origin row is pulled forward to close any gap, and the army is
		/// committed.
		/// </summary>
		private void TryPlaceOrSwapItemsAtSlot(int id, int x, int y)
		{
			var overridenUnit = GetUnitInSlot(x, y);

			var unitRankIndex = ClientRealmState.MilitaryConfig.GetUnit(id);
			var canSwap = true;
			if (overridenUnit != null)
			{
				if (m_actionType == ActionType.DraggingButtonGrid || m_actionType == ActionType.TappingButtonGrid || m_actionType == ActionType.DraggingScrollList)
				{
					var armyUnit = m_selectedUnit != null ? GetSlotWithUnit(m_selectedUnit.ID) : null;
					var originY = (armyUnit != null ? armyUnit.SlotY : m_armySlotInTheAir != null ? m_armySlotInTheAir.SlotY : -1);
					var allowed = CanPlaceOrSwapUnitsAt(unitRankIndex.IsArtillery, x, y, originY, out canSwap);

					if (!allowed)
					{
						if (m_armySlotInTheAir != null)
						{
							SetUnitInSlot(id, m_armySlotInTheAir.SlotX, m_armySlotInTheAir.SlotY, true);
						}

						return;
					}
				}
			}

			// Placing a unit onto its own slot changes nothing.
			if (overridenUnit != null && overridenUnit.ID == id)
			{
				return;
			}

			// Besides removing the unit, this records the slot it emptied as the origin, so the
			// PullItemsDown below closes that gap. When the unit was not in the grid, the origin
			// stays at -99 and PullItemsDown finds no units in that row.
			ClearUnitInDropButtons(id, false);
			SetUnitInSlot(id, x, y, true);

			if (canSwap && (overridenUnit != null && m_armySlotInTheAir != null))
			{
				if (m_actionType == ActionType.DraggingButtonGrid || m_actionType == ActionType.TappingButtonGrid)
				{
					SetUnitInSlot(overridenUnit.ID, m_armySlotInTheAir.SlotX, m_armySlotInTheAir.SlotY, true);
				}
			}

			if (m_armySlotInTheAir != null)
			{
				PullItemsDown(m_armySlotInTheAir.SlotY, true);
			}

			ApplyChanges();
		}

		/// <summary>
		/// Walks a row from front to back and moves each non-artillery unit forward into an empty
		/// slot ahead of it. For example, with (0, y) empty and units at x = 1 and x = 2, the first
		/// step moves x1 to x0, and the next finds x1 empty and moves x2 there. Artillery in column
		/// 2 stays put.
		/// </summary>
		private void PullItemsDown(int y, bool animate)
		{
			for (var i = 0; i < 3; ++i)
			{
				var followingUnit = GetUnitInSlot(i + 1, y);
				var unitInSlot = GetUnitInSlot(i, y);

				if (followingUnit != null && !UnitTypeInfo.IsArtillery(followingUnit.Type) && unitInSlot == null)
				{
					if (animate)
					{
						// Takes the first free ghost to slide the portrait between the two cards.
						// If all nine are busy, the unit still moves without the slide.
						foreach (var item in m_movingItemsPool)
						{
							if (!item.Used)
							{
								item.Used = true;

								item.AnimationTimer = 0f;
								
								var from = m_dropButtons[i + 1, y];
								var to = m_dropButtons[i, y];

								var start = from.UnitIcon.transform.parent.position;

								item.UnitIcon.spriteName = from.UnitIcon.spriteName;
								item.UnitIcon.transform.position = start;
								item.StartPosition = start;
								item.EndPosition = to.UnitIcon.transform.parent.position;
								NGUITools.SetActive(item.UnitIcon.gameObject, true);

								m_movingItems.Add(to, item);
								break;
							}
						}	
					}

					SetUnitInSlot(followingUnit.ID, i, y, animate);
					ClearUnitInGrid(i + 1, y, false);
				}
			}
		}

		/// <summary>
		/// Sends a copy of the local army to the realm and issues the army order, then records it
		/// as the new initial state.
		/// </summary>
		private void ApplyChanges()
		{
			ClientRealmState.MilitaryConfig.SetAssignedUnits(new List<MilitaryConfig.ArmyUnitConfig>(m_localArmyConfig));
			ClientRealmState.IssueArmyConfigOrder();

			// After issuing the order, we update the initial config with the new list
			m_initialLocalArmyConfig.Clear();
			m_initialLocalArmyConfig.AddRange(m_localArmyConfig);
		}
		
		/// <summary>
		/// Tapping a row selects its unit, and a following tap on a grid slot places it (see
		/// OnDropItemClicked).
		/// </summary>
		private void OnListUnitClicked(GameObject button)
		{
			var dragItem = button.GetComponent<MilitaryUnitDragDropItem>();

			if (dragItem != null)
			{
				SetSelectedUnit(dragItem.UnitID);
				m_actionType = ActionType.TappingScrollList;
			}
		}
		
		/// <summary>
		/// Handles a tap on a grid card according to the current action. Locked slots only show
		/// their unlock requirements. In Idle, tapping an occupied slot selects its unit. In
		/// TappingButtonGrid, an occupied slot changes the selection and an empty one receives the
		/// selected unit. In TappingScrollList, the selected unit is placed. When the tapped slot
		/// held a unit and the list is taller than ListSize, the list scrolls to the relevant row.
		/// </summary>
		private void OnDropItemClicked(GameObject button)
		{
			var dropSurface = button.GetComponent<MilitaryUnitDragDropSurface>();

			if (!IsSlotUnlocked(dropSurface.X, dropSurface.Y))
			{
				var gatedContentRequired = MilitaryConfig.GetGatedContentTypeForSlot(new Vector2D((Fixed32) dropSurface.X, (Fixed32) dropSurface.Y));
				var messageText = m_clientRealm.ClientRealmState.ClientGatedContent.UnlockRequirementsText(gatedContentRequired);
				
				ClientRealmState.ShowMessage(messageText, false, 0f, true);
				
				OnBackgroundClicked(button);
				
				return;
			}

			var unit = GetUnitInSlot(dropSurface.X, dropSurface.Y);
			var targetListY = 0f;

			switch (m_actionType)
			{
				case ActionType.Idle:
					if (unit != null)
					{
						SetSelectedUnit(dropSurface, unit);
						targetListY = Mathf.Abs(m_unitDictionary[unit.ID].Transform.localPosition.y);
					}
					break;

				case ActionType.TappingButtonGrid:
					if (unit != null)
					{
						SetSelectedUnit(dropSurface, unit);
						targetListY = Mathf.Abs(m_unitDictionary[unit.ID].Transform.localPosition.y);
					}
					else if (m_currentSelectedId >= 0)
					{
						TryPlaceOrSwapItemsAtSlot(m_currentSelectedId, dropSurface.X, dropSurface.Y);
						targetListY = Mathf.Abs(m_unitDictionary[m_currentSelectedId].Transform.localPosition.y);
						SetSelectedUnit(UnitIDNone);
						m_actionType = ActionType.Idle;
					}
					break;

				case ActionType.TappingScrollList:
					TryPlaceOrSwapItemsAtSlot(m_currentSelectedId, dropSurface.X, dropSurface.Y);
					targetListY = Mathf.Abs(m_unitDictionary[m_currentSelectedId].Transform.localPosition.y);
					SetSelectedUnit(UnitIDNone);
					m_actionType = ActionType.Idle;
					break;
			}

			if (unit != null && !m_animatingScrollView)
			{
				var listHeight = ListHeight();

				if (listHeight > ListSize)
				{
					ScrollTo(targetListY);
				}
			}
		}

		/// <summary>
		/// Estimated list height with 90 per visible row plus 70 per open, non-empty section
		/// header. For example, 3 assigned rows (open), 5 militia (collapsed) and 4 recruited
		/// (open) give 340 + 430 = 770, which is under ListSize, so no scroll happens.
		/// </summary>
		private float ListHeight()
		{
			var actual = 0f;

			if (m_unitsInAssignedList.Count > 0 && m_unitsListAssignedSectionOpen)
			{
				actual = m_unitsInAssignedList.Count * 90 + 70;
			}

			if (m_unitsInMilitiaList.Count > 0 && m_unitsListMilitiaSectionOpen)
			{
				actual += m_unitsInMilitiaList.Count * 90 + 70;
			}

			if (m_unitsInAvailableList.Count > 0 && m_unitsListAvailableSectionOpen)
			{
				actual += m_unitsInAvailableList.Count * 90 + 70;
			}

			return actual;
		}

		/// <summary>
		/// Converts a row's vertical offset into a scroll bar value, (|position| - 325) / 2150
		/// capped at 1. The animation takes 0.75 s per unit of scroll-bar distance. For example,
		/// 1400 maps to 0.5, and moving there from 0 takes 0.375 s. Non-instant moves smaller than
		/// 0.01 are skipped.
		/// </summary>
		private void ScrollTo(float position, bool instant = false)
		{
			var newProposedVal = (Mathf.Abs(position) - 325) / 2150f;
			m_animatedScrollNewPosition = Mathf.Min(1f, newProposedVal);
			m_animatedScrollOldPosition = m_uiScrollView.verticalScrollBar.value;
			m_animatedScrollTimeLenght = Mathf.Abs(m_animatedScrollNewPosition - m_animatedScrollOldPosition) * 0.75f;
			
			var diff = m_animatedScrollNewPosition - m_animatedScrollOldPosition;

			if (instant)
			{
				m_animatedScrollTimer = float.PositiveInfinity;
				m_animatingScrollView = true;
			}
			else if (Mathf.Abs(diff) > 0.01f)
			{
				m_animatedScrollTimer = 0f;
				m_animatingScrollView = true;
			}
		}

		/// <summary>
		/// Selects the unit shown in a tapped grid slot and enters TappingButtonGrid, so the next
		/// tap on an empty slot moves it.
		/// </summary>
		private void SetSelectedUnit(MilitaryUnitDragDropSurface surface, MilitaryConfig.Unit unit)
		{
			m_armySlotInTheAir.SlotX = surface.X;
			m_armySlotInTheAir.SlotY = surface.Y;
			SetSelectedUnit(unit.ID);
			m_actionType = ActionType.TappingButtonGrid;
		}
		
		/// <summary>
		/// Commits the army and remembers the scroll position before leaving for the unit
		/// customisation panel.
		/// </summary>
		private void OnUpgradeClicked(GameObject button)
		{
			if (m_selectedUnit != null)
			{
				ApplyChanges();
				m_lastScrollValue = m_uiScrollView.verticalScrollBar.value;
				RemoveUnlockHighlight();
				HideCurrentPanel();
				GamePanelManager.TryShowUnitCustomizationPanel(m_selectedUnit, true);
			}
		}

		private void OnHealClicked(GameObject button)
		{
			if (m_selectedUnit != null)
			{
				ClientRealmState.IssueHealUnit(m_selectedUnit);
			}
		}

		private void OnHealAllClicked(GameObject button)
		{
			ClientRealmState.IssueHealAllUnits();
		}

		/// <summary>
		/// The remove button sits under the card, whose parent carries the drag item and surface.
		/// The unit is faded out, its row pulled forward and the change committed.
		/// </summary>
		private void OnRemoveClicked(GameObject button)
		{
			var item = button.transform.parent.GetComponent<MilitaryUnitDragDropItem>();
			var surface = button.transform.parent.GetComponent<MilitaryUnitDragDropSurface>();

			RemoveUnitfromDropButtons(item.UnitID, surface.Y, true);
			ApplyChanges();
		}

		/// <summary>
		/// Removes the unit from the grid and closes the gap in row y, then clears the origin,
		/// selection and action state.
		/// </summary>
		private void RemoveUnitfromDropButtons(int id, int y, bool animate)
		{
			ClearUnitInDropButtons(id, animate);
			PullItemsDown(y, animate);
			m_armySlotInTheAir.SlotX = -99;
			m_armySlotInTheAir.SlotY = -99;
			SetSelectedUnit(UnitIDNone);
			m_actionType = ActionType.Idle;
		}
		
		/// <summary>
		/// Remembers the scroll position so the next Setup can restore it.
		/// </summary>
		private void OnExitClicked(GameObject button)
		{
			m_lastScrollValue = m_uiScrollView.verticalScrollBar.value;
			RemoveUnlockHighlight();
			GamePanelManager.HideCurrentPanel();
		}

		/// <summary>
		/// Explains why Heal is disabled: no unit selected, the unit is not wounded, or the player
		/// cannot pay.
		/// </summary>
		private void OnHealClickedWhenDisabled(GameObject button)
		{
			if (m_selectedUnit != null)
			{
				if (!ClientRealmState.IsUnitWounded(m_selectedUnit.ID))
				{
					var message = LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Message_NoHealUnit);
					ClientRealmState.ShowMessage(message, false, 0f, true);
				}
				else if (!ClientRealmState.HasResourcesToHealUnit(ClientRealmState.ClientRealm.BattleSystemSettings.HealSettings, m_selectedUnit))
				{
					var message = LanguageManager.GetLocalizedString(LocalizedStringID.Cost_Message_InsufficientFunds);
					ClientRealmState.ShowMessage(message, false, 0f, true);
				}
			}
			else
			{
				var message = LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Message_NoUnitSelected);
				ClientRealmState.ShowMessage(message, false, 0f, true);
			}
		}
		
		/// <summary>
		/// Explains why Heal All is disabled: nobody is wounded, or the player cannot pay.
		/// </summary>
		private void OnHealAllClickedWhenDisabled(GameObject button)
		{
			if (!ClientRealmState.HasWoundedUnits())
			{
				var message = LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Message_NoHealUnits);
				ClientRealmState.ShowMessage(message, false, 0f, true);
			}
			else if (!ClientRealmState.HasResourcesToHealAllUnits(ClientRealmState.ClientRealm.BattleSystemSettings.HealSettings))
			{
				var message = LanguageManager.GetLocalizedString(LocalizedStringID.Cost_Message_InsufficientFunds);
				ClientRealmState.ShowMessage(message, false, 0f, true);
			}
		}

		private void OnDisbandClickedWhenDisabled(GameObject button)
		{
			if (m_selectedUnit != null)
			{
				var message = LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Message_DisbandBasic);
				ClientRealmState.ShowMessage(message, false, 0f, true);
			}
			else
			{
				var message = LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Message_NoUnitSelected);
				ClientRealmState.ShowMessage(message, false, 0f, true);
			}
		}

		/// <summary>
		/// Explains why Details is disabled: militia and artillery cannot be customised, or nothing
		/// is selected.
		/// </summary>
		private void OnDetailsClickedWhenDisabled(GameObject button)
		{
			var message = string.Empty;
				
			if (m_selectedUnit != null)
			{
				if (m_selectedUnit.IsMilitia)
				{
					message = LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Message_CustomiseBasic);
				}
				else if (UnitTypeInfo.IsArtillery(m_selectedUnit.Type))
				{
					message = LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Message_CustomiseArtillery);
				}

				ClientRealmState.ShowMessage(message, false, 0f, true);
			}
			else
			{
				message = LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Message_NoUnitSelected);
				ClientRealmState.ShowMessage(message, false, 0f, true);
			}
		}

		/// <summary>
		/// Closes the panel, selects the map cell recorded for the unit and, if that selection is
		/// accepted, pans the camera to it.
		/// </summary>
		private void OnLocateClicked(GameObject button)
		{
			GamePanelManager.HideCurrentPanel();

			var cell = (ClientGridCell) ClientRealmState.ClientHexGrid.GetCell(m_selectedUnit.GridCellX, m_selectedUnit.GridCellY);

			if (ClientRealmState.TryChangeSelection(new CellSelection(cell, ClientRealmState)))
			{
				ClientRealmState.TryPanCamera(cell.Position, 0.5f, -1f, null);
			}
		}

		private void OnLocateClickedWhenDisabled(GameObject button)
		{
			var message = LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Message_NoBuilding);
			ClientRealmState.ShowMessage(message, false, 0f, true);
		}

		/// <summary>
		/// Clones the template row for a unit and collects its widgets. Dragging from the list is
		/// enabled only on desktop and outside the tutorial. An existing row for the same ID is
		/// destroyed first, so each unit has at most one row. The row's name and contents are
		/// filled later by UpdateItemInList.
		/// </summary>
		private void AddUnitToList(int unitID)
		{
			var newTransform = NGUITools.AddChild(m_uiGridTransform.gameObject, m_uiItemTransform.gameObject).transform;
			
			var item = new ListItem
			{
				Transform = newTransform,
				DragItem = newTransform.GetComponent<MilitaryUnitDragDropItem>(),
				Name = TransformHelpers.FindIncludingInactive(newTransform, "NameLabel").GetComponent<UILabel>(),
				UnitIcon = TransformHelpers.FindIncludingInactive(newTransform, "Unit").GetComponent<UISprite>(),
				Background = TransformHelpers.FindIncludingInactive(newTransform, "Color").GetComponent<UISprite>(),
				Experience = TransformHelpers.FindIncludingInactive(newTransform, "ExperienceLabel").GetComponent<UILabel>(),
				Stats = TransformHelpers.FindIncludingInactive(newTransform, "Stats").GetComponent<UILabel>(),
				Skill = TransformHelpers.FindIncludingInactive(newTransform, "Skill").GetComponent<UISprite>(),
				Status = TransformHelpers.FindIncludingInactive(newTransform, "StatusLabel").GetComponent<UILabel>(),
				RankLabel = TransformHelpers.FindIncludingInactive(newTransform, "RankLabel").GetComponent<UILabel>()
			};

			item.DragItem.enabled = Client.IsDesktop && !ClientRealmState.TutorialActive; 

			if (m_unitDictionary.ContainsKey(unitID))
			{
				NGUITools.Destroy(m_unitDictionary[unitID].Transform.gameObject);
				m_unitDictionary.Remove(unitID);
			}

			m_unitDictionary.Add(unitID, item);

			NGUITools.SetActive(newTransform.gameObject, true);
			newTransform.GetComponent<UIButtonClick>().OnClicked = OnListUnitClicked;
			item.DragItem.ArmySetupPanel = this;
			item.DragItem.UnitID = unitID;
			item.DragItem.Type = MilitaryUnitDragDropItem.ItemType.ScrollList;
		}

		/// <summary>
		/// The transform name is the section digit, the ID padded to at least two digits, and the
		/// type. For example, unit 7 in the army with type Swordsmen becomes "007 Swordsmen", which
		/// SortUnitList reads as section 0.
		/// </summary>
		private void UpdateItemInList(ListItem item, MilitaryConfig.Unit unit)
		{
			if (IsUnitInArmy(unit.ID))
			{
				item.Transform.name = ((int) ListSectionType.RequiresAttention) + unit.ID.ToString("D2") + " " + unit.Type;
			}
			else if (unit.IsMilitia)
			{
				item.Transform.name = ((int) ListSectionType.MilitiaUnits) + unit.ID.ToString("D2") + " " + unit.Type;
			}
			else
			{
				item.Transform.name = ((int) ListSectionType.RecruitedUnits) + unit.ID.ToString("D2") + " " + unit.Type;
			}

			item.UnitIcon.spriteName = UnitTypeInfo.GetSmallPortraitSpriteName(unit.Type);
			item.Name.text = ClientRealmState.GetUnitNameString(unit.Type);
			// Zero experience shows "~". The value turns red at the experience cap and takes the
			// upgrade colour when CanUpgradeUnit finds any possible upgrade.
			item.Experience.text = unit.Experience != 0 ? unit.Experience.ToString() : "~";
			item.Experience.color = unit.Experience >= m_clientRealm.BattleSystemSettings.ExperienceCap ? Color.red : CanUpgradeUnit(unit) ? ClientRealm.RealmUISettings.UnitCustomizationUpgradeAvalableColor : Color.white;
			item.Stats.text = ClientRealmState.GetUnitStatsString(unit);
			item.Skill.spriteName = SkillTypeInfo.RealmSpriteName(unit.GetActiveSkillType(ClientRealmState.BattleSystemSettings), true);

			var isArtillery = UnitTypeInfo.IsArtillery(unit.Type);

			NGUITools.SetActive(item.Stats.gameObject, !isArtillery);
			NGUITools.SetActive(item.Skill.gameObject, !isArtillery);
			NGUITools.SetActive(item.Experience.gameObject, !isArtillery);
			NGUITools.SetActive(item.RankLabel.gameObject, !isArtillery);

			// Wounded units show their remaining healing time instead of a status string.
			if (ClientRealmState.IsUnitWounded(unit.ID))
			{
				var timer = ClientRealmState.UnitsHealingTimers[unit.ID];
				var fullSeconds = timer.Seconds;
				item.Status.text = UIManager.FormatTimePartial(fullSeconds, UIManager.TimeFormat.Dynamic);
			}
			else
			{
				item.Status.text = ClientRealmState.GetUnitStatusString(unit, false).ToUpper();
			}

			item.RankLabel.text = isArtillery ? string.Empty : ClientRealmState.GetUnitRankString(unit);
		}

		/// <summary>
		/// Row background is the highlight colour when selected, otherwise the used or unused
		/// colour depending on whether the unit is in the grid.
		/// </summary>
		private Color GetListItemColor(int id)
		{
			if (id == m_currentSelectedId)
			{
				return ClientRealm.RealmUISettings.ArmySetupPanelListHighlightColor;
			}

			return GetSlotWithUnit(id) != null ? ClientRealm.RealmUISettings.ArmySetupPanelListUsedColor : ClientRealm.RealmUISettings.ArmySetupPanelListUnusedColor;
		}
		
		/// <summary>
		/// Removes the unit from every slot it occupies, plus any unit of the same type whose setup
		/// is Unique. Each emptied slot is recorded as the origin, so the last one wins. It returns
		/// the number of entries removed, and 0 when the realm does not know the unit.
		/// </summary>
		private int ClearUnitInDropButtons(int unitId, bool animate = true)
		{
			var unitIDInArmy = ClientRealmState.MilitaryConfig.GetUnit(unitId);

			if (unitIDInArmy != null)
			{
				var removedItems = 0;

				for (var iy = 0; iy < 3; iy++)
				{
					for (var ix = 0; ix < 3; ix++)
					{
						var unitFromDropButton = GetUnitInSlot(ix, iy);
						
						if (unitFromDropButton != null)
						{
							var setup = m_clientRealm.BattleSystemSettings.GetUnitSetup(unitFromDropButton.Type, unitFromDropButton.TierIndex);

							if ((unitFromDropButton.ID == unitId) || ((unitIDInArmy.Type == unitFromDropButton.Type) && setup.Unique))
							{
								m_armySlotInTheAir.SlotX = m_dropButtons[ix, iy].DropSurface.X;
								m_armySlotInTheAir.SlotY = m_dropButtons[ix, iy].DropSurface.Y;

								removedItems += ClearUnitInGrid(m_dropButtons[ix, iy].DropSurface.X, m_dropButtons[ix, iy].DropSurface.Y, animate);
							}
						}
					}
				}
				return removedItems;
			}

			return 0;
		}

		/// <summary>
		/// Called as the pointer enters or leaves a card during a tap or drag. It sets the slot to
		/// pulse and restarts the pulse. For a non-artillery unit, a front slot in column 2 with
		/// nothing in front of it is not highlighted, unless it is directly ahead of the origin in
		/// the same row.
		/// </summary>
		public void OnHoverSlot(MilitaryUnitButton militaryUnitButton, UIArmyLayout.UnitSlot unitSlot, bool isOver)
		{
			if (m_actionType != ActionType.Idle && m_selectedUnit != null)
			{
				var isOriginSlotInFrontOfRowEnd = m_armySlotInTheAir != null 
				                                  && m_armySlotInTheAir.SlotY == unitSlot.DropSurface.Y 
				                                  && m_armySlotInTheAir.SlotX + 1 == unitSlot.DropSurface.X;

				if (isOver && !isOriginSlotInFrontOfRowEnd && unitSlot.DropSurface.X == 2 && m_selectedUnit != null && !m_selectedUnit.IsArtillery)
				{
					if (GetUnitInSlot(unitSlot.DropSurface.X - 1, unitSlot.DropSurface.Y) == null)
					{
						// this is a corner fail case when user tries to drag a unit in a front corner slot, that's considered up front only and will be blocked
						return;
					}
				}
				
				m_hoveringTimer = 0f;
				unitSlot.Highlight.overbright = 0f;
				unitSlot.UnitIcon.overbright = 0f;

				m_hoveringSurface = isOver ? unitSlot : null;
			}
		}

		/// <summary>
		/// Linear scan of the locked-slot set. Any slot not listed counts as unlocked.
		/// </summary>
		private bool IsSlotUnlocked(int slotX, int slotY)
		{
			foreach (var slotConfig in m_tierLockedSlots)
			{
				if (slotConfig.SlotX == slotX && slotConfig.SlotY == slotY)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns the realm unit for the first local entry at this slot, or null when the slot is
		/// empty or the realm has no such unit.
		/// </summary>
		private MilitaryConfig.Unit GetUnitInSlot(int slotX, int slotY)
		{
			foreach (var config in m_localArmyConfig)
			{
				if (config.SlotX == slotX && config.SlotY == slotY)
				{
					return ClientRealmState.MilitaryConfig.GetUnit(config.ID);
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the first local entry holding this unit, or null if it is not in the grid.
		/// </summary>
		private MilitaryConfig.ArmyUnitConfig GetSlotWithUnit(int id)
		{
			foreach (var config in m_localArmyConfig)
			{
				if (config.ID == id)
				{
					return config;
				}
			}

			return null;
		}

		/// <summary>
		/// Destroys old rows, creates one row per available unit, and loads both the working and
		/// initial army copies from the realm's assignment.
		/// </summary>
		private void SetupInitialList()
		{
			ClearLists();

			foreach (var unit in ClientRealmState.MilitaryConfig.GetAvailableUnits())
			{
				AddUnitToList(unit.ID);
			}
			
			// Setup local army
			m_localArmyConfig.AddRange(ClientRealmState.MilitaryConfig.GetAssignedUnits());

			m_initialLocalArmyConfig.Clear();
			m_initialLocalArmyConfig.AddRange(ClientRealmState.MilitaryConfig.GetAssignedUnits());
		}

		/// <summary>
		/// Marks the list dirty and clears any occupant of the target slot. It then adds the new
		/// entry even if the unit lookup fails. For a known unit it sets the card's ID, starts or
		/// cancels the flash, and rebuilds the list so the row moves to the assigned section.
		/// </summary>
		private void SetUnitInSlot(int unitID, int slotX, int slotY, bool animate)
		{
			// whatever we're doing, it means changes, so just re-init lists are called for next frame
			m_dirty = true;

			ClearUnitInGrid(slotX, slotY, false);
			m_localArmyConfig.Add(new MilitaryConfig.ArmyUnitConfig { ID = unitID, SlotX = slotX, SlotY = slotY });

			var unit = ClientRealmState.MilitaryConfig.GetUnit(unitID);

			if (unit != null)
			{
				m_dropButtons[slotX, slotY].DropItem.UnitID = unitID;

				if (animate)
				{
					m_dropButtons[slotX, slotY].FlashingTimer = 0f;
					m_highlightingSurfaces.Add(m_dropButtons[slotX, slotY]);
				}
				else
				{
					m_highlightingSurfaces.Remove(m_dropButtons[slotX, slotY]);
				}

				BuildUnitsList();
			}
		}

		/// <summary>
		/// Removes every local entry at the slot. The portrait either fades out over the hiding
		/// length or vanishes at once. It returns how many entries were removed, which StartDrag
		/// uses to decide whether to restore the unit later.
		/// </summary>
		private int ClearUnitInGrid(int slotX, int slotY, bool animate)
		{
			var deleted = m_localArmyConfig.RemoveAll(config => config.SlotX == slotX && config.SlotY == slotY);
			
			if (deleted > 0)
			{
				m_dirty = true;

				if (animate)
				{
					m_dropButtons[slotX, slotY].RemovalTimer = 0f;
					m_clearingItems.Add(m_dropButtons[slotX, slotY]);
				}
				else
				{
					m_dropButtons[slotX, slotY].UnitIcon.alpha = 0f;
					m_dropButtons[slotX, slotY].WarningIcon.alpha = 0f;
					m_dropButtons[slotX, slotY].RankLabel.alpha = 0f;
					NGUITools.SetActive(m_dropButtons[slotX, slotY].Highlight.gameObject, false);
				}
			}

			return deleted;
		}
		
		/// <summary>
		/// Drops a unit from the list rows, the assigned and available sections and the local army.
		/// It then re-lays out the list and scrolls toward the top so no remaining row is left out
		/// of view.
		/// </summary>
		private void ClearUnitEverywhere(int id)
		{
			if (m_unitDictionary.ContainsKey(id) && m_unitDictionary[id].Transform != null)
			{
				UnityEngine.Object.Destroy(m_unitDictionary[id].Transform.gameObject);
				m_unitDictionary.Remove(id);
			}

			m_unitsInAssignedList.Remove(id);
			m_unitsInAvailableList.Remove(id);
			m_localArmyConfig.RemoveAll(item => item.ID == id);
			
			RepositionUnitGrid();
			// restart scroll bar position assuring no item is hidden because there is less items now
			ScrollTo(0f);
			m_dirty = true;
		}
		
		/// <summary>
		/// Re-sorts and lays out the rows, then updates the scroll bars and clamps the view to the
		/// new content.
		/// </summary>
		private void RepositionUnitGrid()
		{
			m_uiGrid.Reposition();
			m_uiScrollView.UpdateScrollbars(true);
			m_uiScrollView.UpdatePosition();
		}
		
		/// <summary>
		/// Destroys every row object and empties all working collections, including the locked-slot
		/// set.
		/// </summary>
		private void ClearLists()
		{
			m_localArmyConfig.Clear();
			m_tierLockedSlots.Clear();
			m_unitsInAssignedList.Clear();
			m_unitsInMilitiaList.Clear();
			m_unitsInAvailableList.Clear();
			m_unitsCache.Clear();
			
			foreach (var pair in m_unitDictionary)
			{
				NGUITools.Destroy(pair.Value.Transform.gameObject);
			}

			m_unitDictionary.Clear();
		}
		
		/// <summary>
		/// Comparator for the list grid. Rows are ordered by section digit first, with the
		/// section's separator ahead of its rows. Within a section, the chosen column is compared
		/// as unit2 against unit1, so the raw result is descending, and Ascending negates it. A
		/// positive result places transform1 after transform2.
		/// </summary>
		private int SortUnitList(Transform transform1, Transform transform2)
		{
			// The first three characters of the name, divided by 100, give the section digit. For
			// example, "107 Archers" gives 1 and "000 AttentionSeparator" gives 0.
			var TypeValue1 = Int32.Parse(transform1.name.Substring(0, 3)) / 100;
			var TypeValue2 = Int32.Parse(transform2.name.Substring(0, 3)) / 100;

			// First sort by headers
			if (TypeValue1 < TypeValue2)
			{
				return -1;
			}

			if (TypeValue1 > TypeValue2)
			{
				return 1;
			}

			var isFirstASeparator = transform1.name.EndsWith("Separator");
			var isLastASeparator = transform2.name.EndsWith("Separator");

			if (isFirstASeparator && !isLastASeparator)
			{
				return -1;
			}

			if (!isFirstASeparator && isLastASeparator)
			{
				return 1;
			}
			
			if (isFirstASeparator && isLastASeparator)
			{
				return 0;
			}

			ListItem item1 = null;
			MilitaryConfig.Unit unit1 = null;

			ListItem item2 = null;
			MilitaryConfig.Unit unit2 = null;
			
			// Linear search for the rows behind both transforms. If either row or unit is missing,
			// the result stays 0.
			foreach (var pair in m_unitDictionary)
			{
				if (pair.Value.Transform == transform1)
				{
					item1 = pair.Value;
					unit1 = ClientRealmState.MilitaryConfig.GetUnit(pair.Key);
				}
				else if (pair.Value.Transform == transform2)
				{
					item2 = pair.Value;
					unit2 = ClientRealmState.MilitaryConfig.GetUnit(pair.Key);
				}

				if (item1 != null && item2 != null)
				{
					break;
				}
			}
			
			var result = 0;

			if (item1 != null && unit1 != null && item2 != null && unit2 != null)
			{
				switch (m_unitListSortType)
				{
					case UnitListSortType.Name:
						// Compares by the shown name. Name starts in Ascending mode, so after
						// negation names run A to Z.
						result = String.Compare(TransformHelpers.FindIncludingInactive(transform2, "NameLabel").GetComponent<UILabel>().text, 
							TransformHelpers.FindIncludingInactive(transform1, "NameLabel").GetComponent<UILabel>().text, 
							StringComparison.OrdinalIgnoreCase);
						break;

					case UnitListSortType.Rank:
						// Artillery counts as rank -1, so it sinks below all ranked units in
						// descending order. For example, ranks 3 and 1 give -1, so the rank 3 row
						// comes first.
						var rankVal1 = (unit1.IsArtillery ? -1 : unit1.RankIndex);
						var rankVal2 = (unit2.IsArtillery ? -1 : unit2.RankIndex);
						result = (rankVal2 > rankVal1 ? 1 : rankVal2 < rankVal1 ? -1 : 0);
						break;

					case UnitListSortType.Attribs:
						var attribVal1 = ClientRealmState.GetUnitStatsValue(unit1);
						var attribVal12 = ClientRealmState.GetUnitStatsValue(unit2);
						result = (attribVal12 > attribVal1 ? 1 : attribVal12 < attribVal1 ? -1 : 0);
						break;

					case UnitListSortType.Skill:
						// Ties break in turn by skill rank, skill value, having any skill over
						// none, and finally skill name, with artillery using -1 values and the
						// name "ZZ".
						var skillRankVal1 = (unit1.IsArtillery ? -1 : unit1.GetActiveSkillRank(ClientRealmState.BattleSystemSettings));
						var skillRankVal2 = (unit2.IsArtillery ? -1 : unit2.GetActiveSkillRank(ClientRealmState.BattleSystemSettings));

						if (skillRankVal1 != skillRankVal2)
						{
							result = skillRankVal2 > skillRankVal1 ? 1 : -1;
						}
						else
						{
							var skillVal1 = (unit1.IsArtillery ? -1 : unit1.GetActiveSkillValue(ClientRealmState.BattleSystemSettings));
							var skillVal2 = (unit2.IsArtillery ? -1 : unit2.GetActiveSkillValue(ClientRealmState.BattleSystemSettings));

							if (skillVal1 != skillVal2)
							{
								result = (skillVal2 > skillVal1 ? 1 : -1);
							}
							else
							{
								var skill1 = unit1.GetActiveSkillType(ClientRealmState.BattleSystemSettings);
								var skill2 = unit2.GetActiveSkillType(ClientRealmState.BattleSystemSettings);

								if (skill2 != SkillType.None && skill1 == SkillType.None)
								{
									result = 1;
								}
								else if (skill1 != SkillType.None && skill2 == SkillType.None)
								{
									result = -1;
								}
								else
								{
									var skillName1 = unit1.IsArtillery ? "ZZ" : skill1.ToString();
									var skillName2 = unit2.IsArtillery ? "ZZ" : skill2.ToString();
									result = String.Compare(skillName2, skillName1, StringComparison.OrdinalIgnoreCase);
								}
							}
						}
						break;

					case UnitListSortType.XP:
						var xpVal1 = (unit1.IsArtillery ? -1 : unit1.Experience);
						var xpVal2 = (unit2.IsArtillery ? -1 : unit2.Experience);
						result = (xpVal2 > xpVal1 ? 1 : xpVal2 < xpVal1 ? -1 : 0);
						break;

					case UnitListSortType.Status:
						// Empty statuses count as "Z" and artillery as "ZZ". Status starts in
						// Ascending mode, so after negation rows with text come first in A-to-Z
						// order, followed by empty statuses and then artillery.
						var statusVal1 = unit1.IsArtillery ? "ZZ" : (string.IsNullOrEmpty(item1.Status.text) ? "Z" : item1.Status.text);
						var statusVal2 = unit2.IsArtillery ? "ZZ" : (string.IsNullOrEmpty(item2.Status.text) ? "Z" : item2.Status.text);
						result = String.Compare(statusVal2, statusVal1, StringComparison.OrdinalIgnoreCase);
						break;

					default:
						break;
				}
			}

			if (m_unitListSortMode == UnitListSortMode.Ascending)
			{
				result = -result;
			}

			return result;
		}

		#endregion Methods
	}
}
