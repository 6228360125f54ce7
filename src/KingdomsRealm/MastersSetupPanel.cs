/*
 * Shows a list of masters on the left and a detail view of the selected master on the right, with
 * buttons to start a master's objective or to locate where it is assigned. The constructor turns
 * scene objects into templates and builds one row per master plus two section headers. Each frame,
 * PanelFrameStepUpdate sets the button states and calls UpdateListItems. UpdateListItems rebuilds
 * only the rows whose ListItemData snapshot changed, then re-sorts the grid through SortItems
 * using the positions written by SetItemListOrderAndHeaders. m_selectedMaster is the selection
 * that every refresh path reads.
 */
using System;
using System.Collections.Generic;
using KingdomsClient;
using UnityEngine;

namespace KingdomsRealm {
	public class MastersSetupPanel : GamePanel {
		/// <summary>
		/// Number of master rows. It also sizes m_lastMastersData and is the value that
		/// section-header rows map to in ListItemMasterType, so MasterType values 0 to 14 must be
		/// the masters.
		/// </summary>
		private const int MasterTypeCount = 15;

		/// <summary>
		/// Set once CreateListItems has built the rows. PostRealmDeserialization and
		/// PanelFrameStepUpdate do nothing before then.
		/// </summary>
		private bool m_initialised;
		/// <summary>
		/// Sort positions of the two section headers, written by SetItemListOrderAndHeaders and
		/// read by ListItemSortPos.
		/// </summary>
		private int m_section1HeaderPos;
		private int m_section2HeaderPos;
		private GameObject m_section1Header;
		private GameObject m_section2Header;
		private readonly UIPanel m_panel;
		private readonly UIGridExtended m_grid;
		private readonly GameObject m_listItemTemplate;
		private readonly GameObject m_sectionHeaderTemplate;
		private readonly Transform m_leftSection;
		private readonly Transform m_rightSection;
		private readonly UIButton m_startObjectiveButton;
		private readonly UIButton m_locateAssignedButton;
		/// <summary>
		/// Selection used by the detail view, the row colours and both buttons. None means nothing
		/// is chosen yet, and the refresh paths then pick a row.
		/// </summary>
		private MasterType m_selectedMaster = MasterType.None;
		/// <summary>
		/// Sort position of each master in the current order, rebuilt from scratch by
		/// SetItemListOrderAndHeaders. A master missing here is placed under neither header.
		/// </summary>
		private readonly Dictionary<MasterType, int> m_itemPositions = new Dictionary<MasterType, int>();
		/// <summary>
		/// Last snapshot applied to each row, indexed by the master's integer value, so a row is
		/// rebuilt only when its new snapshot differs.
		/// </summary>
		private readonly ListItemData[] m_lastMastersData = new ListItemData[MasterTypeCount];

