/*
 * Keeps the game's on-screen UI in step with the realm state each frame: cell icons over the hex
 * grid, tutorial highlights, popup panels shown one at a time, the options panel for the selected
 * cell, and localized time strings. FrameStepUpdate is the driver. Each frame it rescales the UI
 * and tries the next queued popup. It then retries pending highlights and pulses the active ones,
 * picks the options panel, refreshes the icons and quest panel, and advances the unlock animation.
 * Icons live per cell in m_gridCellIconLists, which the show, remove, highlight and click methods
 * all read. Highlights that target objects not yet present wait in pending collections until they
 * can be applied.
 */
namespace KingdomsClient
{
	using UnityEngine;

	using System;
	using System.Collections.Generic;

	using KingdomsRealm;

	/// <summary>
	/// Owns one GamePanelManager and one cell selection highlight, and reaches the realm only
	/// through the ClientRealmState passed to the constructor, plus the static Client,
	/// ClientComponent and ClientRealm accessors.
	/// </summary>
	public class UIManager
	{
		/// <summary>
		/// Controls how FormatTimePartial picks units. It always starts from the largest non-zero
		/// unit, and the format only decides whether the next smaller unit is added.
		/// </summary>
		public enum TimeFormat
		{
			//The display format will be determined dynamically based on the amount of time
			//This will give the highest accuracy we can have
			Dynamic,

			//The time will be formatted in a single unit
			//IE: 2 days, 4 hours, 30 seconds will return "2 days"
			Single, 
			
			//The time will be formatted as a pair of units 
			//Eg: 2 days, 4 hours, 30 seconds will return "2 days, 4 hours
			//    4 hours, 30 seconds will return "4 hours, 30 seconds
			//    30 seconds will return "30 seconds"
			Pair 
		}

		/// <summary>
		/// The four warning IDs below are used as icon IDs in m_gridCellIconLists, so each cell
		/// holds at most one icon of each warning, and ShowGridCellIcon reuses an existing icon
		/// instead of stacking a second.
		/// </summary>
		private const string DisabledWarningID = "DisabledWarningID";
		private const string RaidedOrInvadedWarningID = "RaidedOrInvadedWarningID";
		private const string WorkerWarningID = "WorkerWarning";
		private const string IdleWarningID = "IdleWarning";

		/// <summary>
		/// Screens narrower than this width-to-height ratio get the game UI scaled down
		/// proportionally in AspectSizeAdjustment.
		/// </summary>
		private const float MinAspect = 1.7f;

		public readonly GamePanelManager GamePanelManager;
		public readonly CellHighlight SelectionHighlight;

		/// <summary>
		/// A pickup highlight requested before the cell had any icons; ProcessPendingHighlights
		/// applies it once icons exist.
		/// </summary>
		ClientGridCell m_pendingPickupHighlightCell;
		/// <summary>
		/// Only meaningful while m_terrainChangeBlockingCells is non-null; both values are handed
		/// to SelectionHighlight every frame.
		/// </summary>
		bool m_terrainChangeBlockedLowering;
		HashSet<GridCell> m_terrainChangeBlockingCells;
		/// <summary>
		/// Non-null from ShowConstructionPanelUnlocks until HideConstructionPanelUnlocks;
		/// FrameStepUpdate advances it each frame.
		/// </summary>
		ConstructionPanelUnlockAnimator m_constructionPanelUnlockAnimator;

		/// <summary>
		/// Parent object for every grid cell icon created here, found once in the constructor under
		/// the UI root.
		/// </summary>
		private GameObject m_gridCellIconsPanel;
		private readonly ClientRealmState m_clientRealmState;

		/// <summary>
		/// Widgets whose highlight is live and pulsed every frame. Entries arrive only through
		/// m_pendingWidgetHighlights, once the widget is active in the hierarchy.
		/// </summary>
		public readonly Dictionary<GameObject, HighlightDetails> HighlightedWidgets = new Dictionary<GameObject, HighlightDetails>();
		/// <summary>
		/// The next three maps hold highlight requests that could not be applied yet, each retried
		/// every frame by ProcessPendingHighlights until it succeeds.
		/// </summary>
		readonly Dictionary<GameObject, HighlightDetails> m_pendingWidgetHighlights = new Dictionary<GameObject, HighlightDetails>();
		readonly Dictionary<GridCell, string> m_pendingCellIconHighlights = new Dictionary<GridCell, string>();
        readonly Dictionary<string, bool> m_pendingButtonPathHighlights = new Dictionary<string, bool>();

		/// <summary>
		/// Animated icons stay in this list until their Update reports completion or
		/// RemoveAnimatedIcon is called; the list size also sets their draw depth.
		/// </summary>
		private readonly List<AnimatedIcon> m_animatedIcons = new List<AnimatedIcon>();
		/// <summary>
		/// Every icon shown over a cell, keyed by cell. A cell can keep an empty list after its
		/// last icon is removed, so code here checks Count as well as ContainsKey.
		/// </summary>
		private readonly Dictionary<GridCell, List<GridCellIcon>> m_gridCellIconLists = new Dictionary<GridCell, List<GridCellIcon>>();
		/// <summary>
		/// Sprites pulsed for tutorial pickups, panels and cell icon types. Several unhighlight
		/// paths clear this whole map, not just the entries they added.
		/// </summary>
		private readonly Dictionary<GameObject, HighlightDetails> m_highlightedSprites = new Dictionary<GameObject, HighlightDetails>();
		/// <summary>
		/// Neighbour bonus icons currently shown around the selected cell, keyed by the neighbour
		/// they sit on.
		/// </summary>
		private readonly Dictionary<ClientGridCell, GridCellIcon> m_neighbourBonusIcons = new Dictionary<ClientGridCell, GridCellIcon>();
		/// <summary>
		/// Kings Path stages already shown, so each stage's panel opens at most once for the life
		/// of this object.
		/// </summary>
		private readonly HashSet<int> m_displayedKingsPathCoices = new HashSet<int>();

		/// <summary>
		/// Set only while the pickup icons on this cell are pulsing; reset to null when pickup
		/// highlights are cleared.
		/// </summary>
		public ClientGridCell HighlightedPickupCell
		{
			get;
			private set;
		}

		public LanguageManager LanguageManager
		{
			get;
			private set;
		}

		private GameObject m_goGameUI;

		/// <summary>
		/// Needs ClientComponent.UIRoot to contain a "GridCellIcons" object, or the lookup below
		/// fails. The UI root is made active before the GameUI lookup, because GameObject.Find does
		/// not return inactive objects.
		/// </summary>
		public UIManager(ClientRealmState clientRealmState, LanguageManager languageManager)
		{
			// Preload some common prefabs
			Resources.Load("AtlasAndFontPrefabs/RE_2DUIFontAtlas");
			// The loaded assets are not kept; these calls only make the atlases and fonts resident
			// before panels that use them are built.
			Resources.Load("AtlasAndFontPrefabs/RE_2DUIIconAtlas");
			Resources.Load("AtlasAndFontPrefabs/RE_2DUIKitAtlas");
			Resources.Load("AtlasAndFontPrefabs/RE_2DUIPortraitAtlas");

			LanguageManager = languageManager;
			m_clientRealmState = clientRealmState;
			// The panel manager receives this object while the constructor is still running,
			// before SelectionHighlight and the GameUI reference are assigned.
			GamePanelManager = new GamePanelManager(this, ClientRealmState.ClientRealm, ClientRealmState);
			m_gridCellIconsPanel = ClientComponent.UIRoot.FindIncludingInactive("GridCellIcons").gameObject;

			SelectionHighlight = HighlightRenderer.CreateCellHighlight();
			NGUIHelpers.SetActive(ClientComponent.UIRoot.gameObject, true);

			// May be null if the path is missing; AspectSizeAdjustment then does nothing.
			m_goGameUI = GameObject.Find ("UIRoot/UICamera/GameUI");
		}

		/// <summary>
		/// Forwards a realm update, with its acknowledgement ID and first-load flag, to the panel
		/// manager.
		/// </summary>
		public void PostRealmDeserialization(int ackID, bool first)
		{
			if (GamePanelManager != null)
			{
				GamePanelManager.PostRealmDeserialization(ackID, first);
			}
		}

		/// <summary>
		/// A button counts as disabled in either of two cases. If it handles presses, it is
		/// disabled unless it is currently one of the pulsing tutorial sprites, whatever the order
		/// state. Otherwise it is disabled while a blocking order is pending, or while the tutorial
		/// does not allow this UIButton.
		/// </summary>
		public bool IsButtonDisabled(GameObject buttonObj)
		{
			UIButton uiButton = buttonObj.GetComponent<UIButton>();
			bool handlesPress = buttonObj.GetComponent<UIButtonClick>() != null && buttonObj.GetComponent<UIButtonClick>().HandlePress;
			var enabled = !ClientRealmState.HasBlockingPendingOrder;
			if (enabled && ClientRealmState.TutorialActive && uiButton != null)
				enabled = ClientRealmState.ClientRealmTutorial.IsButtonEnabled(uiButton);

			// This check comes after the enabled computation but overrides it: a press-handling
			// button that is not highlighted returns true even if everything else would enable it.
			if (handlesPress && !IsIconHighlighted(buttonObj))
				return true;

			return !enabled;
		}

		public bool Dirty { get; set; }