		public MastersSetupPanel(GamePanelManager panelManager) : base(panelManager, GamePanelType.MastersSetupPanel) {
			m_leftSection = Transform.FindIncludingInactive("LeftSection");
			m_rightSection = Transform.FindIncludingInactive("RightSection");
			m_grid = m_leftSection.FindIncludingInactive("Grid").GetComponent<UIGridExtended>();
			m_panel = m_grid.transform.parent.GetComponent<UIPanel>();
			Transform.FindIncludingInactive("Title").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Title);
			Transform.FindIncludingInactive("Header1").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_Title);
			Transform.FindIncludingInactive("Header2").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_Effect);
			Transform.FindIncludingInactive("Header3").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_Status);
			Transform.FindIncludingInactive("Exit").GetComponent<UIButtonClick>().OnClicked = OnExitClicked;
			m_locateAssignedButton = Transform.FindIncludingInactive("Locate").GetComponent<UIButton>();
			m_locateAssignedButton.GetLabel("Label").text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Action_Locate);
			m_locateAssignedButton.GetComponent<UIButtonClick>().OnClicked = OnLocateAssignedClicked;
			m_locateAssignedButton.GetComponent<UIButtonClick>().OnClickedDisabled = OnLocateAssignedClickedDisabled;
			m_startObjectiveButton = Transform.FindIncludingInactive("StartObjective").GetComponent<UIButton>();
			m_startObjectiveButton.GetLabel("Label").text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Action_FulfilDemand);
			m_startObjectiveButton.GetComponent<UIButtonClick>().OnClicked = OnStartObjectiveClicked;
			m_startObjectiveButton.GetComponent<UIButtonClick>().OnClickedDisabled = OnStartObjectiveClickedDisabled;

			// The scene row is deactivated before cloning, so the template and every row
			// instantiated from it start inactive. The original is then destroyed at once, so only
			// the clones remain in the hierarchy.
			GameObject listItem = Transform.FindIncludingInactive("Item").gameObject;
			listItem.SetActive(false);
			m_listItemTemplate = UnityEngine.Object.Instantiate(listItem);
			UnityEngine.Object.DestroyImmediate(listItem);

			GameObject sectionHeader = Transform.FindIncludingInactive("SectionHeader").gameObject;
			sectionHeader.SetActive(false);
			m_sectionHeaderTemplate = UnityEngine.Object.Instantiate(sectionHeader);
			UnityEngine.Object.DestroyImmediate(sectionHeader);

			// Builds the rows and headers and sets m_initialised, so everything later refreshes
			// use is ready once the constructor returns.
			CreateListItems();
		}

		/// <summary>
		/// Refreshes the rows and the detail view each time the panel opens, because realm state
		/// may have changed while the panel was hidden.
		/// </summary>
		public override void Show(bool fade = false) {
			base.Show(fade);
			UpdateListItems();
			ShowMasterDetails(m_selectedMaster);
		}

		/// <summary>
		/// Same refresh as Show, but without showing the panel.
		/// </summary>
		public void Setup() {
			UpdateListItems();
			ShowMasterDetails(m_selectedMaster);
		}

		/// <summary>
		/// Refreshes after new realm state arrives. The ackID is not used here.
		/// </summary>
		public override void PostRealmDeserialization(int ackID) {
			if (m_initialised) {
				UpdateListItems();
				ShowMasterDetails(m_selectedMaster);
			}
		}

		public override void PanelFrameStepUpdate(float deltaTime) {
			// Does nothing until CreateListItems has built the rows and headers.
			if (!m_initialised) {
				return;
			}

			// Button states are recomputed every frame from realm state, because cooldowns and
			// objectives change without any click on this panel.
			GridCell masterCell = ClientRealmState.MastersAssignedCell(m_selectedMaster);
			MasterType activeMaster = ClientRealmState.ActiveMasterObjective != null ? ClientRealmState.ActiveMasterObjective.MasterType : MasterType.None;
			bool masterAvailable = ClientRealmState.IsMasterAvailable(m_selectedMaster);
			bool masterCooldown = ClientRealmState.IsMasterOnCooldown(m_selectedMaster);

			// Start is enabled only for a master that is not on cooldown, not yet available and
			// not the active objective. For example, the master of the active objective fails the
			// last test, so clicking it runs OnStartObjectiveClickedDisabled.
			m_startObjectiveButton.isEnabled = !masterCooldown && !masterAvailable && m_selectedMaster != activeMaster;
			// Locate needs an available master that has an assigned cell to pan to.
			m_locateAssignedButton.isEnabled = masterAvailable && masterCell != null;

			// Handle screen resolution changes so that we don't end up with the list items showing outside the panel
			UIGridExtended grid = m_leftSection.FindIncludingInactive("Grid").GetComponent<UIGridExtended>();
			var panel = grid.transform.parent.GetComponent<UIPanel>();
			// Assigning None first means the AlphaClip assignment is a real change, not a write of
			// the value the panel already holds.
			panel.clipping = UIDrawCall.Clipping.None;
			panel.clipping = UIDrawCall.Clipping.AlphaClip;

			// Cheap when nothing changed, because UpdateListItems skips rows whose snapshot
			// matches m_lastMastersData.
			UpdateListItems();

			// Reached only if UpdateListItems did not pick a row; falls back to the first key of
			// AssignableMasters.
			if (m_selectedMaster == MasterType.None) {
				SelectMaster(ClientRealmState.AssignableMasters.Keys.First());
			}
		}

		private void UpdateListItems() {
			// Installed on every call so that Reposition orders rows by the positions from
			// SetItemListOrderAndHeaders.
			m_grid.CustomSort = SortItems;

			int changedItems = 0;
			foreach (Transform listItem in m_grid.transform) {
				MasterType masterType = ListItemMasterType(listItem);
				if (masterType == MasterType.None) { // Note: this means list item is section header
					continue;
				}

				// The snapshot includes whether this row is selected. A selection change therefore
				// differs for both the old and the new selected row, and both get recoloured.
				var masterData = new ListItemData(masterType, m_selectedMaster, ClientRealmState);
				if (masterData != m_lastMastersData[(int)masterType]) {
					UpdateListItem(listItem, masterType, masterData);
					m_lastMastersData[(int)masterType] = masterData;
					++changedItems;
				}
			}

			// Order and headers are recomputed only when some row changed, because a change in
			// availability or assignment can move a row between sections.
			if (changedItems > 0) {
				SetItemListOrderAndHeaders();
				m_grid.Reposition();
				m_panel.Update();
			}

			// Index 1 skips position 0, which SetItemListOrderAndHeaders gives to the first active
			// section header, so the first master row under that header is selected.
			if (m_selectedMaster == MasterType.None && m_grid.OrderedItems.Count > 1) {
				SelectMaster(ListItemMasterType(m_grid.OrderedItems[1]));
			}
		}

	    /// <summary>
	    /// Header names start with "Section" and map to the value MasterTypeCount, which
	    /// UpdateListItems treats as MasterType.None. Other rows are parsed back from the enum name
	    /// CreateListItems gave them; Enum.Parse throws for a name that is not a MasterType.
	    /// </summary>
	    private MasterType ListItemMasterType(Transform listItem) {
			return (MasterType)(listItem.name.StartsWith("Section") ? MasterTypeCount : (int)Enum.Parse(typeof(MasterType), listItem.name));
		}
	    
		private void UpdateListItem(Transform listItem, MasterType masterType, ListItemData masterData) {
			// The row is hidden first and shown again only at the end, so a locked master's row
			// stays hidden.
			NGUITools.SetActive(listItem.gameObject, false);

			if (!masterData.IsUnlocked) {
				return;
			}

			var inProgressIcon = listItem.transform.FindIncludingInactive("InProgressIcon").gameObject;
			NGUITools.SetActive(inProgressIcon, masterData.InProgress);

			var assignedIcon = listItem.transform.FindIncludingInactive("AssignedIcon").gameObject;
			NGUITools.SetActive(assignedIcon, masterData.IsAssigned);

			var statusLabel = listItem.transform.FindIncludingInactive("Status").GetComponent<UILabel>();
			// Status priority: cooldown comes first. A master that is neither available nor in
			// progress gets default(LocalizedStringID). After that come in progress, assigned and
			// unassigned. For example, an assigned master whose objective is active and incomplete
			// shows in progress.
			LocalizedStringID statusStringID = masterData.IsOnCooldown ? LocalizedStringID.Masters_Status_AvailableIn :
				masterData.IsAvailable == false && masterData.InProgress == false ? default(LocalizedStringID) :
				masterData.InProgress ? LocalizedStringID.Masters_Status_InProgress :
				masterData.IsAssigned ? LocalizedStringID.Masters_Status_Assigned : LocalizedStringID.Masters_Status_Unassigned;
			var statusString = LanguageManager.GetLocalizedString(statusStringID);
			// On cooldown the remaining time goes on a second line. The snapshot compares whole
			// seconds, so this text is rebuilt about once per second.
			if (masterData.IsOnCooldown) {
				statusString += "\n" + UIManager.FormatTimePartial(masterData.CooldownTimer.Seconds, UIManager.TimeFormat.Dynamic);
			}
			statusLabel.text = statusString;

			var masterDetails = ClientRealmState.ClientRealm.BattleSystemSettings.GetMasterDetailsByType(masterType);

			var effectsLabel = listItem.transform.FindIncludingInactive("Effects").GetComponent<UILabel>();
			effectsLabel.text = masterDetails.GetEffectsDescription(LanguageManager);

			SetListItemColours(listItem, statusLabel, masterData.IsAvailable, masterData.IsAssigned, masterData.InProgress);
			// The row is shown only after every field is set.
			NGUITools.SetActive(listItem.gameObject, true);
		}

		/// <summary>
		/// A selected row gets the highlight background. Otherwise assigned beats in progress,
		/// which beats available, and unfulfilled comes last.
		/// </summary>
		private void SetListItemColours(Transform listItem, UILabel statusLabel, bool isAvailable, bool isAssigned, bool inProgress) {
			bool isSelected = IsSelectedItem(listItem);

			Color cellBackgroundColor = ClientRealm.RealmUISettings.ArmySetupPanelListHighlightColor;
			if (isSelected == false) {
				cellBackgroundColor = isAssigned ? ClientRealm.RealmUISettings.MastersListItemAssigned :
					inProgress ? ClientRealm.RealmUISettings.MastersListItemFulfilling :
					isAvailable ? ClientRealm.RealmUISettings.MastersListItemFulfilledButUnassigned :
					ClientRealm.RealmUISettings.MastersListItemUnfulfilled;
			}
			var background = listItem.transform.FindIncludingInactive("Color").GetComponent<UISprite>();
			background.color = cellBackgroundColor;

			Color fontColor = Color.white;
			// Text stays white for selected, assigned or in-progress rows; only the other rows get
			// the muted font colour.
			if (isSelected == false && isAssigned == false && inProgress == false) {
				fontColor = ClientRealm.RealmUISettings.ArmySetupPanelListUsedFontColor;
			}
			var nameLabel = listItem.transform.FindIncludingInactive("Name").GetComponent<UILabel>();
			nameLabel.color = fontColor;
			var effectsLabel = listItem.transform.FindIncludingInactive("Effects").GetComponent<UILabel>();
			effectsLabel.color = fontColor;
			statusLabel.color = fontColor;

			// Multiplying a Color scales alpha too, so alpha is reset to 1. A row that is neither
			// selected nor assigned gets an opaque image at a quarter brightness: (0.25, 0.25,
			// 0.25, 1).
			Color imageColor = Color.white * (isSelected || isAssigned ? 1 : 0.25f);
			imageColor.a = 1;
			var image = listItem.transform.FindIncludingInactive("Image").GetComponent<UISprite>();
			image.color = imageColor;
		}

		private void CreateListItems() {
			UIGridExtended grid = m_leftSection.FindIncludingInactive("Grid").GetComponent<UIGridExtended>();
			var panel = grid.transform.parent.GetComponent<UIPanel>();

			// Header names start with "Section" so ListItemMasterType can tell them apart from
			// master rows.
			m_section1Header = NGUITools.AddChild(grid.gameObject, m_sectionHeaderTemplate);
			m_section1Header.name = "Section1Header";
			m_section1Header.transform.FindIncludingInactive("Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_DemandsFulfilled);

			m_section2Header = NGUITools.AddChild(grid.gameObject, m_sectionHeaderTemplate);
			m_section2Header.name = "Section2Header";
			m_section2Header.transform.FindIncludingInactive("Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_HaveDemands);

			// One row per value from 0 to 14, named with ToString so ListItemMasterType can parse
			// it back. Rows start inactive from the template until UpdateListItem shows them.
			for (int i = 0; i < MasterTypeCount; i++) {
				GameObject listItem = NGUITools.AddChild(grid.gameObject, m_listItemTemplate);
				listItem.name = ((MasterType)i).ToString();
				listItem.GetComponent<UIWidget>().isDraggable = true;
				listItem.GetComponent<UIButtonClick>().OnClicked = OnListItemClicked;
				var imageSprite = listItem.transform.FindIncludingInactive("Image").GetComponent<UISprite>();
				imageSprite.spriteName = ((MasterType)i).GetImageSpriteName();
				var nameLabel = listItem.transform.FindIncludingInactive("Name").GetComponent<UILabel>();
				nameLabel.text = ((MasterType)i).GetMasterTitleString(LanguageManager);
			}

			// Fills the sort positions and header visibility before the first reposition.
			SetItemListOrderAndHeaders();

			grid.Reposition();
			panel.Update();
			
			// From here on, frame updates and deserialization refreshes run.
			m_initialised = true;
		}
 
		private void OnLocateAssignedClicked(GameObject button) {
			// The assigned cell is cast to ClientGridCell to read its position. The panel is
			// hidden before the selection and the camera move to that cell.
			var masterCell = (ClientGridCell)ClientRealmState.MastersAssignedCell(m_selectedMaster);
			if (masterCell != null) {
				GamePanelManager.HideCurrentPanel();
				ClientRealmState.TryChangeSelection(new CellSelection(masterCell, ClientRealmState));
				ClientRealmState.TryPanCamera(masterCell.Position);
			}
		}

		/// <summary>
		/// Runs when the disabled Locate button is clicked and tells the player why the master
		/// can't be located.
		/// </summary>
		private void OnLocateAssignedClickedDisabled(GameObject button) {
			ClientRealmState.ShowMessage(LanguageManager.GetLocalizedString(LocalizedStringID.Master_Message_CantLocate));
		}

		private void OnStartObjectiveClicked(GameObject button) {
			// Refreshes at once instead of waiting for the next frame update.
			ClientRealmState.IssueStartMasterObjectiveOrder(m_selectedMaster);
			UpdateListItems();
			ShowMasterDetails(m_selectedMaster);
		}

		private void OnStartObjectiveClickedDisabled(GameObject button) {
			// The selected master being the active objective gives the already-fulfilling message.
			// Every other disabled case, including cooldown, gives the demands-fulfilled message.
			if (ClientRealmState.ActiveMasterObjective != null && ClientRealmState.ActiveMasterObjective.MasterType == m_selectedMaster) {
				ClientRealmState.ShowMessage(LanguageManager.GetLocalizedString(LocalizedStringID.Master_Message_AlreadyFulfilling));
			} else {
				ClientRealmState.ShowMessage(LanguageManager.GetLocalizedString(LocalizedStringID.Master_Message_DemandsFulfilled));
			}
		}

		private void OnListItemClicked(GameObject listItem) {
			MasterType masterType = ListItemMasterType(listItem.transform);
			SelectMaster(masterType);
		}

		/// <summary>
		/// Rows pick up the new highlight on the next UpdateListItems, because the selection is
		/// part of each snapshot.
		/// </summary>
		private void SelectMaster(MasterType masterType) {
			m_selectedMaster = masterType;
			ShowMasterDetails(masterType);
		}

		private bool IsSelectedItem(Transform listItem) {
			return m_selectedMaster == ListItemMasterType(listItem);
		}

		private void ShowMasterDetails(MasterType masterType) {
			// None leaves the previous selection and the detail view unchanged.
			if (masterType == MasterType.None) {
				return;
			}

			m_selectedMaster = masterType;
			var masterDetails = ClientRealmState.ClientRealm.BattleSystemSettings.GetMasterDetailsByType(masterType);
			bool isAssignable = ClientRealmState.AssignableMasters.ContainsKey(masterType);
			bool isAssigned = ClientRealmState.AssignedMasters.ContainsKey(masterType);

			var nameLabel = m_rightSection.FindIncludingInactive("NameLabel").GetComponent<UILabel>();
			nameLabel.text = masterType.GetMasterNameString(LanguageManager);
			var image = m_rightSection.FindIncludingInactive("Image").GetComponent<UISprite>();
			image.spriteName = masterType.GetImageSpriteName();
			var flavourLabel = m_rightSection.FindIncludingInactive("Flavour").GetComponent<UILabel>();
			flavourLabel.text = masterDetails.MasterType.GetMasterFlavourText(LanguageManager);
			var demandTitleLabel = m_rightSection.FindIncludingInactive("DemandsTitle").GetComponent<UILabel>();
			var demandDescriptionLabel = m_rightSection.FindIncludingInactive("DemandsDesc").GetComponent<UILabel>();
			// A master that is neither assignable nor assigned shows its demands; otherwise the
			// detail view lists the buildings it can target.
			if (isAssignable == false && isAssigned == false) {
				demandTitleLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_Demands);
				demandDescriptionLabel.text = masterDetails.GetDemandsDescription(LanguageManager);
			} else {
				demandTitleLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_TargetBuildings);
				demandDescriptionLabel.text = masterDetails.GetApplicableBuildingsDescription(LanguageManager);
			}
		}

		/// <summary>
		/// Returns only -1, 0 or 1, from the sign of the position difference. For example,
		/// positions 4 and 2 give 1, so the first row sorts after the second.
		/// </summary>
		private int SortItems(Transform listItem1, Transform listItem2) {
			int listItemSortPos1 = ListItemSortPos(listItem1);
			int listItemSortPos2 = ListItemSortPos(listItem2);
			var sortPosDiff = listItemSortPos1 - listItemSortPos2;
			return sortPosDiff > 0 ? 1 : sortPosDiff == 0 ? 0 : -1;
		}

	    private int ListItemSortPos(Transform listItem) {
			// Headers use their stored positions. Every master row the grid sorts needs an entry
			// in m_itemPositions, or the dictionary lookup throws KeyNotFoundException.
			int listItemSortPos = listItem == m_section1Header.transform ? m_section1HeaderPos :
				listItem == m_section2Header.transform ? m_section2HeaderPos : m_itemPositions[ListItemMasterType(listItem)];
			return listItemSortPos;
		}
	    
		private void OnExitClicked(GameObject button) {
			GamePanelManager.HideCurrentPanel();
		}

		/// <summary>
		/// Rebuilds m_itemPositions and header visibility, and returns whether a header's active
		/// state changed. Example: assigned {A}, assignable {A,B}, unlocked {A,B,C,D} and an
		/// incomplete active objective C give header1 0, A 1, B 2, header2 3, C 4, D 5.
		/// </summary>
		private bool SetItemListOrderAndHeaders() {
			bool dirty = false;
			int nextSortPos = 0;
			m_itemPositions.Clear();

			// The first section appears once any master is assignable. Assigned masters come
			// first, then the remaining assignable ones, with ContainsKey preventing duplicates.
			bool addHeaderForAssignedMasters = ClientRealmState.AssignableMasters.Count > 0;
			dirty = dirty || m_section1Header.GetActive() != addHeaderForAssignedMasters;
			m_section1Header.SetActive(addHeaderForAssignedMasters);
			if (addHeaderForAssignedMasters) {
				m_section1HeaderPos = nextSortPos;
				++nextSortPos;

				foreach (var masterType in ClientRealmState.AssignedMasters) {
					m_itemPositions.Add(masterType.Key, nextSortPos);
					++nextSortPos;
				}

				foreach (var masterType in ClientRealmState.AssignableMasters.Keys) {
					if (m_itemPositions.ContainsKey(masterType) == false) {
						m_itemPositions.Add(masterType, nextSortPos);
						++nextSortPos;
					}
				}
			}
			
			var unfulfilledMasters = ClientRealmState.UnlockedMasters;
			// The second section is skipped when all 15 masters are assignable, since none are
			// left with demands.
			bool addHeaderForUnfulfilledMasters = unfulfilledMasters.Count > 0 && ClientRealmState.AssignableMasters.Count < MasterTypeCount;
			dirty = dirty || m_section2Header.GetActive() != addHeaderForUnfulfilledMasters;
			m_section2Header.SetActive(addHeaderForUnfulfilledMasters);
			if (addHeaderForUnfulfilledMasters) {
				m_section2HeaderPos = nextSortPos;
				++nextSortPos;

				// The master of an incomplete active objective is placed first in the second
				// section.
				if (ClientRealmState.ActiveMasterObjective != null && !ClientRealmState.ActiveMasterObjective.IsComplete) {
					m_itemPositions.Add(ClientRealmState.ActiveMasterObjective.MasterType, nextSortPos);
					++nextSortPos;
				}

				// The remaining unlocked masters follow, skipping any already placed above.
				foreach (var masterType in unfulfilledMasters) {
					if (m_itemPositions.ContainsKey(masterType) == false) {
						m_itemPositions.Add(masterType, nextSortPos);
						++nextSortPos;
					}
				}
			}
			
			return dirty;
		}

	    /// <summary>
	    /// Snapshot of everything a row displays, compared with the previous snapshot to decide
	    /// whether the row needs rebuilding.
	    /// </summary>
	    private struct ListItemData {
			public ListItemData(MasterType masterType, MasterType selectedMaster, ClientRealmState clientRealmState) : this() {
				Selected = masterType == selectedMaster;
				MasterType = masterType;
				var activeMaster = clientRealmState.ActiveMasterObjective != null ? clientRealmState.ActiveMasterObjective.MasterType : global::MasterType.None;
				InProgress = masterType == activeMaster && clientRealmState.ActiveMasterObjective != null && clientRealmState.ActiveMasterObjective.IsComplete == false;
				IsUnlocked = clientRealmState.GatedContent.IsUnlocked(masterType);
				IsAvailable = clientRealmState.IsMasterAvailable(masterType);
				IsAssigned = clientRealmState.IsMasterAssigned(masterType);
				IsOnCooldown = clientRealmState.IsMasterOnCooldown(masterType);
				// The timer is read from AssignableMasters only when the master is on cooldown, so
				// a master on cooldown must have an entry there.
				CooldownTimer = IsOnCooldown ? clientRealmState.AssignableMasters[masterType].EventTimer : null;
			}
			
			public bool Selected { get; private set; }
			public MasterType MasterType { get; private set; }
			public bool IsUnlocked { get; private set; }
			public bool InProgress { get; private set; }
			public bool IsOnCooldown { get; private set; }
			public bool IsAvailable { get; private set; }
			public bool IsAssigned { get; private set; }
			public EventTimer CooldownTimer { get; private set; }

			/// <summary>
			/// Cooldown timers compare by presence and then by whole seconds only. 12.7 and 12.2
			/// both truncate to 12 and count as equal, while 11.9 differs, so a cooling-down row is
			/// rebuilt about once per second rather than every frame.
			/// </summary>
			public static bool operator ==(ListItemData lhs, ListItemData rhs) {
				return lhs.Selected == rhs.Selected
					&& lhs.MasterType == rhs.MasterType
					&& lhs.IsUnlocked == rhs.IsUnlocked
					&& lhs.InProgress == rhs.InProgress
					&& lhs.IsOnCooldown == rhs.IsOnCooldown
					&& lhs.IsAvailable == rhs.IsAvailable
					&& lhs.IsAssigned == rhs.IsAssigned
					&& (lhs.CooldownTimer == null) == (rhs.CooldownTimer == null)
						&& (lhs.CooldownTimer == null || (int)lhs.CooldownTimer.Seconds == (int)rhs.CooldownTimer.Seconds);
			}

			/// <summary>
			/// Defined as the negation of == so the two operators always agree.
			/// </summary>
			public static bool operator !=(ListItemData lhs, ListItemData rhs) {
				return !(lhs == rhs);
			}
		}
	}
}