		/// <summary>
		/// Builds a localized string from the largest non-zero unit and, depending on the format,
		/// the next unit down. For example, 2 days 4 hours 30 seconds gives days and hours under
		/// Dynamic or Pair, but only days under Single. An input of zero or less falls through to
		/// the seconds string with 0.
		/// </summary>
		public static string FormatTimePartial(float timeSeconds, TimeFormat format = TimeFormat.Dynamic)
		{
			var lng = Client.Instance.LanguageManager;
			int days, hours, minutes, seconds;
			// The fractions come back already rounded up, so the text can show a larger value than
			// plain division would.
			GetTimeFractions(timeSeconds, out days, out hours, out minutes, out seconds);

			//Return the time in days, and if there are hours, show the hours as well
			if (days > 0)
			{
				// Under Dynamic the second unit appears only when it is non-zero. Pair always
				// shows it, so one whole day gives "1 day, 0 hours" in Pair format.
				if (format == TimeFormat.Pair || (format == TimeFormat.Dynamic && hours > 0))
					return string.Format(lng.GetLocalizedString(LocalizedStringID.Infopanel_Days_Hours), days, hours);
				else
					return string.Format(lng.GetLocalizedString(LocalizedStringID.Infopanel_Days), days);
			}

			//Return the time in hours, and if there are minutes, show the minutes as well
			if (hours > 0)
			{
				if (format == TimeFormat.Pair || (format == TimeFormat.Dynamic && minutes > 0))
					return string.Format(lng.GetLocalizedString(LocalizedStringID.Infopanel_Hours_Minutes), hours, minutes);
				else
					return string.Format(lng.GetLocalizedString(LocalizedStringID.Infopanel_Hours), hours);
			}

			//Return the time in minutes, and if there are minutes, show the seconds as well
			if (minutes > 0)
			{
				if (format == TimeFormat.Pair || (format == TimeFormat.Dynamic && seconds > 0))
					return string.Format(lng.GetLocalizedString(LocalizedStringID.Infopanel_Minutes_Seconds), minutes, seconds);
				else
					return string.Format(lng.GetLocalizedString(LocalizedStringID.Infopanel_Minutes), minutes);
			}

			// Only reached when days, hours and minutes are all zero, so at most 59 seconds are
			// shown here.
			return string.Format(lng.GetLocalizedString(LocalizedStringID.Infopanel_Seconds), seconds);
		}

		/// <summary>
		/// Splits a duration into days, hours, minutes and seconds, always rounding up. The seconds
		/// are rounded up first, and then the second unit that FormatTimePartial would show is also
		/// rounded up, carrying into the larger unit when it fills.
		/// </summary>
		private static void GetTimeFractions(float secondsIn, out int days, out int hours, out int minutes, out int seconds)
		{
			// round up so The time displayed will always be sooner than the requested setup order time.
			int totalSeconds = Mathf.CeilToInt(secondsIn);
			// Plain integer split first. For example, 90061 seconds gives 1 day, 1 hour, 1 minute
			// and 1 second.
			days = totalSeconds / (60 * 60 * 24);
			hours = ((totalSeconds) / (60 * 60)) % 24;
			minutes = ((totalSeconds) / (60)) % 60;
			seconds = (totalSeconds) % 60;

			// With days present, only hours are recomputed, so minutes and seconds keep their
			// truncated values from above.
			if (days > 0)
			{
				// Rounds up the fraction of an hour. For 90061 seconds, 90061/3600 is about
				// 25.017, mod 24 gives 1.017, and the ceiling is 2 hours.
				hours = Mathf.CeilToInt(((float)totalSeconds / (60*60)) % 24);

				// Carry case. For 172799 seconds, 47.9997 mod 24 is 23.9997, which rounds to 24,
				// so the result becomes 2 days and 0 hours.
				if (hours >= 24)
				{
					++days;
					hours = minutes = seconds = 0;
				}
			}
			else if (hours > 0)
			{
				// Same rounding for minutes when under a day. For 3661 seconds, 61.017 mod 60 is
				// 1.017, which rounds to 2 minutes.
				minutes = Mathf.CeilToInt(((float)totalSeconds / 60) % 60);

				if (minutes >= 60)
				{
					if (++hours >= 24)
					{
						++days;
						hours = 0;
					}

					minutes = seconds = 0;
				}
			}
		}

		/// <summary>
		/// The next three helpers round the seconds up but truncate the unit itself. Unlike
		/// GetTimeFractions they never carry, so 3661 seconds gives 1 here for hours, and Minutes
		/// returns 1 rather than 2.
		/// </summary>
		public static int Days(float secondsIn)
		{
			// round up so The time displayed will always be sooner than the requested setup order time.
			int totalSeconds = Mathf.CeilToInt(secondsIn);
			return totalSeconds / (60 * 60 * 24);
		}

		public static int Hours(float secondsIn)
		{
			// round up so The time displayed will always be sooner than the requested setup order time.
			int totalSeconds = Mathf.CeilToInt(secondsIn);
			return ((totalSeconds) / (60 * 60)) % 24;
		}

		public static int Minutes(float secondsIn)
		{
			// round up so The time displayed will always be sooner than the requested setup order time.
			int totalSeconds = Mathf.CeilToInt(secondsIn);
			return ((totalSeconds) / (60)) % 60;
		}

		/// <summary>
		/// Passing null clears the blocking cell display but leaves the previous lowering flag in
		/// place. The set and flag are re-read by SelectionHighlight every frame in
		/// FrameStepUpdate.
		/// </summary>
		public void SetTerrainChangeBlockingCells(HashSet<GridCell> blockingCells, bool lowering, bool autoEnable = false)
		{
			if (autoEnable)
				SelectionHighlight.EnableInfoHeightLevels(true);

			m_terrainChangeBlockingCells = blockingCells;
			if (blockingCells != null)
			{
				m_terrainChangeBlockedLowering = lowering;
			}

			// The selected cell is passed as the focus only while there are blocking cells; null
			// hides the display.
			SelectionHighlight.ShowBlockingCells((blockingCells != null) ? ClientRealmState.SelectedCell : null);
		}

		/// <summary>
		/// Also true for a widget that is only waiting to become active, so callers see a highlight
		/// as on as soon as it is requested.
		/// </summary>
		public bool IsWidgetHighlighted(GameObject widget)
		{
			return HighlightedWidgets.ContainsKey(widget) || m_pendingWidgetHighlights.ContainsKey(widget);
		}

		public bool IsShowingConstructionPanelUnlocks
		{
			get
			{
				return m_constructionPanelUnlockAnimator != null && !m_constructionPanelUnlockAnimator.IsComplete;
			}
		}

		/// <summary>
		/// Finishes the animation at once and hides the snapshot that ShowConstructionPanelUnlocks
		/// opened; nothing happens if no animation is running.
		/// </summary>
		public void HideConstructionPanelUnlocks()
		{
			if (m_constructionPanelUnlockAnimator != null)
			{
				m_constructionPanelUnlockAnimator.Finish();

				GamePanelManager.ConstructionOptionsPanel.HideSnapshots();

				m_constructionPanelUnlockAnimator = null;
			}
		}

		/// <summary>
		/// Expects at least one unlock type, because the construction page to snapshot is chosen
		/// from the first one. Selection is cleared first, and FrameStepUpdate then drives the
		/// animator until it reports complete.
		/// </summary>
		public void ShowConstructionPanelUnlocks(List<GridCellType> unlockTypes)
		{
			m_clientRealmState.ClearSelection();

			ConstructionPanelPageType pageType = GamePanelManager.ConstructionOptionsPanel.FindButtonsPageType(unlockTypes[0].ToString());
			GameObject snapshot = GamePanelManager.ConstructionOptionsPanel.ShowSnapshot(pageType);

			m_constructionPanelUnlockAnimator = new ConstructionPanelUnlockAnimator(m_clientRealmState, snapshot, unlockTypes);
		}

		/// <summary>
		/// Runs its full pass only when Dirty is set, and clears the flag first. It has three
		/// stages: warning icons on built structures, then region plates on enemy towers and icons
		/// on hunting prey, then removal of plates and prey icons whose cell no longer qualifies.
		/// </summary>
		public void ShowStructureIconsAndRegionNamePlates()
		{
			if (Dirty)
			{
				Dirty = false;

				foreach (var structure in ClientRealmState.ConstructedStructures)
				{
					// A raided or invaded warning takes priority over a disabled warning. Either
					// one hides every other icon on the cell, and idle and worker warnings are
					// only considered when neither applies.
					var cell = (ClientGridCell)structure.GridCell;

					// Remove warning icons on structures that are are going to be destroyed.
					if (!cell.IsUnlocked || !cell.HasStructure)
					{
                        RemoveWarningIcons(cell);
                        TryRemoveGridCellIcon(cell, IdleWarningID);
						TryRemoveGridCellIcon(cell, WorkerWarningID);

						continue;
					}
					else if (cell.ShowRaidedOrInvadedWarning)
					{
						ShowGridCellIcon(cell, Vector2.up * 32, RaidedOrInvadedWarningID, IconType.RaidedOrInvaded, Color.white, Vector3.one, false, 0, false);
						HideGridCellIconsExcept(cell, RaidedOrInvadedWarningID);
						continue;
					}
					else if (cell.ShowDisabledWarning)
					{
						ShowGridCellIcon(cell, Vector2.up * 32, DisabledWarningID, IconType.Exclamation, Color.white, Vector3.one, false, 0, false);
						HideGridCellIconsExcept(cell, DisabledWarningID);
						continue;
					}
					else
					{
						// Both warnings are cleared before idle and worker icons are set, so a
						// cell that recovers loses its warning and can show both status icons at
						// once.
						RemoveWarningIcons(cell);

						if (cell.ShowIdle)
							ShowGridCellIcon(cell, Vector2.up * 32, IdleWarningID, IconType.Inactive, Color.white, Vector3.one, false, 0, false);
						else
							TryRemoveGridCellIcon(cell, IdleWarningID);

						if (cell.ShowWorkersWarning)
							ShowGridCellIcon(cell, Vector2.up * 32, WorkerWarningID, IconType.NoWorker, Color.white, Vector3.one, false, 0, false);
						else
							TryRemoveGridCellIcon(cell, WorkerWarningID);
					}
				}

				// Maps each cell to the first region plate in its icon list. Cells that still
				// qualify are removed from this map below, and whatever is left afterwards is
				// removed from the screen.
				Dictionary<ClientGridCell, GridCellIcon> regionPlates = new Dictionary<ClientGridCell, GridCellIcon>();
				foreach (List<GridCellIcon> iconList in m_gridCellIconLists.Values)
                {
                    foreach (GridCellIcon icon in iconList)
                    {
                        if (icon is RegionPlateGridCellIcon)
                        {
                            regionPlates.Add((ClientGridCell)icon.Cell, icon);
                            break;
                        }
					}
				}

				// Same bookkeeping for hunting prey icons, so prey that is now being hunted, or no
				// longer prey, loses its icon.
				Dictionary<ClientGridCell, GridCellIcon> huntingPreyIcons = new Dictionary<ClientGridCell, GridCellIcon>();
				foreach (List<GridCellIcon> iconList in m_gridCellIconLists.Values)
				{
					foreach (GridCellIcon icon in iconList)
					{
						if (icon is HuntingPreyGridCellIcon)
						{
							huntingPreyIcons.Add((ClientGridCell)icon.Cell, icon);
							break;
						}
					}
				}

				// Counts complete enemy towers in the order the grid lists its cells. Only the
				// first two get warning handling and a plate, so any later tower's existing plate
				// stays in the leftover map and is removed.
				int count = 0;
				foreach (ClientGridCell cell in ClientRealmState.HexGrid.Cells)
				{
					if (cell.IsCompleteEnemyTower)
					{
						if (count < 2)
						{
							if (cell.ShowRaidedOrInvadedWarning)
							{
								HideGridCellIconsExcept(cell, RaidedOrInvadedWarningID);
								ShowGridCellIcon(cell, Vector2.up * 32, RaidedOrInvadedWarningID, IconType.RaidedOrInvaded, Color.white, Vector3.one, false, 0, false);
							}
							else if (cell.ShowDisabledWarning)
							{
								HideGridCellIconsExcept(cell, DisabledWarningID);
								ShowGridCellIcon(cell, Vector2.up * 32, DisabledWarningID, IconType.Exclamation, Color.white, Vector3.one, false, 0, false);
							}
							else
							{
								RemoveWarningIcons(cell);
							}

							// A plate is created only when the cell has none, which avoids
							// rebuilding the label every dirty pass.
							if (!regionPlates.ContainsKey(cell))
							{
								ShowRegionIconPlate(cell, ClientRealmState.RegionGrid.ProgressIndex);
							}

							regionPlates.Remove(cell);

							count++;
						}
					}
					else if (cell.IsHuntingPreyType && !cell.IsBeingHunted)
					{
						if (cell.ShowRaidedOrInvadedWarning)
						{
							HideGridCellIconsExcept(cell, RaidedOrInvadedWarningID);
							ShowGridCellIcon(cell, Vector2.up * 32, RaidedOrInvadedWarningID, IconType.RaidedOrInvaded, Color.white, Vector3.one, false, 0, false);
						}
						else if (cell.ShowDisabledWarning)
						{
							HideGridCellIconsExcept(cell, DisabledWarningID);
							ShowGridCellIcon(cell, Vector2.up * 32, DisabledWarningID, IconType.Exclamation, Color.white, Vector3.one, false, 0, false);
						}
						else
						{
							RemoveWarningIcons(cell);
						}

						if (!huntingPreyIcons.ContainsKey(cell))
						{
							ShowHuntingPreyIcon(cell);
						}

						huntingPreyIcons.Remove(cell);
					}
				}
						
				// Leftover entries belong to cells that were not matched in the walk above.
				foreach (KeyValuePair<ClientGridCell, GridCellIcon> icon in huntingPreyIcons)
				{
					TryRemoveGridCellIcon(icon.Key, icon.Value.ID);
				}

				foreach (KeyValuePair<ClientGridCell, GridCellIcon> plate in regionPlates)
				{
					TryRemoveGridCellIcon(plate.Key, plate.Value.ID);
				}
			}
		}

		/// <summary>
		/// Clears both warning icons; cells without them are left unchanged.
		/// </summary>
		void RemoveWarningIcons(ClientGridCell cell)
		{
			TryRemoveGridCellIcon(cell, DisabledWarningID);
			TryRemoveGridCellIcon(cell, RaidedOrInvadedWarningID);
		}

		/// <summary>
		/// An empty or null name matches any icon, so the call then only asks whether the cell has
		/// at least one icon.
		/// </summary>
		public bool CellHasActionIcon(GridCell cell, string actionIconName = "")
		{
			if (m_gridCellIconLists.ContainsKey(cell))
			{
				foreach (GridCellIcon icon in m_gridCellIconLists[cell])
				{
					if (icon.ID == actionIconName || String.IsNullOrEmpty(actionIconName))
						return true;
				}
			}
			return false;
		}

		public void DismissAdvicePanel()
		{
			GamePanelManager.OnAdvicePanelDismissed(null);
		}

		/// <summary>
		/// Convenience overload that looks up the cell by grid coordinates.
		/// </summary>
		public void HighlightPickup(int x, int y, bool highlight)
		{
			HighlightPickup((ClientGridCell)m_clientRealmState.HexGrid.GetCell(x, y), highlight);
		}

		/// <summary>
		/// False while the construction panel is hidden or the path cannot be resolved. Otherwise
		/// the last path segment is checked against the active page tab.
		/// </summary>
		public bool IsActiveTabButton(string buttonPath)
		{
			if (!GamePanelManager.ConstructionOptionsPanel.IsVisible)
				return false;

			Transform parent;
			string buttonName;
			Transform buttonTransform = FindTransformInHierachicalPosition(buttonPath, out parent, out buttonName);
			return buttonTransform != null && GamePanelManager.ConstructionOptionsPanel.IsActivePageTab(buttonName);
		}

		/// <summary>
		/// Turning the highlight off resets every pulsing sprite, not just this cell's icons.
		/// Turning it on before the cell has icons stores the cell, and ProcessPendingHighlights
		/// retries it each frame.
		/// </summary>
		public void HighlightPickup(ClientGridCell cell, bool highlight)
		{
			if (highlight == false)
			{
				foreach (var sprite in m_highlightedSprites)
				{
					GameObject go = sprite.Key;
					HighlightDetails details = sprite.Value;
					if (details.Recursive)
					{
						BrightenSpritesRecursive(go, 0);
					}
					else
					{
						BrightenSprite(go, 0);
					}
				}

				m_highlightedSprites.Clear();
				HighlightedPickupCell = null;
			}
			else if (cell != null && m_gridCellIconLists.ContainsKey(cell) && m_gridCellIconLists[cell].Count > 0)
			{
				// Every icon on the cell pulses, using the recursive brightening in
				// UpdateHighlightedItems.
				this.HighlightedPickupCell = cell;
				List<GridCellIcon> icons = m_gridCellIconLists[cell];
				foreach (var icon in icons)
				{
					HighlightSprite(icon.GameObject, true);
				}
			}
			else
			{
				// This branch also takes a null cell, which stores null and so cancels any earlier
				// pending pickup highlight.
				m_pendingPickupHighlightCell = cell;
			}
		}

		/// <summary>
		/// The panel itself brightens without its children, while the tab brightens with them.
		/// </summary>
		public void HighlightQuestPanel(bool highlight)
		{			
			var questsPanel = GamePanelManager.GetPanel(GamePanelType.QuestsInfoPanel).GameObject;
			HighlightSprite(questsPanel, highlight, false);
			HighlightSprite(ClientComponent.UIRoot.FindIncludingInactive("RealmQuestsTab").gameObject, highlight);
		}

		/// <summary>
		/// As with HighlightAdvisorIcon, switching off resets and forgets every pulsing sprite,
		/// including those added by other highlight methods.
		/// </summary>
		public void HighlightWorkerPanel(bool highlight)
		{
			if (highlight == false)
			{
				foreach (var sprite in m_highlightedSprites)
				{
					GameObject go = sprite.Key;
					HighlightDetails details = sprite.Value;
					if (details.Recursive)
					{
						BrightenSpritesRecursive(go, 0);
					}
					else
					{
						BrightenSprite(go, 0);
					}
				}

				m_highlightedSprites.Clear();
			}
			else
			{
				GamePanel cellInfo = GamePanelManager.GetPanel(GamePanelType.CellInfoPanel);
				var maxWorker = cellInfo.Transform.FindIncludingInactive("05WorkForce").gameObject;
				HighlightSprite(maxWorker, true);
			}
		}

		public void HighlightAdvisorIcon(bool highlight)
		{
			if (highlight == false)
			{
				foreach (var sprite in m_highlightedSprites)
				{
					GameObject go = sprite.Key;
					HighlightDetails details = sprite.Value;
					if (details.Recursive)
					{
						BrightenSpritesRecursive(go, 0);
					}
					else
					{
						BrightenSprite(go, 0);
					}
				}

				m_highlightedSprites.Clear();
			}
			else
			{
				GamePanel userInfo = GamePanelManager.GetPanel(GamePanelType.UserInfoPanel);
				var icon = userInfo.Transform.FindIncludingInactive("Icon").gameObject;
				HighlightSprite(icon, true);
			}
		}

		/// <summary>
		/// Resolves a '/' separated path below the UI root. A path that cannot be resolved yet is
		/// queued once with its flag and returns false, so ProcessPendingHighlights retries it on
		/// later frames. A flag for a path that is already queued is not replaced.
		/// </summary>
		public bool TryHighlightButton(string buttonPath, bool highlight)
		{
			Transform parent;
			string buttonName;
			Transform buttonTransform = FindTransformInHierachicalPosition(buttonPath, out parent, out buttonName);
			if (buttonTransform == null)
			{
				if (!m_pendingButtonPathHighlights.ContainsKey(buttonPath))
                    m_pendingButtonPathHighlights.Add(buttonPath, highlight);

				return false;
			}

			// A button on a hidden construction page is reached by switching to that page, then
			// found again under the same parent.
			if (highlight && !buttonTransform.parent.gameObject.GetActive())
			{
				if (TryShowConstructionPageForButton(buttonPath))
					buttonTransform = parent.FindIncludingInactive(buttonName);
			}

			return buttonTransform != null && HighlightWidget(buttonTransform.gameObject, highlight);
		}

		/// <summary>
		/// Receives the full button path. Pages only change while the construction panel is the
		/// active options panel.
		/// </summary>
		private bool TryShowConstructionPageForButton(string buttonName)
		{
			if (GamePanelManager.ActiveOptionsPanel == GamePanelManager.ConstructionOptionsPanel)
				return GamePanelManager.ConstructionOptionsPanel.TryShowButtonsPage(buttonName);

			return false;
		}

		/// <summary>
		/// Switching on only queues the widget, and it starts pulsing once it is active in the
		/// hierarchy. Switching off resets a live highlight to normal brightness or drops a queued
		/// one. The result is always true, so queued button paths are cleared once their widget is
		/// found.
		/// </summary>
		public bool HighlightWidget(GameObject widget, bool highlight)
		{
			if (!highlight)
			{
				if (HighlightedWidgets.ContainsKey(widget))
				{
					HighlightDetails details = HighlightedWidgets[widget];
					if (details.Recursive)
					{
						BrightenSpritesRecursive(widget, 0);
					}
					else
					{
						BrightenSprite(widget, 0);
					}

					HighlightedWidgets.Remove(widget);
				}
				else if (m_pendingWidgetHighlights.ContainsKey(widget))
				{
					m_pendingWidgetHighlights.Remove(widget);
				}
			}
			else if (!m_pendingWidgetHighlights.ContainsKey(widget))
			{
				// Widgets highlighted this way always use the tutorial pulse and brighten their
				// children as well.
				m_pendingWidgetHighlights.Add(widget, new HighlightDetails(true, true));
			}

			return true;
		}

		/// <summary>
		/// For worker adjustment icons, the icon and ring depths come from the list size, so each
		/// new icon draws above the older ones. With three icons listed, the newest icon gets depth
		/// 6 and its ring 7.
		/// </summary>
		public void ShowAnimatedIcon(AnimatedIcon icon)
		{
			m_animatedIcons.Add(icon);

			if (icon is WorkerAdjustmentAnimatedIcon)
			{
				Transform iconTransform = icon.GameObject.transform.FindIncludingInactive("Icon");
				Transform ringTransform = icon.GameObject.transform.FindIncludingInactive("Ring");

				if (iconTransform != null)
				{
					iconTransform.GetComponent<UIWidget>().depth = m_animatedIcons.Count * 2;
				}

				if (ringTransform != null)
				{
					ringTransform.GetComponent<UIWidget>().depth = m_animatedIcons.Count * 2 + 1;
				}
			}
		}

		/// <summary>
		/// Destroys the icon's objects as well as dropping it from the per-frame update list.
		/// </summary>
		public void RemoveAnimatedIcon(AnimatedIcon icon)
		{
			icon.Destroy();
			m_animatedIcons.Remove(icon);
		}

		/// <summary>
		/// The order matters. Pending highlights and the options panel are settled before icons are
		/// refreshed, and icon refresh runs before neighbour bonus icons are placed for the
		/// selection. The hasBlockingPendingOrder argument is not read; icons check the realm state
		/// directly.
		/// </summary>
		public void FrameStepUpdate(float deltaTime, bool hasBlockingPendingOrder)
		{
			AspectSizeAdjustment();
			ShowOrderedPopupPanels();
			GamePanelManager.FrameStepUpdate(deltaTime);
			UpdateTutorialComponents();

			SetSelectionOptionsPanel(m_clientRealmState.SelectedCell);
			SelectionHighlight.FrameStepUpdate(m_terrainChangeBlockingCells, m_terrainChangeBlockedLowering);
			
			UpdateCellIcons();
			UpdateQuestInfoPanel();

			if (m_constructionPanelUnlockAnimator != null)
			{
				m_constructionPanelUnlockAnimator.FrameStepUpdate();
			}

			EnableInfoHeightLevels(GamePanelManager.IsPanelVisible(GamePanelType.ConstructionOptionsPanel) && GamePanelManager.ConstructionOptionsPanel.ShowCellHeights);
			if (ClientRealmState.SelectedCell != null && !GamePanelManager.ConstructionPopupPanel.Active)
			{
				ShowNeighbourBonusIcons(ClientRealmState.SelectedCell);
			}
		}

		/// <summary>
		/// Children are brightened before the object itself, and a null object is ignored. A level
		/// of 0 restores normal brightness.
		/// </summary>
		public void BrightenSpritesRecursive(GameObject go, float level)
		{
			if (go != null)
			{
				foreach (Transform child in go.transform)
				{
					BrightenSpritesRecursive(child.gameObject, level);
				}
				BrightenSprite(go, level);
			}
		}

		/// <summary>
		/// Scales the whole game UI by aspect/1.7 below the minimum ratio. A 1.5 screen gets a
		/// scale of about 0.88, and wider screens are reset to 1.
		/// </summary>
		private void AspectSizeAdjustment()
		{
			if (m_goGameUI != null) 
			{
				// Camera aspect < 1.7 for iPhone 5 & up

				var aspect = (float)Screen.width / (float)Screen.height;
				if (aspect < MinAspect)
				{
					var scale = aspect / MinAspect;
					m_goGameUI.transform.localScale = new Vector3(scale, scale, scale); 
				}
				else
				{
					m_goGameUI.transform.localScale = new Vector3(1, 1, 1);
				}
			}
		}

		/// <summary>
		/// Shows at most one queued popup per frame. The chain below stops at its first success, so
		/// its order is the priority order, and anything not shown stays queued for a later frame.
		/// </summary>
		private void ShowOrderedPopupPanels()
		{
			// Returns early while a modal panel is open. Two cases still get through: a pending
			// shop result, and the registration panel being open while a registration reward and a
			// non-zero reset compensation are both waiting.
			if (GamePanelManager.HasActiveModalPanel 
			    && ClientRealmState.LastShopTransactionResult == null 
			    && !(GamePanelManager.ActivePanelType == GamePanelType.RegistrationPanel
			         && ClientRealmState.ShowRegistrationGoldReward
			         && ClientRealmState.RealmResetCompensationGoldReward != 0))
				return;

			bool showedPopup = true;
			if (!TryShowPostBattlePanel()
				&& !TryShowRegistrationGoldReward()
			    && !TryShowRealmResetCompensationGoldReward()
				&& !TryShowShopTransactionResult()
				&& !TryShowEndOfDecade()
				&& !TryShowGiftResult()
				&& !TryShowUnlockedGatedContent()
				&& !TryShowQuestReports()
				&& !TryShowCompletedMasters()
				&& !TryShowKingsPathOptions()
				&& !TryShowRaiderInvaderEvent()
				&& !TryShowRegistrationPanel()
				)
			{
				showedPopup = false;
			}

			if (!showedPopup)
				return;

			// A popup that opened clears the map selection, so the options panel for the previous
			// cell is dropped.
			ClientRealmState.ClearSelection();
		}

		/// <summary>
		/// Battle results are not shown during the tutorial. The results are not cleared here.
		/// </summary>
		private bool TryShowPostBattlePanel()
		{
			return !ClientRealmState.TutorialActive 
				&& ClientRealmState.BattleResults != null 
				&& GamePanelManager.TryShowPostBattlePanel(ClientRealmState.BattleResults);
		}

		/// <summary>
		/// The registration request is consumed only when the panel actually opens.
		/// </summary>
		private bool TryShowRegistrationPanel()
		{
			if (ClientRealmState.ShowRegistration && GamePanelManager.TryShowRegistrationPanel())
			{
				ClientRealmState.ShowRegistration = false;
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// An already open decade end panel is hidden before being asked to show again.
		/// </summary>
		private bool TryShowEndOfDecade()
		{
			if (ClientRealmState.TutorialActive)
				return false;

			if (ClientRealmState.HeroesCategoriesDetails != null && ClientRealmState.HeroesCategoriesDetails.DecadeEnded)
			{
				if (GamePanelManager.ActivePanelType == GamePanelType.DecadeEndPanel)
					GamePanelManager.HideCurrentPanel();
				return GamePanelManager.TryShowDecadeEndPanel();
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Waits while gated content unlocks are pending, so their celebrations come first. Realm
		/// quest reports are tried before battle quest reports.
		/// </summary>
		private bool TryShowQuestReports()
		{
			if (ClientRealmState.HasPendingUnlockedContent)
				return false;
			return (ClientRealmState.RealmQuests != null && ClientRealmState.RealmQuests.TryShowQuestReports()
			        || ClientRealmState.BattleQuests != null && ClientRealmState.BattleQuests.TryShowQuestReports());
		}

		/// <summary>
		/// Raider and invader events are shown oldest first, and an event is removed only after its
		/// panel opens.
		/// </summary>
		private bool TryShowRaiderInvaderEvent()
		{
			if (ClientRealmState.RaiderInvaderEvents.Count > 0 && GamePanelManager.TryShowRaidersInvadersPanel(ClientRealmState.RaiderInvaderEvents[0]))
			{
				ClientRealmState.RaiderInvaderEvents.RemoveAt(0);
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Waits for any pending master completion panels first.
		/// </summary>
		private bool TryShowKingsPathOptions()
		{
			if (ClientRealmState.LastCompletedMasters.Count > 0) // Only advance Kings Path if no master is showing
				return false;

			// Requires the advanced flag and a stage not shown before. Both the flag and the stage
			// record change only when the panel opens.
			if (ClientRealmState.RealmQuests.KingsPathAdvanced
			    && !m_displayedKingsPathCoices.Contains(ClientRealmState.RealmQuests.KingsPathStage)
			    && GamePanelManager.TryShowKingsPathPanel(ClientRealmState.RealmQuests.KingsPathStage))
			{
				ClientRealmState.RealmQuests.KingsPathAdvanced = false;
				m_displayedKingsPathCoices.Add (ClientRealmState.RealmQuests.KingsPathStage);
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Runs once per frame from FrameStepUpdate, after the options panel for the selection has
		/// been chosen.
		/// </summary>
		private void UpdateCellIcons()
		{
			// The index advances only when the icon is kept, because removing an item shifts the
			// next one into the same slot.
			for (int i = 0; i < m_animatedIcons.Count;)
			{
				AnimatedIcon icon = m_animatedIcons[i];
				if (icon.Update())
				{
					m_animatedIcons.Remove(icon);
				}
				else
				{
					i++;
				}
			}

			// Action icons for these work types are shown disabled while a blocking order is
			// pending. Every icon then gets its own Update.
			foreach (var iconList in m_gridCellIconLists)
			{
				List<GridCellIcon> iconsToContribute = iconList.Value;

				foreach (var icon in iconsToContribute)
				{
					switch (icon.Type)
					{
					case IconType.Felling:
					case IconType.Harvesting:
					case IconType.Mining:
					case IconType.TerrainRaise:
					case IconType.TerrainLower:
					case IconType.Shearing:
					case IconType.Skinning:
					case IconType.Butchering:
					case IconType.Trading:
					case IconType.AddTree:
						icon.ShowEnabled (!ClientRealmState.HasBlockingPendingOrder);
						break;
					}

					icon.Update();
				}
			}

			// Does nothing unless Dirty was set since the last pass.
			ShowStructureIconsAndRegionNamePlates();
		}

		/// <summary>
		/// Shows the first completed master in the list and removes it only once its panel opens.
		/// </summary>
		bool TryShowCompletedMasters()
		{
			if (ClientRealmState.LastCompletedMasters.Count > 0)
			{
				var lastCompletedMaster = ClientRealmState.LastCompletedMasters.First();
				if (GamePanelManager.TryShowMastersCompletePanel(lastCompletedMaster))
				{
					ClientRealmState.LastCompletedMasters.Remove(lastCompletedMaster);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Adding an already highlighted sprite keeps its original recursive setting. Removing
		/// resets the brightness that the same setting was pulsing.
		/// </summary>
		private void HighlightSprite(GameObject sprite, bool highlight, bool recursive = true)
		{
			if (!highlight)
			{
				if (m_highlightedSprites.ContainsKey(sprite))
				{
					HighlightDetails details = m_highlightedSprites[sprite];
					if (details.Recursive)
					{
						BrightenSpritesRecursive(sprite, 0);
					}
					else
					{
						BrightenSprite(sprite, 0);
					}

					m_highlightedSprites.Remove(sprite);
				}
			}
			else if (!m_highlightedSprites.ContainsKey(sprite))
			{
				m_highlightedSprites.Add(sprite, new HighlightDetails(true, recursive));
			}
		}

		/// <summary>
		/// Walks every path segment but the last from the UI root, stopping at the first one not
		/// found. For example, "ConstructionOptions/Farm" first finds ConstructionOptions under the
		/// root and then looks for Farm.
		/// </summary>
		private Transform FindTransformInHierachicalPosition(string path, out Transform parent, out string buttonName)
		{
			string[] pathElements = path.Split('/');
			buttonName = pathElements[pathElements.Length - 1];

			// A single-segment path skips the loop, so the button is searched for directly under
			// the UI root.
			parent = ClientComponent.UIRoot;
			if (pathElements[0] != null)
			{
				for (int i = 0; i < pathElements.Length - 1; i++)
				{
					parent = parent.FindIncludingInactive(pathElements[i]);
					if (parent == null) 
					{
						break;
					}
				}
			}

			if (parent == null)
			{
				return null;
			}
			else
			{
				var parentName = pathElements.Length > 1
					? pathElements[pathElements.Length - 2]
					: null;

				// Under a parent whose name ends in "Options", or at the root, the button may be
				// under a single-letter prefix. The plain name is tried first, then "A_Farm"
				// through "Y_Farm" in order, and the first match wins.
				bool findWithPrefix = pathElements.Length == 1
					|| pathElements.Length > 1 && parentName.EndsWith("Options");

				if (findWithPrefix)
				{
					Transform child = parent.FindIncludingInactive(buttonName);
					if (child != null)
					{
						return child;
					}

					// check for Sub Menus with prefixes
					for (char c = 'A'; c < 'Z'; c++)
					{
						var buttonNameWithPrefix = c + "_" + buttonName;
						child = parent.FindIncludingInactive(buttonNameWithPrefix);
						if (child != null)
						{
							return child;
						}
					}
				}

				// Plain lookup for other parents, and the final fallback when no prefixed name
				// matched.
				return parent.FindIncludingInactive(buttonName);
			}
		}

		/// <summary>
		/// Wraps the compensation amount in a one-element gold gift so it uses the gift celebration
		/// panel. The amount is zeroed only when the panel opens.
		/// </summary>
		private bool TryShowRealmResetCompensationGoldReward ()
		{
			if (ClientRealmState.RealmResetCompensationGoldReward > 0)
			{
				int rewardAmount = ClientRealmState.RealmResetCompensationGoldReward;
				var resetCompensationGift = new Gift {
					GifterName = CelebrationType.RealmResetCompensationGift.ToString (),
					GifterValue = rewardAmount,
					Elements = new[] { 
						new Gift.GiftElement {
							Type = GiftElementType.Gold, 
							Value = rewardAmount
						}
					}
				};

				if (GamePanelManager.TryShowGiftCelebrationPanel (resetCompensationGift)) 
				{
					ClientRealmState.RealmResetCompensationGoldReward = 0;
					return true;
				}
			}

			return false;
		}

        /// <summary>
        /// The reward amount is read from the battle settings entry for registration rankings. When
        /// that amount is zero, nothing is shown and the flag stays set.
        /// </summary>
        bool TryShowRegistrationGoldReward ()
        {
            if (ClientRealmState.ShowRegistrationGoldReward)
            {
				var goldReward = ClientRealmState.BattleSystemSettings.GoldAwardedToPlayers[(int)RankingsType.Registration];
				if (goldReward > 0)
				{
					var registrationGift = new Gift
					{
						GifterName = CelebrationType.RegistrationGift.ToString(),
						GifterValue = goldReward,
						Elements = new[]{ 
							new Gift.GiftElement
							{
								Type = GiftElementType.Gold, 
								Value = goldReward
							}
						}
					};

					if (GamePanelManager.TryShowGiftCelebrationPanel(registrationGift))
					{
						ClientRealmState.ShowRegistrationGoldReward = false;
						return true;
					}
				}
            }

            return false;
        }

		/// <summary>
		/// The gift result is consumed only when its celebration panel opens.
		/// </summary>
		bool TryShowGiftResult ()
		{
			var giftResult = ClientRealmState.LastGiftResult;
			if (giftResult != null &&  GamePanelManager.TryShowGiftCelebrationPanel (giftResult))
			{
				ClientRealmState.LastGiftResult = null;
				return true;
			}

			return false;
		}

        /// <summary>
        /// A result is cleared only after its dialog opens. Success opens a celebration; failure
        /// opens a warning whose extra message comes from parsing the server text as a localized
        /// string ID.
        /// </summary>
        bool TryShowShopTransactionResult()
        {
			var transactionResult = ClientRealmState.LastShopTransactionResult;

			if (transactionResult != null)
			{
                // An open stats tab of the finance panel group is closed first, so the result
                // dialog can take its place.
                if (GamePanelManager.CurrentFinancePanelGroupTab == FinancesPanelGroupTabType.Stats)
                    GamePanelManager.HideCurrentPanel(); //This won't be controlled by the server, so auto hide this

				// The "success" dialog is different to the "fail" dialog
				if (transactionResult.Succeeded)
				{
					if (GamePanelManager.TryShowTransactionCelebrationPanel(transactionResult))
					{
						ClientRealmState.LastShopTransactionResult = null;
						return true;
					}
				}
				else if (GamePanelManager.TryShowWarningPanel(LocalizedStringID.Shop_Message_TransactionFailed, null, OnShopTransactionFailMessageCancel, System.Enum.TryParse(transactionResult.Message, out LocalizedStringID serverMessage) ? serverMessage : LocalizedStringID.None))
				{
					// Text that does not parse as an enum name falls back to
					// LocalizedStringID.None.
					ClientRealmState.LastShopTransactionResult = null;
					return true;
				}
			}

            return false;
        }

        /// <summary>
        /// Cancel on the failure warning only hides it; the result was already cleared when the
        /// warning opened.
        /// </summary>
        void OnShopTransactionFailMessageCancel (GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
        }

        /// <summary>
        /// Handles the first unlocked content type. Some types have no celebration and are
        /// acknowledged straight away, and the loop moves to the next one while content is still
        /// pending. The first type that has a celebration gets its panel opened.
        /// </summary>
        bool TryShowUnlockedGatedContent()
        {
            if (m_clientRealmState.HasPendingUnlockedContent)
            {
				// We uniquely handle a few types first
				// because they don't have celebrations.

				GatedContentType contentType = GatedContentType.Count;

				// GatedContentType.Count is used as a marker meaning no type needs a celebration
				// yet, and it keeps the loop going.
				do
				{
					contentType = m_clientRealmState.GatedContent.LastUnlocked.First();

					// Renown types are checked through GatedContentTypeInfo rather than listed one
					// by one.
					if (contentType == GatedContentType.FellAll ||
						contentType == GatedContentType.HarvestAll ||
						contentType == GatedContentType.RateUs ||
						GatedContentTypeInfo.IsRenown(contentType))
					{
						// FellAll has no UI component. So just ack accepted
						if (contentType == GatedContentType.RateUs)
						{
                            // try to show the panel, if it succeeds off it goes, if not, nothing lost
                            if (GamePanelManager.TryShowRateUsPanel(false))
                            {
							    ClientRealmState.IssueUnlockRewardsAcceptedOrder(contentType);
                                return true;
                            }
                            else
                                return false;
						}
						else
						{
							ClientRealmState.IssueUnlockRewardsAcceptedOrder(contentType);
						}

						// Resetting to the marker means that, if nothing else is pending, the
						// check after the loop finds no celebration to open.
						contentType = GatedContentType.Count;
					}

				} while (m_clientRealmState.HasPendingUnlockedContent == true && contentType == GatedContentType.Count);

				if (contentType != GatedContentType.Count)
				{
					// The content type that unlocks the first master uses the Masters celebration
					// instead of its own.
					if (contentType == m_clientRealmState.ClientGatedContent.FirstMasterUnlock)
					{
						contentType = GatedContentType.Masters;
					}

					return GamePanelManager.TryShowCelebrationPanel(contentType);
				}
            }

            return false;
        }

		/// <summary>
		/// Shows the quest info panel when there is any objective, no big panel is active, and
		/// either the tutorial is running or panels can be dismissed. Otherwise it hides the panel
		/// if it is visible.
		/// </summary>
		private void UpdateQuestInfoPanel()
		{
			var hasObjectives = ClientRealmState.ActiveMasterObjective != null 
				|| ClientRealmState.ActiveRealmQuests.Count > 0 
			    || ClientRealmState.ActiveBattleQuest != null;
			if (hasObjectives
				&&
				(GamePanelManager.ActivePanel == null || !GamePanelInfo.IsBigPanel(GamePanelManager.ActivePanel.PanelType))
				&& (ClientRealmState.TutorialActive || GamePanelManager.CanDismissPanel))
			{
				if (!GamePanelManager.IsPanelVisible(GamePanelType.QuestsInfoPanel) && !GamePanelManager.QuestsInfoPanel.IsBeingShown)
					GamePanelManager.QuestsInfoPanel.Show(false);
			}
			else if (GamePanelManager.IsPanelVisible(GamePanelType.QuestsInfoPanel))
			{
				GamePanelManager.QuestsInfoPanel.Hide(false);
			}
		}

		/// <summary>
		/// An enemy tower not connected to the castle only gets a message. If the tower panel is
		/// already open it is hidden when the cell is inactive, and when panels can be dismissed an
		/// active tower opens its panel while a flooded one gets a message.
		/// </summary>
		private void HandleEnemyTowerSelection(GridCell cell)
		{			
			if (!cell.IsPathOrEnemyTowerConnectedToCastle)
			{
				m_clientRealmState.ShowMessage(LocalizedStringID.EnemyTower_Condition_BuildRoad);
			}
			else
			{
				if (GamePanelManager.ActivePanelType == GamePanelType.EnemyTowerPanel)
				{
					if (!cell.Active)
					{
						GamePanelManager.HideCurrentPanel();
					}
				}
				else if (GamePanelManager.CanDismissPanel)
				{
					if (cell.Active)
					{
						if (GamePanelManager.CanDismissPanel)
						{
							GamePanelManager.TryShowEnemyTowerPanel(cell, m_clientRealmState.HexGrid.RegionGrid.ProgressIndex);
						}
					}
					else if (cell.IsFlooded)
					{
						m_clientRealmState.ShowMessage(LocalizedStringID.EnemyTower_Message_Flooded);
					}
				}
			}
		}

		/// <summary>
		/// Pending highlights are promoted before the pulse update, so a highlight applied this
		/// frame is brightened in the same frame.
		/// </summary>
		private void UpdateTutorialComponents()
		{
			ProcessPendingHighlights();
			UpdateHighlightedItems();

			GamePanelManager.UpdateAdvisorPanel();
		}

        /// <summary>
        /// Returns a brightness from 0 to 1 for a time measured from the tutorial wait start,
        /// despite the parameter name. The cycle repeats every 1.7 seconds. During the first 1.2
        /// seconds it gives three 0.4 second sine pulses, then stays at 0 for the rest of the
        /// cycle.
        /// </summary>
        private float TutorialBrighteningLevel(float deltaTime)
        {
            const float onTime = 1.2f;
            const float speed = 0.4f; // each 2 flashes and a 0.4sec brightening/darkening pause

            float level = 0;
            // For example, an elapsed time of 2.0 gives 0.3 into the cycle. That becomes 0.75 of a
            // pulse and a level of sin(0.75π), about 0.71. An elapsed time of 1.5 falls in the
            // dark part and gives 0.
            float toggleTime = (deltaTime % 1.7f); // allow for the on hold time
            if (toggleTime > 0 && toggleTime < onTime)
            {
                toggleTime = (toggleTime % speed) / speed;
                level = Mathf.Sin(Mathf.PI * toggleTime);
            }

            // done every frame because multiple panels can be lit. 
            // e.g. quest panel this frame, construction panel next frame etc.
            return level;
        }

		/// <summary>
		/// Called every frame, so brightness follows the pulse continuously. Widgets flagged
		/// Highlight use the tutorial pulse, others a one-second sine wave, and pickup sprites
		/// always use the tutorial pulse.
		/// </summary>
		private void UpdateHighlightedItems()
		{
			foreach (var widget in HighlightedWidgets)
			{
				GameObject go = widget.Key;
				HighlightDetails details = widget.Value;
				if (details.Recursive)
				{
					BrightenSpritesRecursive(go, details.Highlight ? TutorialBrighteningLevel(Time.time - ClientRealmTutorial.WaitTimeStart) : Mathf.Sin(Mathf.PI * ((Time.time - ClientRealmTutorial.WaitTimeStart) % 1.0f)));
				}
				else
				{
					BrightenSprite(go, details.Highlight ? TutorialBrighteningLevel(Time.time - ClientRealmTutorial.WaitTimeStart) : Mathf.Sin(Mathf.PI * ((Time.time - ClientRealmTutorial.WaitTimeStart) % 1.0f)));
				}
			}

			foreach (var sprite in m_highlightedSprites)
			{
				GameObject go = sprite.Key;
				HighlightDetails details = sprite.Value;
				if (details.Recursive)
				{
					BrightenSpritesRecursive(go, TutorialBrighteningLevel(Time.time - ClientRealmTutorial.WaitTimeStart));
				}
				else
				{
					BrightenSprite(go, TutorialBrighteningLevel(Time.time - ClientRealmTutorial.WaitTimeStart));
				}
			}
		}

		/// <summary>
		/// Objects without a UIWidget are skipped. Overbright 0 is normal brightness.
		/// </summary>
		private void BrightenSprite(GameObject go, float level)
		{
            UIWidget widget = go.GetComponent<UIWidget>();
			if (widget != null)
            {
                widget.overbright = level;
		}
		}

		/// <summary>
		/// Retries every kind of pending highlight once per frame. Button paths, cell icon types,
		/// the pickup cell and inactive widgets each stay queued until they succeed.
		/// </summary>
		private void ProcessPendingHighlights()
		{
            // Only one queued button path is tried per frame. Once tried successfully it is
            // removed, so the next path is handled on a following frame.
            if (m_pendingButtonPathHighlights.Count > 0)
            {
                // the pending buttons need to happen in the order they were created.
                var firstButtonPath = m_pendingButtonPathHighlights.Keys.First();
                if (TryHighlightButton(firstButtonPath, m_pendingButtonPathHighlights[firstButtonPath]))
                    m_pendingButtonPathHighlights.Remove(firstButtonPath);
            }

			// Successful cell requests are gathered first and removed afterwards, because the map
			// cannot be changed while it is being enumerated.
			List<GridCell> completedIconHighlights = new List<GridCell>();
			foreach (KeyValuePair<GridCell, string> highLight in m_pendingCellIconHighlights)
			{
				if (TryHighlightCellIconsOfType(highLight.Key, highLight.Value, true))
					completedIconHighlights.Add(highLight.Key);
			}

			foreach (GridCell cell in completedIconHighlights)
			{
				m_pendingCellIconHighlights.Remove(cell);
			}

			if (m_pendingPickupHighlightCell != null)
			{
				if (m_gridCellIconLists.ContainsKey(m_pendingPickupHighlightCell) && m_gridCellIconLists[m_pendingPickupHighlightCell].Count > 0)
				{
					HighlightPickup(m_pendingPickupHighlightCell, true);
					m_pendingPickupHighlightCell = null;
				}
			}

			// Iterates over a copy so that entries can be removed from the pending map inside the
			// loop.
			Dictionary<GameObject, HighlightDetails> newHighlights = new Dictionary<GameObject, HighlightDetails>(m_pendingWidgetHighlights);
			foreach (var item in newHighlights.Keys)
			{
				if (item.activeInHierarchy)
				{
					
					// While the tutorial is enabled, a highlighted button is force-enabled so the
					// player can press it.
					if (m_clientRealmState.ClientRealmTutorial != null && m_clientRealmState.ClientRealmTutorial.Enabled)
					{
						var uiButton = item.GetComponent<UIButton>();
						if (uiButton != null)
						{
							uiButton.isEnabled = true;
						}
					}
					// A widget that is already live keeps its existing details, and the pending
					// request is dropped.
					m_pendingWidgetHighlights.Remove(item);
					if (!HighlightedWidgets.ContainsKey(item))
					{
						HighlightedWidgets.Add(item, newHighlights[item]);
					}
				}
			}
		}

		/// <summary>
		/// Updates only the info panel and selection highlight for a reselected item. Unlike
		/// ChangeSelectionActual it does not handle towers, take pickups or change the options
		/// panel.
		/// </summary>
		public void OnItemReselected(SelectionItem selectionItem)
		{
			var cell = selectionItem != null ? selectionItem.Cell : null;
			if (cell != null)
			{
				// alert any cell panel to its new site.
				GamePanelManager.CellInfoPanel.Setup(selectionItem);
				SelectionHighlight.Show(selectionItem);
			}
			else
			{
				GamePanelManager.CellInfoPanel.Hide();
				SelectionHighlight.Hide();
			}
		}

		/// <summary>
		/// Refused while the active panel cannot be dismissed, while the options panel forbids
		/// changes, or once after DismissNextFingerUp was set. In that last case the flag is
		/// consumed so the following touch goes through.
		/// </summary>
		public bool TryChangeSelection (SelectionItem selectionItem)
		{
			if (!GamePanelManager.CanDismissPanel)
			{
				return false;
			}

			if (GamePanelManager.ActiveOptionsPanel != null && !GamePanelManager.ActiveOptionsPanel.ChangeSelectionAllowed)
			{
				return false;
			}
			if (m_clientRealmState.DismissNextFingerUp)
			{
				m_clientRealmState.DismissNextFingerUp = false;
				return false;
			}

			ChangeSelectionActual(selectionItem);
			return true;
		}

		/// <summary>
		/// Applies a new selection without the checks in TryChangeSelection. A null item, or one
		/// without a cell, hides the info panel and highlight.
		/// </summary>
		public void ChangeSelectionActual(SelectionItem selectionItem)
		{
			var cell = selectionItem != null ? selectionItem.Cell : null;
			if (cell != null)
			{
				// alert any cell panel to its new site.
				GamePanelManager.CellInfoPanel.Setup(selectionItem);
				SelectionHighlight.Show(selectionItem);

				if (cell.IsCompleteEnemyTower)
				{
					HandleEnemyTowerSelection(cell);
				}
				else if (cell.IsInvaderCamp || cell.IsRaiderCamp)
				{
					GamePanelManager.TryShowEnemyInvaderPanel(cell);
				}

				// Selecting a cell also asks the realm to collect any resource pickups on it.
				ClientRealmState.TryTakeResourcePickups(cell);
			}
			else
			{
				GamePanelManager.CellInfoPanel.Hide();
				SelectionHighlight.Hide();
			}

			// With a null cell this clears the neighbour icons; otherwise it shows the bonus
			// neighbours of the new cell.
			ShowNeighbourBonusIcons(cell); // hide contributing neighbours icons.
			SetSelectionOptionsPanel(cell);
		}

		/// <summary>
		/// Shows icons on the neighbours that give a bonus to cell for changeType, which defaults
		/// to the cell's own type. A null cell with no type, show set to false, or no bonus clears
		/// all icons. Icons are rebuilt only when the set of contributing neighbours differs,
		/// because this runs every frame.
		/// </summary>
		public void ShowNeighbourBonusIcons(ClientGridCell cell, GridCellType changeType = GridCellType.None, bool show = true)
		{
			if (cell == null && changeType == GridCellType.None)
				ClearNeighbourBonusIcons();
			else
			{
				if (cell != null && changeType == GridCellType.None)
					changeType = cell.CellType;
				
				NeighbousBonusDetails bonus = new NeighbousBonusDetails(cell, changeType);
				if (show && bonus.BonusType != NeighboursBonusType.None)
				{
					// only hide/show icons that have changed, or the number of icons has changed.
					bool changed = false;
					// Example: existing icons on A and B with contributors A only. A is removed
					// from the copy, B is left over, so everything is rebuilt with just A. A
					// contributor not in the copy stops the scan early, since one difference is
					// enough.
					HashSet<ClientGridCell> oldNeighbours = new HashSet<ClientGridCell>(m_neighbourBonusIcons.Keys);

					foreach (var neighbour in bonus.ContributingNeighbours)
					{
						if (oldNeighbours.Contains((ClientGridCell)neighbour))
							oldNeighbours.Remove((ClientGridCell)neighbour);
						else
						{
							changed = true;  // this is a new icon
							break;
						}
					}
                    changed = changed || oldNeighbours.Count > 0; // there are icons to remove

					if (changed)
					{
					    ClearNeighbourBonusIcons();
						foreach (var neighbour in bonus.ContributingNeighbours)
						{
							m_neighbourBonusIcons.Add((ClientGridCell)neighbour, ShowCellBonusIcon((ClientGridCell)neighbour, IconType.NeighbourBonus, false));
						}
					}
				}
				else
				{
					// Also reached when show is false, so callers can clear icons while naming a
					// cell and type.
					ClearNeighbourBonusIcons();
				}
			}
		}

		/// <summary>
		/// Removes each icon by its bonus type ID, then forgets them all.
		/// </summary>
		public void ClearNeighbourBonusIcons()
		{
			foreach (var kvp in m_neighbourBonusIcons)
			{
				TryRemoveGridCellIcon(kvp.Key, IconType.NeighbourBonus);
			}

			m_neighbourBonusIcons.Clear();
		}

		/// <summary>
		/// True only when an options panel is active and shows an action icon on this cell.
		/// </summary>
		public bool CellHasOptionsIcon(GridCell cell)
		{
			var optionsPanel = GamePanelManager.ActiveOptionsPanel;
			return optionsPanel != null && optionsPanel.IsShowingActionIconOnCell(cell);
		}

		/// <summary>
		/// The cell click runs first, so other selections can still be dismissed. During the
		/// tutorial the result is the tutorial's answer for the cell's first icon; otherwise it is
		/// false.
		/// </summary>
		public bool OnGridCellIconClicked(ClientGridCell cell, string typeName)
		{			
			OnGridCellClicked(cell); // If we click on a grid cell icon we can still deselect other grid cells, so call the regular function as well

			if (ClientRealmState.TutorialActive)
			{
				// Only the first icon in the cell's list is reported to the tutorial.
				var cellIcon = cell != null && m_gridCellIconLists.ContainsKey(cell) ? m_gridCellIconLists[cell].First() : null;
				if (cellIcon != null)
					return ClientRealmState.ClientRealmTutorial.OnGridCellIconClicked(cell, cellIcon.Type.ToString());
				
			}

			return false;
		}

		/// <summary>
		/// During the tutorial, a click on a cell with icons is also reported as an icon click. The
		/// result is whether the active options panel handled the click.
		/// </summary>
		public bool OnGridCellClicked(ClientGridCell cell)
		{
			if (ClientRealmState.TutorialActive)
			{
				var cellIcon = cell != null && m_gridCellIconLists.ContainsKey(cell) ? m_gridCellIconLists[cell].First() : null;
				if (cellIcon != null)
					ClientRealmState.ClientRealmTutorial.OnGridCellIconClicked(cell, cellIcon.Type.ToString());
			}
			return GamePanelManager.ActiveOptionsPanel != null && GamePanelManager.ActiveOptionsPanel.OnGridCellClicked(cell);
		}

		/// <summary>
		/// Runs every frame from FrameStepUpdate and also on selection changes. It picks the panel
		/// for the cell and swaps panels only when needed.
		/// </summary>
		private void SetSelectionOptionsPanel(ClientGridCell cell, bool forceRefresh = false)
		{
			SelectionOptionsPanel optionsPanel = null;
			if (cell != null 
				&& cell.LockType == GridCellLockingType.Unlocked 
				&& !cell.HasInvaderLock)
			{
				// Order these by how low down the scene object hierarchy they appear. Top most is most important
				if (GamePanelManager.ConstructionOptionsPanel.CanHandle((GridCell)cell))
				{
					optionsPanel = GamePanelManager.ConstructionOptionsPanel;
				}
				else if (GamePanelManager.StructureOptionsPanel.CanHandle((GridCell)cell))
				{
					optionsPanel = GamePanelManager.StructureOptionsPanel;
				}
				else if (GamePanelManager.GrazerOptionsPanel.CanHandle((GridCell)cell))
				{
					optionsPanel = GamePanelManager.GrazerOptionsPanel;
				}
			}

			// While a modal panel is open, the active options panel is hidden and no new one is
			// shown. ActiveOptionsPanel is then null, so once the modal closes the comparison
			// below differs and the panel is shown again on the next frame.
			bool isOptionsActive = GamePanelManager.ActiveOptionsPanel != null;
			bool noModalPanels = !GamePanelManager.HasActiveModalPanel;

			// Also counts as a change when the same panel type is active but set up for another
			// cell.
			bool selectionChanged = optionsPanel != GamePanelManager.ActiveOptionsPanel
				|| isOptionsActive && GamePanelManager.ActiveOptionsPanel.Cell != cell;

			if (forceRefresh || selectionChanged || isOptionsActive && !noModalPanels)
			{
				if (isOptionsActive)
				{
					// Hide the existing panel
					GamePanelManager.ActiveOptionsPanel.Hide();
					GamePanelManager.ActiveOptionsPanel = null;
					SelectionHighlight.EnableInfoHeightLevels(false);
				}

				if (optionsPanel != null && noModalPanels)
				{
					// Change the selected panel
					optionsPanel.SetupAndShow(cell);
					GamePanelManager.ActiveOptionsPanel = optionsPanel;
				}
			}
		}

		/// <summary>
		/// Built from the x and y of the icon prefab sprite's drawing dimensions, read on each
		/// access.
		/// </summary>
		public Vector2 GridCellIconDimensions
		{
			get 
			{ 
				return new Vector2(ClientRealm.RealmUISettings.GridCellIconPrefab.GetComponent<UISprite>().drawingDimensions.x, 
				                   ClientRealm.RealmUISettings.GridCellIconPrefab.GetComponent<UISprite>().drawingDimensions.y);
			}
		}

		/// <summary>
		/// Only checks the pickup and tutorial sprite map, not HighlightedWidgets.
		/// </summary>
		public bool IsIconHighlighted(GameObject iconObj)
		{
			return m_highlightedSprites.ContainsKey(iconObj);
		}

		/// <summary>
		/// Returns the first cell, in the map's enumeration order, holding an icon with this ID, or
		/// null for an empty ID or no match.
		/// </summary>
		public GridCell HighlightedIconCell(string iconID)
		{
			if (!String.IsNullOrEmpty(iconID))
			{
				foreach (var cellList in m_gridCellIconLists)
				{
					foreach (var icon in cellList.Value)
					{
						if (icon.ID == iconID)
						{
							return cellList.Key;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Turning off resets and forgets every pulsing sprite and drops any pending request for
		/// this cell, whatever the type. Turning on pulses matching icons on one cell, or on all
		/// cells when the cell is null. The result tells whether any icon matched.
		/// </summary>
		public bool TryHighlightCellIconsOfType(GridCell cell, string iconType, bool highlight)
		{
			// Highlighting "null" cell means we highlight ALL instances of icons of a certain type
			if (highlight == false)
			{
				foreach (var sprite in m_highlightedSprites)
				{
					GameObject go = sprite.Key;
					HighlightDetails details = sprite.Value;
					if (details.Recursive)
					{
						BrightenSpritesRecursive(go, 0);
					}
					else
					{
						BrightenSprite(go, 0);
					}
				}
				if (cell != null)
				{
					if (m_pendingCellIconHighlights.ContainsKey(cell))
						m_pendingCellIconHighlights.Remove(cell);
				}

				m_highlightedSprites.Clear();
				return true;
			}

			bool foundIcons = false;

			if (cell == null)
			{
				foreach (var cellList in m_gridCellIconLists)
				{
					foreach (var icon in cellList.Value)
					{
						if (icon.Type.ToString() == iconType)
						{
							HighlightSprite(icon.GameObject, true);
							foundIcons = true;
						}
					}
				}
			}
			else
			{
				var cellList = m_gridCellIconLists.ContainsKey(cell) ? m_gridCellIconLists[cell] : null;
				if (cellList != null)
				{
                    // Iterates over a copy of the cell's icon list rather than the list itself.
                    var iterCellList = new List<GridCellIcon>(cellList);
                    foreach (var icon in iterCellList)
                    {
						if (icon.Type.ToString() == iconType)
						{
                            HighlightSprite(icon.GameObject, true);
							foundIcons = true;
						}
					}
				}
			}

			// Only a named cell is queued for retry when nothing matched; a null-cell request that
			// found nothing is not retried.
			if (!foundIcons)
			{
				if (cell != null)
				{
					if (!m_pendingCellIconHighlights.ContainsKey(cell))
						m_pendingCellIconHighlights.Add(cell, iconType);
				}
			}

			return foundIcons;
		}

		/// <summary>
		/// Adds at most one plate per tower cell, using the region's icon type as its ID, and skips
		/// cells that already have it.
		/// </summary>
		void ShowRegionIconPlate (ClientGridCell towerCell, int regionIndex)
		{
			if (!m_gridCellIconLists.ContainsKey(towerCell))
			{
				m_gridCellIconLists.Add(towerCell, new List<GridCellIcon>());
			}

			// Region plate icon types are laid out in sequence starting from RegionPlateGrasswell
			// (region 2). The name key is shifted by 2, for example index 0 uses that plate and
			// "Region2_Name".
			IconType iconType = (IconType)((int)IconType.RegionPlateGrasswell + regionIndex);
			var iconID = iconType.ToString();

			var iconCellList = m_gridCellIconLists[towerCell];
			foreach (var icon in iconCellList)
			{
				if (icon.ID == iconID)
				{
					return;
				}
			}

			// The same shift of 2 applies to the name key, so regionIndex 1 reads "Region3_Name".
			var regionName = LanguageManager.GetLocalizedString("Region" + (regionIndex + 2) + "_Name");

			RegionPlateGridCellIcon icon2 = new RegionPlateGridCellIcon(ClientRealmState, m_gridCellIconsPanel, ClientRealm.RealmUISettings.RegionPlateGridCellIconPrefab, towerCell, iconID, iconType, regionName);
			iconCellList.Add (icon2);
		}

		/// <summary>
		/// Only bear, boar and wolf cells get an icon. Any other cell type is given an empty icon
		/// list and nothing else.
		/// </summary>
		void ShowHuntingPreyIcon(ClientGridCell preyCell)
		{
			if (!m_gridCellIconLists.ContainsKey(preyCell))
			{
				m_gridCellIconLists.Add(preyCell, new List<GridCellIcon>());
			}

			IconType iconType = IconType.None;
			switch (preyCell.CellType)
			{
				case GridCellType.HuntingBears: iconType = IconType.HuntingBearsLoc; break;
				case GridCellType.HuntingBoars: iconType = IconType.HuntingBoarsLoc; break;
				case GridCellType.HuntingWolves: iconType = IconType.HuntingWolvesLoc; break;
				default: break;
			}

			if (iconType != IconType.None)
			{
				var iconID = iconType.ToString();

				var iconCellList = m_gridCellIconLists[preyCell];
				foreach (var icon in iconCellList)
				{
					if (icon.ID == iconID)
					{
						return;
					}
				}

				HuntingPreyGridCellIcon icon2 = new HuntingPreyGridCellIcon(ClientRealmState, m_gridCellIconsPanel, ClientRealm.RealmUISettings.GridCellIconPrefab, preyCell, iconID, iconType);
				iconCellList.Add (icon2);
			}
		}

		/// <summary>
		/// Action icons use the sprite name as their ID, a circular frame and input enabled.
		/// </summary>
		public GridCellIcon ShowCellActionIcon(ClientGridCell cell, IconType iconType)
		{
			return ShowGridCellIcon(cell, Vector3.zero, IconTypeInfo.GetIconSpriteName(iconType), iconType, Color.white, Vector3.one, true, 0, true, false);
		}

		/// <summary>
		/// Bonus icons share the sprite-name ID scheme, so a second request for the same cell
		/// updates the existing icon.
		/// </summary>
		public GridCellIcon ShowCellBonusIcon(ClientGridCell cell, IconType iconType, bool circularFrame)
		{
			return ShowGridCellIcon(cell, Vector3.zero, IconTypeInfo.GetIconSpriteName(iconType), iconType, Color.white, Vector3.one, circularFrame, 0, false, false);
		}

		/// <summary>
		/// Reuses the cell's icon with the same ID, updating position, colour, scale, angle and
		/// frame, or creates and stores a new one. The sprite is not changed on reuse. Input is
		/// enabled to match interactive. Last, visibility is recomputed for the whole cell.
		/// </summary>
		public GridCellIcon ShowGridCellIcon(ClientGridCell cell, Vector2 offset, string id, IconType sprite, Color colour, Vector3 scale, bool circularFrame = true, float angle = 0, bool interactive = false, bool handlePress = true)
		{
			var icon = GetCellActionIcon(cell, id);
			if (icon != null)
			{
				icon.Offset = offset;
				icon.Colour = colour;
				icon.Scale = scale;
				icon.Angle = angle;
				icon.ShowCircleFrame = circularFrame;
			}
			else
			{
				icon = new GridCellIcon(ClientRealmState, m_gridCellIconsPanel, ClientRealm.RealmUISettings.GridCellIconPrefab, cell, offset, id, sprite, colour, scale, circularFrame, angle, interactive);
				AddCellIcon(cell, icon);
			}

            // Colliders and click handling follow interactive, so display-only icons do not catch
            // touches meant for the grid.
            var buttonClick = icon.GameObject.GetComponent<UIButtonClick>();
			if (buttonClick != null)
            {
                buttonClick.enabled = interactive;
                buttonClick.HandlePress = handlePress;
            }

            var collider = icon.GameObject.GetComponent<BoxCollider>();
			if (collider != null)
            {
                collider.enabled = interactive;
            }

			// If any icon on the cell has an exclusive type, only icons of that type stay active.
			// Otherwise every icon on the cell is activated, which also undoes
			// HideGridCellIconsExcept.
			IconType exclusiveIconType = GetExclusiveCellIconType(cell);
			var cellIconList = m_gridCellIconLists[cell];
			foreach (var ico in cellIconList)
			{
				bool show = exclusiveIconType == IconType.None || ico.Type == exclusiveIconType;
				NGUITools.SetActive(ico.GameObject, show);
			}

			return icon;
		}

        /// <summary>
        /// Returns the removed icon, or null if the cell has no icon with that ID. A highlighted
        /// icon clears all pickup highlights first, and wasHighlighted reports it.
        /// </summary>
        public GridCellIcon TryRemoveGridCellIcon(ClientGridCell cell, string id, out bool wasHighlighted)
        {
            wasHighlighted = false;
            GridCellIcon icon = GetCellActionIcon(cell, id);
            if (icon == null)
            {
                return null;
            }

			if (m_highlightedSprites.ContainsKey(icon.GameObject))
			{
				HighlightPickup(cell, false);
				wasHighlighted = true;
			}

            icon.Destroy();
            
            List<GridCellIcon> iconsInCell = m_gridCellIconLists[cell];
			// The exclusive type is read before the icon leaves the list. If the removed icon was
			// the exclusive one, the remaining icons are made visible again.
			IconType exclusiveIconType = GetExclusiveCellIconType(cell);
            iconsInCell.Remove(icon);

			if (icon.Type == exclusiveIconType)
			{
				foreach (var ico in iconsInCell)
				{
					NGUITools.SetActive(ico.GameObject, true);
				}
			}

            return icon;
        }

        /// <summary>
        /// Hides every other icon on the cell. This lasts only until the next ShowGridCellIcon on
        /// that cell recomputes visibility.
        /// </summary>
        private void HideGridCellIconsExcept(GridCell cell, string id)
        {
            if (m_gridCellIconLists.ContainsKey(cell))
            {
				List<GridCellIcon> iconsInCell = m_gridCellIconLists[cell];
				foreach (var icon in iconsInCell)
				{
					if (icon.ID != id)
					{
						NGUITools.SetActive(icon.GameObject, false);
					}
            }
        }
        }
        
		/// <summary>
		/// Removes by the icon type's sprite name, which matches the ID that ShowCellActionIcon and
		/// ShowCellBonusIcon assign.
		/// </summary>
		public GridCellIcon TryRemoveGridCellIcon(ClientGridCell cell, IconType iconType)
        {
			bool highlighted;
			return TryRemoveGridCellIcon(cell, IconTypeInfo.GetIconSpriteName(iconType), out highlighted);
        }

		public GridCellIcon TryRemoveGridCellIcon(ClientGridCell cell, string id)
		{
			bool highlighted;
			return TryRemoveGridCellIcon(cell, id, out highlighted);
		}

		/// <summary>
		/// Hides height levels when the construction options panel closes, but only if
		/// HeightLevelsVisiblePanel is set.
		/// </summary>
		public void OnPanelHidden(GamePanel panel)
		{
			if (ClientRealm.RealmUISettings.HeightLevelsVisiblePanel && panel.PanelType == GamePanelType.ConstructionOptionsPanel)
			{
				SelectionHighlight.EnableInfoHeightLevels(false);
			}
		}

		/// <summary>
		/// FrameStepUpdate also sets height levels every frame from panel visibility and
		/// ShowCellHeights, so this call takes effect only until that next update.
		/// </summary>
		public void OnPanelShowing(GamePanel panel)
		{
			//Don't show height levels if it is the bad construction tab, or is loaded into the construction options panel when it isn't visible
			if (!ClientRealm.RealmUISettings.HeightLevelsVisiblePanel && panel.PanelType == GamePanelType.ConstructionOptionsPanel 
				&& GamePanelManager.ConstructionOptionsPanel.GetActiveTabName().Contains("ConstructionTab"))
			{
				SelectionHighlight.EnableInfoHeightLevels(true);
			}
		}

		/// <summary>
		/// Returns the active options panel to its main state; nothing happens without one.
		/// </summary>
		public void ResetOptionsPanel()
		{
			if (GamePanelManager.ActiveOptionsPanel != null)
			{
				GamePanelManager.ActiveOptionsPanel.SetState(PanelState.Main);
			}
		}

		/// <summary>
		/// Passes the flag to the selection highlight when one exists.
		/// </summary>
		public void EnableInfoHeightLevels(bool enable)
		{
			if (SelectionHighlight != null)
			{
				SelectionHighlight.EnableInfoHeightLevels(enable);
			}
		}

		/// <summary>
		/// Pans the camera to the tutorial focus cell, when the camera can be controlled and the
		/// focus is a client cell.
		/// </summary>
		public void OnAdvicePanelFocus()
		{
			if (m_clientRealmState.CameraControllable)
			{
				var advisorCell = m_clientRealmState.TutorialFocusCell as ClientGridCell;
				if (advisorCell != null)
				{
					m_clientRealmState.TryPanCamera(advisorCell.Position);
				}
			}
		}

		private ClientRealmState ClientRealmState { get { return m_clientRealmState; } }

		/// <summary>
		/// An empty or null ID returns the cell's first icon. The result is null for a cell without
		/// icons or without a match.
		/// </summary>
		public GridCellIcon GetCellActionIcon(GridCell cell, string iconID = "")
		{
			if (m_gridCellIconLists.ContainsKey(cell))
			{
				foreach (var icon in m_gridCellIconLists[cell])
				{
					if (String.IsNullOrEmpty(iconID) || icon.ID == iconID)
					{
						return icon;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Creates the cell's list when needed, and does not add the same icon object twice.
		/// </summary>
		private void AddCellIcon(GridCell cell, GridCellIcon icon)
		{
			if (!m_gridCellIconLists.ContainsKey(cell))
			{
				m_gridCellIconLists.Add(cell, new List<GridCellIcon>());
			}

			if (!m_gridCellIconLists[cell].Contains(icon))
			{
				m_gridCellIconLists[cell].Add(icon);
			}
		}

		/// <summary>
		/// Returns the type of the first icon on the cell that IconTypeInfo marks as exclusive, or
		/// None.
		/// </summary>
		private IconType GetExclusiveCellIconType(GridCell cell)
		{
			if (m_gridCellIconLists.ContainsKey(cell))
			{
				foreach (var icon in m_gridCellIconLists[cell])
				{
					if (IconTypeInfo.IsExclusiveGridCellIcon(icon.Type))
					{
						return icon.Type;
					}
				}
			}

			return IconType.None;
		}

		/// <summary>
		/// Stored per highlighted object. Highlight chooses the tutorial pulse over the plain
		/// one-second sine wave in UpdateHighlightedItems, and Recursive chooses whether children
		/// are brightened too.
		/// </summary>
		public class HighlightDetails
		{
			public HighlightDetails(bool highlight, bool recursive)
			{
				Highlight = highlight;
				Recursive = recursive;
			}

			public bool Highlight { get; private set; }
			public bool Recursive { get; private set; }
		}
	}
}
