/*
 * Drives the action buttons shown for a selected structure cell, and the targeting mode that some
 * of those actions enter. The constructor turns one template child into eight pooled buttons.
 * SetupButtons fills them with the capabilities the evaluator reports as Capable. A tap on a
 * button either opens another panel locally, sends an order at once, or switches to a mode that
 * marks target cells on the grid. Tapping a marked cell, or confirming the construction popup when
 * the action has a cost, formats the order as a semicolon-separated message, sends it and stores
 * its ack id. When a realm deserialization arrives with that id, PostRealmDeserialization decides
 * whether to stay in targeting or go back to the main buttons, using the selected cell, active
 * capability and awaited ack id that all these steps share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using KingdomsRealm;

namespace KingdomsClient
{
	public class StructureOptionsPanel : SelectionOptionsPanel
	{
		/// <summary>
		/// Builds exactly eight option buttons from the panel's first child. Index 0 reuses the
		/// child itself, and indices 1 to 7 are clones added under the same parent. Each button
		/// starts inactive with both click callbacks wired; SetupButtons later activates as many as
		/// there are capabilities to show.
		/// </summary>
		public StructureOptionsPanel(GamePanelManager panelManager) : base(panelManager, GamePanelType.StructureOptionsPanel)
		{
			Transform panelTransform = TransformHelpers.FindIncludingInactive(Transform, "StructureOptionsPanel");
			m_buttonGrid = panelTransform.GetComponent<UIGridExtended>();

			// Cleared first so the list holds only the eight buttons created below.
			m_optionsButtons.Clear();
			GameObject firstChild = panelTransform.GetChild(0).gameObject;
			for(int i = 0; i < 8; i++)
			{
				GameObject optionsButton = (i > 0) ?
					NGUITools.AddChild(panelTransform.gameObject, firstChild) : firstChild;
				// The index names are temporary; InitialiseButton renames each active button to
				// its capability.
				optionsButton.name = i.ToString();

				SelectedCellOptionsButton button = new SelectedCellOptionsButton(this, optionsButton, SelectionOptionsButtonType.Generic)
				{
					Active = false
				};
				button.GameObject.GetComponent<UIButtonClick>().OnClicked = OnButtonClicked;
				button.GameObject.GetComponent<UIButtonClick>().OnClickedDisabled = OnButtonClickedDisabled;
				m_optionsButtons.Add(button);
			}
		}

		/// <summary>
		/// Evaluating with StructureCapability.None asks only whether the cell allows structure
		/// actions at all. The Capable flag is used here, not CanPerform, which is the flag the
		/// buttons use for enabling.
		/// </summary>
		public override bool CanHandle(GridCell cell)
		{
			var actionResult = PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState, cell, 
				StructureCapability.None);

			return actionResult.Capable;
		}

		/// <summary>
		/// Runs after every realm deserialization. Only the one matching the ack id stored by
		/// BeginWaitingForServerUpdate decides whether targeting survives. Passing forOrderResponse
		/// true makes ConnectPath and ModifyWalls always fall back to the main state once their
		/// order is acknowledged. Buttons are rebuilt in every case so they match the new realm
		/// state.
		/// </summary>
		public override void PostRealmDeserialization(int messageID)
		{
			if(m_waitingAckID != NotWaitingAck && m_waitingAckID == messageID)
			{
				if(ShouldContinuePanelState(ClientRealmState.SelectedCell, true))
				{
					SetActiveCapabilityShowingCells(m_activeCapability);
				}
				else
				{
					ReturnToMainState();
				}

				// Cleared so that only the first matching deserialization is handled.
				m_waitingAckID = NotWaitingAck;
			}
			else
			{
				// From a realm deserialization due to unrelated network message. Ignore.
			}

			SetupButtons();
		}

		/// <summary>
		/// Taps on a cell's icon are handled exactly like taps on the cell itself.
		/// </summary>
		public override bool OnGridCellIconClicked(ClientGridCell cell)
		{
			return OnGridCellClicked(cell);
		}

		public override bool OnGridCellClicked(ClientGridCell cell)
		{
			if(cell == m_selectedCell)
			{
				// If the player tries to use the 'mine' tool for example, and then taps on the 
				// main stone hex, ignore it - the player needs to hide the tool first if they
				// want to make another selection
				return false;
			}

			// Stored before the membership check; a click that is not consumed always reaches
			// ReturnToMainState below, which clears it again.
			m_secondaryCell = cell;

			bool continueState = false;
			// Only taps on cells currently marked as targets are consumed. Any other tap falls
			// through to ReturnToMainState and is reported as not handled.
			bool consumeEvent = m_activeActionCells.Contains(cell);
			//Pop up the confirm box if needs one, has one or has multiple actions remaining
			if (consumeEvent)
			{
				// ModifyWalls is split here into BuildWall or DestroyWall, depending on the edge
				// between the selected cell and the tapped one.
				StructureCapability activeCapability = RefinedActiveCapability(m_activeCapability, cell);

				// For wall targeting, the refined action is checked first. On an error, the
				// message is shown and the method returns false without leaving the mode and
				// without resetting DismissNextFingerUp.
				if(m_actionCellsIconType == IconType.WallBuild)
				{	
					var actionResult = PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState,
						m_selectedCell, activeCapability);

					if (!string.IsNullOrEmpty(actionResult.FirstError))
					{
						ClientRealmState.ShowMessage(actionResult.FirstError);
						return false;
					}
				}

				// BuildWall has a cost and so goes through the confirmation popup; DestroyWall has
				// none and is sent at once.
				IssueServerStructureOrder(activeCapability, m_selectedCell, m_secondaryCell);

				// The +1 counts the action just chosen on top of those the structure already
				// reports. Example: with a limit of 3 and one action running, activeCount is 2 and
				// 2 < 3, so the mode may stay open. With two running, 3 < 3 fails and the panel
				// returns to main.
				int activeCount = m_selectedCell.Structure.GetCellActiveCapabilityActions().Count + 1;
				int totalNum = m_selectedCell.ActiveActionsLimit;		
				// A single target cell leaves nothing else to pick, so the mode ends even if the
				// limit allows more actions.
				bool hasMoreActions = m_activeActionCells.Count > 1 && activeCount < totalNum;
				// A visible construction popup also keeps the state, so targeting survives while
				// the player confirms or cancels the popup.
				continueState = (hasMoreActions || GamePanelManager.ConstructionPopupPanel.IsVisible) && 
								ShouldContinuePanelState(m_selectedCell);
			}

			if(continueState)
			{
				// While the popup is open the target cells stay hidden, because
				// IssueServerStructureOrder hid them. They are redrawn only once no popup is
				// showing.
				if(!GamePanelManager.ConstructionPopupPanel.IsVisible)
				{
					SetActiveCapabilityShowingCells(m_activeCapability);
				}
			}
			else
			{
				ReturnToMainState();
			}
				
			// Reset on every path that reaches here; the wall-error early return above skips it.
			ClientRealmState.DismissNextFingerUp = false;

			return consumeEvent;
		}

		/// <summary>
		/// Called every frame; it only has an effect during ModifyWalls targeting.
		/// </summary>
		public override void PanelFrameStepUpdate( float deltaTime ) 
		{
			UpdateWallActionIcons();
		}

		/// <summary>
		/// ShouldContinuePanelState compares the stored m_selectedCell with the new cell before it
		/// is replaced, so targeting continues only when the same cell is shown again, and any new
		/// selection drops to the main state. The pending ack is forgotten when the selection
		/// changes. Buttons are rebuilt after m_selectedCell is updated, so they describe the new
		/// cell.
		/// </summary>
		public override void SetupAndShow(ClientGridCell selectedCell)
		{
			bool continueState = ShouldContinuePanelState(selectedCell);
			if(continueState)
			{
				SetActiveCapabilityShowingCells(m_activeCapability);
			}
			else
			{
				ReturnToMainState();
			}

			Show();

			if(m_selectedCell != selectedCell)
			{
				m_waitingAckID = NotWaitingAck;
			}
			
			m_selectedCell = selectedCell;

			if(!continueState)
			{
				SetupButtons();
			}
		}

		// ---------------------------------------------

		protected override void ClearActionIcons()
		{
			// Remove highlights if any
			foreach(ClientGridCell cell in m_activeActionCells)
			{
				// In wall mode a cell may carry either a build or a destroy icon, because
				// ShowActionIcons picks one per cell, so both sprite names are tried.
				if(m_actionCellsIconType == IconType.WallBuild)
				{
					GamePanelManager.UIManager.TryRemoveGridCellIcon(cell, IconTypeInfo.GetIconSpriteName(IconType.WallBuild));
					GamePanelManager.UIManager.TryRemoveGridCellIcon(cell, IconTypeInfo.GetIconSpriteName(IconType.WallDestroy));
					continue;
				}

				GamePanelManager.UIManager.TryRemoveGridCellIcon(cell, IconTypeInfo.GetIconSpriteName(m_actionCellsIconType));
			}
			// Emptying the list means OnGridCellClicked consumes no taps until new target cells
			// are set.
			m_activeActionCells.Clear();
		}

		/// <summary>
		/// Path targeting draws arrows from the selected cell; every other mode places one action
		/// icon per target cell. In ModifyWalls mode the edge toward each cell decides the icon: an
		/// existing town wall gets a destroy icon, otherwise a build icon. Only build icons are
		/// checked for enablement here; UpdateWallActionIcons refreshes both kinds each frame.
		/// </summary>
		protected override void ShowActionIcons()
		{	
			foreach(GridCell cell in m_activeActionCells)
			{
				if(m_actionCellsIconType == IconType.ConnectPath)
				{				
					ClientRealmState.ShowArrowIcon(m_selectedCell, cell, IconTypeInfo.GetIconSpriteName(m_actionCellsIconType));
					continue;
				}

				// Computed for every non-path cell but only affects the result in ModifyWalls
				// mode.
				bool isTownWall = PerimeterTypeInfo.IsTownWall(m_selectedCell.GetPerimeter(m_selectedCell.DirectionTo(cell)));
				IconType iconType = (m_activeCapability == StructureCapability.ModifyWalls) ? 
					(isTownWall ? IconType.WallDestroy : IconType.WallBuild) : 
					m_actionCellsIconType;

				var cellActionIcon = GamePanelManager.UIManager.ShowCellActionIcon(cell as ClientGridCell, iconType);
				bool cellActionEnabled = true;

				if(m_activeCapability == StructureCapability.ModifyWalls && !isTownWall)
				{	
					// Evaluated for the selected cell, not for the neighbour, so all build icons
					// share one enabled state.
					cellActionEnabled = PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState,
						m_selectedCell, StructureCapability.BuildWall).CanPerform;
				}

				cellActionIcon.ShowEnabled(cellActionEnabled);
			}
		}

		/// <summary>
		/// Re-evaluates wall icons each frame so their enabled state follows the realm between
		/// redraws. It walks NeighboursIncludingHardLocked rather than m_activeActionCells, and
		/// skips any neighbour without a wall icon. BuildWall and DestroyWall are evaluated on the
		/// selected cell, so every icon of one kind gets the same state. A neighbour that has a
		/// build icon never has its destroy icon checked.
		/// </summary>
		private void UpdateWallActionIcons()
		{
			if(m_activeCapability == StructureCapability.ModifyWalls)
			{
				foreach(GridCell neighbourCell in m_selectedCell.NeighboursIncludingHardLocked)
				{
					GridCellIcon wallBuildCellIcon = m_uiManager.GetCellActionIcon(neighbourCell, 
						IconTypeInfo.GetIconSpriteName(IconType.WallBuild));

					GridCellIcon wallDestroyCellIcon = m_uiManager.GetCellActionIcon(neighbourCell, 
						IconTypeInfo.GetIconSpriteName(IconType.WallDestroy));

					if(wallBuildCellIcon != null)
					{
						var actionResult = PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState,
							m_selectedCell, StructureCapability.BuildWall);
						
						bool cellActionEnabled = actionResult.CanPerform;
						wallBuildCellIcon.ShowEnabled(cellActionEnabled);
					}
					else if(wallDestroyCellIcon != null)
					{
						var actionResult = PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState,
							m_selectedCell, StructureCapability.DestroyWall);

						bool cellActionEnabled = actionResult.CanPerform;
						wallDestroyCellIcon.ShowEnabled(cellActionEnabled);
					}
				}
			}
		}

		/// <summary>
		/// Leaves targeting: clears the target cell, sets PanelState to Main, sets
		/// m_activeCapability to None, removes the target cells, hides the popup and rebuilds the
		/// buttons. Main must be set before SetupButtons, because InitialiseButton only activates
		/// buttons while the panel is in Main.
		/// </summary>
		private void ReturnToMainState()
		{
			m_secondaryCell = null;
			
			PanelState = PanelState.Main;
			SetActiveCapabilityShowingCells(StructureCapability.None);

			GamePanelManager.ConstructionPopupPanel.Hide();

			SetupButtons();
		}

		/// <summary>
		/// Returns true only when all of these hold: there is a selected cell with a structure;
		/// this is not an order response for ConnectPath or ModifyWalls; the structure still has
		/// action cells for the active capability; this panel is visible; the caller's cell is the
		/// stored one; and either the construction popup is open or the active capability is not
		/// None and can be performed now. With None active and no popup, the result is always
		/// false.
		/// </summary>
		private bool ShouldContinuePanelState(GridCell currentSelectedCell, bool forOrderResponse = false)
		{
			if(m_selectedCell == null || m_selectedCell.Structure == null ||
			  	((m_activeCapability == StructureCapability.ConnectPath || 
					m_activeCapability == StructureCapability.ModifyWalls) && forOrderResponse))
			{
				return false;
			}

			var cells = m_selectedCell.Structure.CapabilityActionCells(m_activeCapability);        
			bool hasActionCells = cells.Count > 0;

			return hasActionCells && IsVisible && m_selectedCell == currentSelectedCell && 
						(GamePanelManager.ConstructionPopupPanel.IsVisible || 
						(m_activeCapability != StructureCapability.None && 
						PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState, 
						m_selectedCell, m_activeCapability).CanPerform));
		}

		/// <summary>
		/// Refreshes only Enabled, not labels, for the buttons SetupButtons filled. It relies on
		/// GetButtonCapabilities returning the same list in the same order, so index i still
		/// matches capability i. It runs right after DisableOptionsButtons in IssueOrderActual, so
		/// its result is what the buttons show while the order is pending.
		/// </summary>
		private void UpdateButtonStates()
		{
			var capabilities = GetButtonCapabilities();
			for(int i = 0; i < m_optionsButtons.Count; i++)
			{
				bool buttonHasCapability = i < capabilities.Count;
				if(buttonHasCapability)
				{
					StructureCapability capability = capabilities[i];
					var actionResult = PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState, 
						m_selectedCell, capability);

					// A button is enabled only if the UI manager has not disabled its GameObject
					// and the action can be performed now.
					bool enabled = !ClientRealmState.UIManager.IsButtonDisabled(m_optionsButtons[i].UIButton.gameObject) 
									&& actionResult.CanPerform;

					m_optionsButtons[i].Enabled = enabled;
				}
				else
				{
					m_optionsButtons[i].Active = false;
				}
			}
		}

		/// <summary>
		/// Button i gets capability i. Capabilities past the eighth get no button, and unused
		/// buttons are deactivated. Reposition lays the grid out again after these visibility
		/// changes.
		/// </summary>
		private void SetupButtons()
		{
			var capabilities = GetButtonCapabilities();
			for(int i = 0; i < m_optionsButtons.Count; i++)
			{
				bool buttonHasCapability = i < capabilities.Count;
				if(buttonHasCapability)
				{
					InitialiseButton(m_optionsButtons[i], capabilities[i]);
				}
				else
				{
					m_optionsButtons[i].Active = false;
				}
			}	
			m_buttonGrid.Reposition();
		}

		/// <summary>
		/// Scans enum values 0 to 59 in numeric order, so button order follows the
		/// StructureCapability values, and a capability numbered 60 or more never gets a button. A
		/// capability is listed when it is not one of the three hidden ones and the evaluator
		/// reports it Capable for the selected cell, even if it cannot be performed now.
		/// </summary>
		private List<StructureCapability> GetButtonCapabilities()
		{
			List<StructureCapability> capabilities = new List<StructureCapability>();

			for(int capabilityID = 0; capabilityID < 60; capabilityID++)
			{
				if(ShowButtonForCapability((StructureCapability)capabilityID) && 
					PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState, 
					m_selectedCell, (StructureCapability)capabilityID).Capable)
				{
					capabilities.Add((StructureCapability)capabilityID);
				}
			}

			return capabilities;
		}

		/// <summary>
		/// BuildWall and DestroyWall are reached through ModifyWalls targeting via
		/// RefinedActiveCapability. Upgrade has its own separate UpgradeBuildingMenu entry.
		/// </summary>
		private bool ShowButtonForCapability(StructureCapability capability)
		{
			return capability != StructureCapability.Upgrade && capability != StructureCapability.BuildWall 
				&& capability != StructureCapability.DestroyWall; 
		}

		/// <summary>
		/// Buttons are pooled and reused for different capabilities, so leftover TweenColor
		/// components are removed and Enabled is reset first. Active needs both Capable and the
		/// Main panel state. If the capability has no entry in CapabilityButtonDetails, the button
		/// stays active but disabled, keeping its previous label, type and count.
		/// </summary>
		private void InitialiseButton(SelectedCellOptionsButton button, StructureCapability capability)
		{
			RemoveColorTweensRecursive(button.GameObject);

			button.Enabled = false;
			button.Capability = (int)capability;

			var actionResult = PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState, 
				m_selectedCell, capability);

			button.Active = actionResult.Capable && PanelState == PanelState.Main;
			if(button.Active)
			{
				StructureButtonDetails buttonDetails = GetCapabilityButtonDetails(ClientRealmState, capability);
				if(buttonDetails != null)
				{
					// Renamed to the capability, replacing the index name given in the
					// constructor.
					button.GameObject.name = capability.ToString();
					button.Name = LanguageManager.GetLocalizedString(buttonDetails.ButtonLabel);

					button.ButtonType = buttonDetails.ButtonType;
					button.Count = buttonDetails.ButtonCount;
					button.Locked = buttonDetails.Locked;
					button.Enabled = !ClientRealmState.UIManager.IsButtonDisabled(button.UIButton.gameObject) 
									&& actionResult.CanPerform;
				}
			}
		}


		/// <summary>
		/// Depth-first walk over the whole hierarchy, removing any TweenColor on the object and on
		/// each descendant.
		/// </summary>
		private void RemoveColorTweensRecursive(GameObject uiGameObject)
		{
			TweenColor colorTween = uiGameObject.GetComponent<TweenColor>();
			if(colorTween != null)
			{
				GameObject.Destroy(colorTween);
			}
			
			for(int childIndex = 0; childIndex < uiGameObject.transform.childCount; childIndex++)
			{
				RemoveColorTweensRecursive(uiGameObject.transform.GetChild(childIndex).gameObject); 
			}
		}

		/// <summary>
		/// Cancel callback for the demolish panel; no order was sent, so there is nothing to undo.
		/// </summary>
		void OnDemolishCancelled(GameObject button)
		{
			// no special behaviour needed.
		}

		/// <summary>
		/// Confirm callback for the demolish panel. The order targets m_lastSelectedCell with no
		/// secondary cell. Demolish has no cost, so it is sent without the construction popup.
		/// </summary>
		void OnDemolishConfirmed(GameObject button)
		{
			IssueServerStructureOrder(StructureCapability.Demolish, m_lastSelectedCell, null);
		}

		/// <summary>
		/// Order of handling: play the capability's button sound, then let
		/// ProcessCapabilityLocalAction open a client-side panel. If it did not, hide any popup and
		/// either enter the targeting state given by CapabilitiesActivePanelState or send the order
		/// straight away with the current m_secondaryCell as target.
		/// </summary>
		private void OnButtonClicked(GameObject button)
		{
			SelectedCellOptionsButton optionsButton = FindOptionsButton(button);
			if(optionsButton != null)
			{
				var capability = (StructureCapability)optionsButton.Capability;

				string soundName = GetCapabilityButtonDetails(ClientRealmState, capability).ButtonSound;
				if(!string.IsNullOrEmpty(soundName))
				{
					SoundEngine.TriggerUISound(soundName);
				}
				PanelState activePanelState = CapabilitiesActivePanelState(capability);

				if(!ProcessCapabilityLocalAction(capability))
				{
					GamePanelManager.ConstructionPopupPanel.Hide();

					if(activePanelState != PanelState.Main)
					{
						PanelState = activePanelState;
						SetActiveCapabilityShowingCells(capability); 
					}
					else
					{
						IssueServerStructureOrder(capability, m_selectedCell, m_secondaryCell);
					}
				}
			}
		}

		/// <summary>
		/// m_activeCapability is set first because the icon and click handlers read it. A non-None
		/// capability looks up its icon in StructureCapabilityIcons and hides the option buttons.
		/// The Dictionary indexer throws for a missing key, but every capability that
		/// CapabilitiesActivePanelState maps to a non-Main state has an entry. None removes the
		/// target cells.
		/// </summary>
		private void SetActiveCapabilityShowingCells(StructureCapability capability)
		{
			m_activeCapability = capability; 

			if(m_activeCapability != StructureCapability.None)
			{
				var cells = m_selectedCell.Structure.CapabilityActionCells(m_activeCapability);
				var capabilityIcon = StructureCapabilityIcons[m_activeCapability];
				ShowActionCells(true, capabilityIcon, cells);

				HideOptionsButtons();
			}
			else
			{
				ShowActionCells(false);
			}
		}

		/// <summary>
		/// Wired as OnClickedDisabled, it explains why an action is unavailable. It shows the
		/// evaluator's first error, highlights any blocking cells (passing BlockingLower along),
		/// and pans to the cell the evaluator names.
		/// </summary>
		private void OnButtonClickedDisabled(GameObject button)
		{
			SelectedCellOptionsButton optionsButton = FindOptionsButton(button);
			if(optionsButton != null)
			{
				var actionResult = PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState, m_selectedCell, 
					(StructureCapability)optionsButton.Capability);

				ClientRealmState.ShowMessage(actionResult.FirstError);

				if(actionResult.BlockingCells != null && actionResult.BlockingCells.Count > 0)
				{
					m_uiManager.SetTerrainChangeBlockingCells(actionResult.BlockingCells, actionResult.BlockingLower);
				}

				if(actionResult.PanToOnFail != null)
				{
					ClientRealmState.TryPanCamera(((ClientGridCell)actionResult.PanToOnFail).Position);
				}
			}
		}

		/// <summary>
		/// Maps capabilities that need a target cell to their targeting state. Anything else
		/// returns Main, which OnButtonClicked treats as "send now".
		/// </summary>
		private static PanelState CapabilitiesActivePanelState(StructureCapability capability)
		{
			switch(capability)
			{
				case StructureCapability.Harvest: 				return PanelState.Harvest;
				case StructureCapability.Fell: 					return PanelState.Fell;
				case StructureCapability.Mine: 					return PanelState.Mine;
				case StructureCapability.ConnectPath: 			return PanelState.PathExtension;
				case StructureCapability.ModifyWalls: 			return PanelState.ModifyWalls;
				case StructureCapability.ShearSheep: 			return PanelState.ShearSheep;
				case StructureCapability.ButcherSheep: 			return PanelState.ButcherSheep;
				case StructureCapability.SkinCattle: 			return PanelState.SkinCattle;
				case StructureCapability.TradeCattle: 			return PanelState.TradeCattle;
				case StructureCapability.Track: 				return PanelState.Track;
				default: 										return PanelState.Main;
			}
		}

		/// <summary>
		/// Linear search over the buttons by GameObject identity. It returns null for an object
		/// this panel does not own, and both click handlers then do nothing.
		/// </summary>
		private SelectedCellOptionsButton FindOptionsButton(GameObject button)
		{
			foreach(SelectedCellOptionsButton optionsButton in m_optionsButtons)
			{
				if(optionsButton.GameObject == button)
				{
					return optionsButton;
				}
			}
			return null;
		}

		/// <summary>
		/// A non-null ActionCost means the action needs confirmation. The target cells are hidden,
		/// the construction popup shows the cost, and the order is sent only from the popup's
		/// callback, whatever choice value that callback passes. Per GetCapabilityActionCost this
		/// can apply only to BuildWall, ConnectPath, FillDam, BuySheep and BuyCattle; every other
		/// capability is sent at once.
		/// </summary>
		private void IssueServerStructureOrder(StructureCapability capability, GridCell primaryCell, 
			GridCell secondaryCell = null)
		{
			StructureButtonDetails capabilityDetails = GetCapabilityButtonDetails(ClientRealmState, capability);
			if(capabilityDetails.ActionCost != null)
			{
				ShowActionCells(false);

				// Buying livestock uses the mobile-type form of the popup instead of the two-cell
				// form.
				if(capability == StructureCapability.BuySheep || capability == StructureCapability.BuyCattle)
				{
					GamePanelManager.ConstructionPopupPanel.Show(primaryCell as ClientGridCell, 
						(capability == StructureCapability.BuySheep ? MobileType.Sheep: MobileType.Cattle), (choice) =>  
					{
						IssueOrderActual(capability, primaryCell, secondaryCell, capabilityDetails.DeferredSound);	
					});
				}
				else
				{
					SoundEngine.TriggerUISound("realm_ui_generic_click");

					// None means the table entry set no confirm label, so the build label is used
					// as the fallback.
					LocalizedStringID confirmLabel = (capabilityDetails.PopupConfirmLabel == LocalizedStringID.None) ?
						LocalizedStringID.Structure_Build : capabilityDetails.PopupConfirmLabel;

					GamePanelManager.ConstructionPopupPanel.ShowBetween(primaryCell as ClientGridCell,
						secondaryCell as ClientGridCell, capabilityDetails.ButtonLabel, 
						capabilityDetails.ActionCost, capabilityDetails.ActionSeconds, confirmLabel,
						PopupConfirmAlwaysActive, 
						(choice) =>  
						{
							IssueOrderActual(capability, primaryCell, secondaryCell, 
								capabilityDetails.DeferredSound);	
						});	
				}

				return;
			}
		
			// No cost: the order is sent immediately, and the deferred sound plays after sending.
			IssueOrderActual(capability, primaryCell, secondaryCell, capabilityDetails.DeferredSound);	
		}

		/// <summary>
		/// Given to the popup as its enable check, so the popup's confirm is always reported as
		/// enabled.
		/// </summary>
		private void PopupConfirmAlwaysActive(out bool enabled)
		{
			enabled = true;
		}

		/// <summary>
		/// Sends the order as six semicolon-separated fields: order type, capability name, primary
		/// X and Y, then secondary X and Y, with -1;-1 when there is no secondary cell. Example:
		/// Mine on (4,7) targeting (5,7) gives "…;Mine;4;7;5;7". The ack id returned by
		/// SendClientMessage is stored so PostRealmDeserialization can match the reply.
		/// </summary>
		private void IssueOrderActual(StructureCapability capability, GridCell primaryCell, 
			GridCell secondaryCell, string soundName = null)
		{
			// HACK: Can't be bothered adding a serialiser for capability. 
			//       Realm order handler will convert back to the enumeration.
			string message = string.Format("{0};{1};{2};{3};{4};{5}", 
				RealmClientOrderType.StructureAction, capability, primaryCell.X, primaryCell.Y, 
				(secondaryCell != null ? secondaryCell.X : -1), 
				(secondaryCell != null ? secondaryCell.Y : -1));

			var ackID = ClientRealmState.ClientRealm.SendClientMessage(message);
			BeginWaitingForServerUpdate(ackID);

			if(!string.IsNullOrEmpty(soundName))
			{
				SoundEngine.TriggerUISound(soundName);
			}

			// Runs after BeginWaitingForServerUpdate disabled every button, and recomputes Enabled
			// from the current evaluation.
			UpdateButtonStates();
		}

		/// <summary>
		/// Only one ack is tracked at a time; a newer order replaces the id of an older one.
		/// </summary>
		private void BeginWaitingForServerUpdate(int ackIDToWaitFor)
		{
			m_waitingAckID = ackIDToWaitFor;
			DisableOptionsButtons();
		}	

		/// <summary>
		/// Hides every button by setting Active to false; used while a targeting mode owns the
		/// screen.
		/// </summary>
		private void HideOptionsButtons()
		{
			foreach(SelectedCellOptionsButton button in m_optionsButtons)
			{
				button.Active = false;
			}
		}

		/// <summary>
		/// Leaves the buttons shown but sets Enabled to false on each of them.
		/// </summary>
		private void DisableOptionsButtons()
		{
			foreach(SelectedCellOptionsButton button in m_optionsButtons)
			{
				button.Enabled = false;
			}
		}

		/// <summary>
		/// Menu-type capabilities open another panel on the client and return true, so
		/// OnButtonClicked sends no order. Any other capability returns false and goes through the
		/// server path.
		/// </summary>
		private bool ProcessCapabilityLocalAction(StructureCapability capability)
		{
			bool ret = false;
			switch(capability)
			{
				case StructureCapability.Demolish:
				{
					GamePanelManager.TryShowDemolishPanel(new DemolishPanelInitialiser(
						this.m_selectedCell, this.OnDemolishConfirmed, this.OnDemolishCancelled));
					ret = true;

					break;
				}
				case StructureCapability.AdvisorsMenu:
				{
					GamePanelManager.TryShowCourtAdvisorsPanel();
					ret = true;

					break;
				}
				case StructureCapability.TrainWorkersMenu:
				{
					GamePanelManager.TryShowTrainWorkersPanel(m_selectedCell);
					ret = true;

					break;
				}
				case StructureCapability.ExchangeMenu:
				{
					GamePanelManager.TryShowMarketExchangePanel(m_selectedCell);
					ret = true;

					break;
				}
				case StructureCapability.CraftMenu:
				{
					// A cell that is already the active crafting cell opens the item menu; any
					// other cell opens the crafting menu.
					if (m_selectedCell == ClientRealmState.ActiveCraftingCell)
					{
						GamePanelManager.TryShowCraftingItemMenuPanel(m_selectedCell);
					}
					else
					{
						GamePanelManager.TryShowCraftingMenuPanel(m_selectedCell);
					}
					ret = true;

					break;
				}
				case StructureCapability.PledgeMenu:
				{
					GamePanelManager.TryShowChurchPledgePanel(m_selectedCell);
					ret = true;

					break;
				}
				case StructureCapability.AssignMasterMenu:
				{
					GamePanelManager.TryShowMastersAssignmentPanel(m_selectedCell);
					ret = true;

					break;
				}
				case StructureCapability.PowersSetupMenu:
				{
					GamePanelManager.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Power, m_selectedCell);
					ret = true;

					break;
				}
				case StructureCapability.CustomiseUnitMenu:
				{
					// Passes the cell's resident unit, not the cell, with false as the second
					// argument.
					GamePanelManager.TryShowUnitCustomizationPanel(m_selectedCell.ResidentUnit, false);
					ret = true;
					
					break;
				}
				case StructureCapability.UpgradeBuildingMenu:
				{
					GamePanelManager.TryShowUpgradeBuildingPanel(m_selectedCell);
					ret = true;
					
					break;
				}
			}
			return ret;
		}

		/// <summary>
		/// Entries come from the static CapabilityButtonDetails table and are changed in place.
		/// Count, lock, cost, seconds and sounds are recomputed for the current selected cell on
		/// every call, so a returned object is shared and reflects only the latest call. A
		/// capability without an entry yields null.
		/// </summary>
		private StructureButtonDetails GetCapabilityButtonDetails(ClientRealmState realmState, 
			StructureCapability capability)
		{
			if(!CapabilityButtonDetails.ContainsKey(capability))
			{
				return null;
			}
			StructureButtonDetails buttonDetails = CapabilityButtonDetails[capability];
			
			buttonDetails.ButtonCount = GetCapabilityActionCount(capability);
			buttonDetails.Locked = IsCapabilityLocked(capability);		
			buttonDetails.ActionCost = GetCapabilityActionCost(capability);
			buttonDetails.ActionSeconds = GetCapabilityActionSeconds(capability);
			buttonDetails.ButtonSound = SoundEngine.GetStructureActionButtonSound(capability.ToString());		
			buttonDetails.DeferredSound = SoundEngine.GetStructureActionDeferredSound(capability.ToString());

			return buttonDetails;
		}

		/// <summary>
		/// Each case checks the gated content for that action. AssignMasterMenu is instead locked
		/// when content is not globally unlocked and the lord level is below the level needed for
		/// this cell type's first master. Any other capability is unlocked.
		/// </summary>
		private bool IsCapabilityLocked(StructureCapability capability)
		{	
			MasterType masterType;

			switch(capability)
			{
				case StructureCapability.RushedHarvest:
				{
					return !ClientRealmState.GatedContent.IsUnlocked(GatedContentType.HarvestAll);
				}
				case StructureCapability.RushedFell:
				{
					return !ClientRealmState.GatedContent.IsUnlocked(GatedContentType.FellAll);
				}
				case StructureCapability.CraftMenu:
				{
					return !ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Crafting);
				}
				case StructureCapability.AssignMasterMenu:
				{
					return (!ClientRealmState.UnlockContent && 
							ClientRealmState.LordLevel < ClientRealmState.HonorLevelForStructuresFirstMaster(m_selectedCell.CellType, out masterType));

				}
				case StructureCapability.Track:
				{
					return !ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Tracking);
				}
			}
			return false;
		}

		/// <summary>
		/// Null means no cost, which makes IssueServerStructureOrder skip the confirmation popup.
		/// </summary>
		private ConstructionCost GetCapabilityActionCost(StructureCapability capability)
		{
			switch(capability)
			{
				case StructureCapability.BuildWall:
				{
					return ClientRealmState.GetConstructionCost(GridCellType.TownWall);
				}
				case StructureCapability.ConnectPath:
				{
					return ClientRealmState.GetStructureSetup(GridCellType.Path).PathConnectionCost;
				}
				case StructureCapability.FillDam:
				{
					return ClientRealmState.GetStructureSetup(GridCellType.Dam).FillDamCost;
				}
				case StructureCapability.BuySheep:
				{
					return ClientRealmState.GetConstructionCost(KingdomsRealm.MobileType.Sheep);
				}
				case StructureCapability.BuyCattle:
				{
					return ClientRealmState.GetConstructionCost(KingdomsRealm.MobileType.Cattle);
				}
			}

			return null;
		}

		/// <summary>
		/// Only FillDam has a duration; every other capability reports 0.
		/// </summary>
		private int GetCapabilityActionSeconds(StructureCapability capability)
		{
			switch(capability)
			{
				case StructureCapability.FillDam:
				{
					return ClientRealmState.GetStructureSetup(GridCellType.Dam).FillDamSeconds;
				}
			}

			return 0;
		}

		/// <summary>
		/// The number shown on the button: the speedup cost for Complete; workers or skilled
		/// workers assigned at the town castle (0 when the cell is not a connected town); available
		/// collections for Harvest, Fell and Mine; remaining walls for ModifyWalls; and available
		/// cattle for BuyCattle. Any other capability shows 0.
		/// </summary>
		private int GetCapabilityActionCount(StructureCapability capability)
		{
			switch(capability)
			{
				case StructureCapability.Complete:
				{
					return m_selectedCell.SpeedupCost;
				}
				case StructureCapability.AssignSkilledWorker:
				case StructureCapability.ReplaceSkilledWorker:
				{
					return m_selectedCell.IsConnectedTown ? m_selectedCell.TownCastleCell.SkilledWorkersAssigned : 0;
				}
				case StructureCapability.AssignWorker:
				case StructureCapability.ReplaceWorker:
				{
					return m_selectedCell.IsConnectedTown ? m_selectedCell.TownCastleCell.WorkersAssigned : 0;
				}
				case StructureCapability.Harvest:
				case StructureCapability.Fell:
				case StructureCapability.Mine:
				{
					return m_selectedCell.Structure.AvailableCollectionCount;
				}
				case StructureCapability.ModifyWalls:
				{
					return ClientRealmState.TownCastlesRemainingWallCount(m_selectedCell);
				}
				case StructureCapability.BuyCattle:
				{
					return ClientRealmState.AvailableCattleCount();
				}
			}
			
			return 0;
		}

		/// <summary>
		/// Turns ModifyWalls into the concrete wall order for the tapped neighbour. If the selected
		/// cell's perimeter toward that cell is already a town wall, the result is DestroyWall;
		/// otherwise it is BuildWall. Other capabilities pass through unchanged.
		/// </summary>
		private StructureCapability RefinedActiveCapability(StructureCapability capability, 
			GridCell cell)
		{
			if(capability == StructureCapability.ModifyWalls)
			{
				PerimeterType perimeter = m_selectedCell.GetPerimeter(m_selectedCell.DirectionTo(cell));
				bool isTownWall = PerimeterTypeInfo.IsTownWall(perimeter);
				if(isTownWall)
				{
					capability = StructureCapability.DestroyWall;
				}
				else
				{
					capability = StructureCapability.BuildWall;
				}
			}
			return capability;
		}

		/// <summary>
		/// Per-capability button data. ButtonType and the labels are fixed in the table; the other
		/// properties are overwritten by GetCapabilityButtonDetails before each use.
		/// </summary>
		private class StructureButtonDetails
		{
			public StructureButtonDetails()
			{
			}

			public SelectionOptionsButtonType ButtonType { get; set; }
			public LocalizedStringID ButtonLabel { get; set; }
			public LocalizedStringID PopupConfirmLabel { get; set; }
			public int ButtonCount { get; set; }
			public bool Locked { get; set; }
			public int ActionSeconds { get; set; }
			public ConstructionCost ActionCost { get; set; }
			public string ButtonSound { get; set; }
			public string DeferredSound { get; set; }
		};

		/// <summary>
		/// The capability whose target cells are shown; it is None in the main state.
		/// </summary>
		private StructureCapability m_activeCapability;

		/// <summary>
		/// Static, so shared by every instance of the panel. ModifyWalls and BuildWall share the
		/// same button type, label and confirm label. A capability missing here gets null details,
		/// so its button keeps stale text and IssueServerStructureOrder receives no cost or labels
		/// for it.
		/// </summary>
		private static readonly Dictionary<StructureCapability, StructureButtonDetails> CapabilityButtonDetails 
			= new Dictionary<StructureCapability, StructureButtonDetails>()
		{
			{ StructureCapability.AdvisorsMenu, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Advisors,
					ButtonLabel = LocalizedStringID.Advisors_Title,
				} 
			},
			{ StructureCapability.TrainWorkersMenu, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.TrainWorkers,
					ButtonLabel = LocalizedStringID.TrainPeasants_Title,
				} 
			},
			{ StructureCapability.ExchangeMenu, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Exchange,
					ButtonLabel = LocalizedStringID.Structure_Action_Exchange,
				} 
			},
			{ StructureCapability.CraftMenu, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.CraftingMenu,
					ButtonLabel = LocalizedStringID.Crafting_Action_Craft,
				} 
			},
			{ StructureCapability.CancelDemolish, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Cancel,
					ButtonLabel = LocalizedStringID.Structure_Action_Cancel
				} 
			},
			{ StructureCapability.CancelAllHarvesting, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Cancel,
					ButtonLabel = LocalizedStringID.Structure_Action_CancelAll
				} 
			},

			{ StructureCapability.CancelAllFelling, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Cancel,
					ButtonLabel = LocalizedStringID.Structure_Action_CancelAll
				} 
			},

			{ StructureCapability.Clear, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Clear,
					ButtonLabel = LocalizedStringID.Structure_Action_Clear,
				} 
			},
			{ StructureCapability.Battle, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Battle,
					ButtonLabel = LocalizedStringID.Structure_Action_Battle,
				} 
			},
			{ StructureCapability.Complete, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Complete,
					ButtonLabel = LocalizedStringID.Structure_Action_SpeedupConstruction,
				} 
			},
			{ StructureCapability.Harvest, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Harvest,
					ButtonLabel = LocalizedStringID.Structure_Action_HarvestFood,
				} 
			},
			{ StructureCapability.RushedHarvest, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.RushedHarvest,
					ButtonLabel = LocalizedStringID.Structure_Action_Rushed_Harvest,
				} 
			},
			{ StructureCapability.Fell, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Fell,
					ButtonLabel = LocalizedStringID.Structure_Action_HarvestWood,
				} 
			},
			{ StructureCapability.RushedFell, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.RushedFelling,
					ButtonLabel = LocalizedStringID.Structure_Action_Rushed_ChopDown,
				} 
			},
			{ StructureCapability.Mine, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Mine,
					ButtonLabel = LocalizedStringID.Structure_Action_HarvestStone,
				} 
			},
			{ StructureCapability.Dig, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Dig,
					ButtonLabel = LocalizedStringID.Structure_Action_Dig,
				} 
			},
			{ StructureCapability.Prospect, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Prospect,
					ButtonLabel = LocalizedStringID.Structure_Action_Prospect
				} 
			},
			{ StructureCapability.CancelProspecting, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Cancel,
					ButtonLabel = LocalizedStringID.Structure_Action_Cancel
				} 
			},
			{ StructureCapability.BuySheep, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.BuySheep,
					ButtonLabel = LocalizedStringID.Structure_Action_BuySheep,
				} 
			},
			{ StructureCapability.CancelBuySheep, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Cancel,
					ButtonLabel = LocalizedStringID.Structure_Action_Cancel,
				} 
			},
			{ StructureCapability.BuyCattle, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.BuyCattle,
					ButtonLabel = LocalizedStringID.Structure_Action_BuyCattle,
				} 
			},
			{ StructureCapability.CancelBuyCattle, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Cancel,
					ButtonLabel = LocalizedStringID.Structure_Action_Cancel,
				} 
			},
			{ StructureCapability.ConnectPath, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Connect,
					ButtonLabel = LocalizedStringID.Structure_Action_Extend,
				} 
			},
			{ StructureCapability.Demolish, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Demolish,
					ButtonLabel = LocalizedStringID.Structure_Action_Demolish,
				} 
			},
			{ StructureCapability.CancelConstruction, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Cancel,
					ButtonLabel = LocalizedStringID.Structure_Action_Cancel,
				} 
			},
			{ StructureCapability.AssignMasterMenu, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Masters,
					ButtonLabel = LocalizedStringID.Masters_Title,
				} 
			},
			{ StructureCapability.UnassignMaster, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Masters,
					ButtonLabel = LocalizedStringID.Masters_Action_Unassign,
				} 
			},

			{ StructureCapability.PowersSetupMenu, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Power,
					ButtonLabel = LocalizedStringID.OrderSetup_Title,
				}
			},

			{ StructureCapability.CustomiseUnitMenu, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.CustomiseUnit,
					ButtonLabel = LocalizedStringID.UnitCustomise_Title,
				}
			},
			
			{ StructureCapability.ModifyWalls, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.BuildWall,
					ButtonLabel = LocalizedStringID.Structure_Action_BuildWall,
					PopupConfirmLabel = LocalizedStringID.Structure_Build,
				} 
			},
			{ StructureCapability.DestroyWall, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.DestroyWall,
					ButtonLabel = LocalizedStringID.Structure_Action_DestroyWall,
				} 
			},
			{ StructureCapability.BuildWall, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.BuildWall,
					ButtonLabel = LocalizedStringID.Structure_Action_BuildWall,
					PopupConfirmLabel = LocalizedStringID.Structure_Build,
				} 
			},
			{ StructureCapability.ShearSheep, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Shear,
					ButtonLabel = LocalizedStringID.Structure_Action_Shear,
				} 
			},
			{ StructureCapability.ButcherSheep, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Butcher,
					ButtonLabel = LocalizedStringID.Structure_Action_Butcher,
				} 
			},
			{ StructureCapability.TradeCattle, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Trade,
					ButtonLabel = LocalizedStringID.Structure_Action_Trade,
				} 
			},
			{ StructureCapability.SkinCattle, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Skin,
					ButtonLabel = LocalizedStringID.Structure_Action_Skin,
				} 
			},
			{ StructureCapability.FillDam, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.FillDam,
					ButtonLabel = LocalizedStringID.Structure_Action_FillDam,
					PopupConfirmLabel = LocalizedStringID.Structure_Build
				} 
			},
			{ StructureCapability.CancelFillDam, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Cancel,
					ButtonLabel = LocalizedStringID.Structure_Action_Cancel
				} 
			},
			{ StructureCapability.CancelClear, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Cancel,
					ButtonLabel = LocalizedStringID.Structure_Action_Cancel
				} 
			},
			{ StructureCapability.CancelUpgrade, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Cancel,
					ButtonLabel = LocalizedStringID.Structure_Action_Cancel
				} 
			},
			{ StructureCapability.PledgeMenu, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.PledgingMenu,
					ButtonLabel = LocalizedStringID.Structure_Action_Pledge
				} 
			},
			{ StructureCapability.UpgradeBuildingMenu, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Upgrade,
					ButtonLabel = LocalizedStringID.Structure_Action_Upgrade
				} 
			},
			{ StructureCapability.Upgrade, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Upgrade,
					ButtonLabel = LocalizedStringID.Structure_Action_Upgrade
				} 
			},
			{ StructureCapability.CancelCollect, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Cancel,
					ButtonLabel = LocalizedStringID.Structure_Action_Cancel
				} 
			},
			{ StructureCapability.ExtractFish, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Fish,
					ButtonLabel = LocalizedStringID.Structure_Action_Fishing				
				} 
			},
			{ StructureCapability.ExtractTombTreasure, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.ExploreTomb,
					ButtonLabel = LocalizedStringID.Structure_Action_Explore
				} 
			},
			{ StructureCapability.ExtractNaturalFood, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.CollectAllNaturalFood,
					ButtonLabel = LocalizedStringID.Structure_Action_Hunt
				} 
			},
			{ StructureCapability.ExtractNaturalWood, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.CollectAllNaturalWood,
					ButtonLabel = LocalizedStringID.Structure_Action_Gather
				} 
			},
			{ StructureCapability.ExtractNaturalStone, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.CollectAllNaturalStone,
					ButtonLabel = LocalizedStringID.Structure_Action_Gather
				} 
			},
			{ StructureCapability.ExtractNaturalSilver, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.CollectAllNaturalSilver,
					ButtonLabel = LocalizedStringID.Structure_Action_Collect
				} 
			},
			{ StructureCapability.CancelExtract, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Cancel,
					ButtonLabel = LocalizedStringID.Structure_Action_Cancel
				} 
			},
			{ StructureCapability.CancelDigging, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Cancel,
					ButtonLabel = LocalizedStringID.Structure_Action_Cancel
				} 
			},
			{ StructureCapability.AssignWorker, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.AddWorker,
					ButtonLabel = LocalizedStringID.Structure_Action_Add_Worker
				} 
			},		
			{ StructureCapability.ReplaceWorker, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.ReplaceWorker,
					ButtonLabel = LocalizedStringID.ReplaceWorker_Action_Peasant
				} 
			},		
			{ StructureCapability.AssignSkilledWorker, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.AddSkilledWorker,
					ButtonLabel = LocalizedStringID.Structure_Action_Add_Skilled_Worker
				} 
			},		
			{ StructureCapability.ReplaceSkilledWorker, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.ReplaceSkilledWorker,
					ButtonLabel = LocalizedStringID.ReplaceWorker_Action_Craftsmen
				} 
			},	
			{ StructureCapability.Track, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Track,
					ButtonLabel = LocalizedStringID.Structure_Action_Track
				} 
			},	
			{ StructureCapability.CancelTracking, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Cancel,
					ButtonLabel = LocalizedStringID.Structure_Action_Cancel
				} 
			},			
			{ StructureCapability.Hunt, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Hunt,
					ButtonLabel = LocalizedStringID.Structure_Action_Hunt
				} 
			},			
			{ StructureCapability.CancelHunting, new StructureButtonDetails
				{
					ButtonType = SelectionOptionsButtonType.Cancel,
					ButtonLabel = LocalizedStringID.Structure_Action_Cancel
				} 
			}			
		};

		/// <summary>
		/// The icon shown on target cells for each targeting capability. ModifyWalls maps to
		/// WallBuild, which ShowActionIcons swaps for WallDestroy on edges that already have a town
		/// wall.
		/// </summary>
		private static readonly Dictionary<StructureCapability, IconType> StructureCapabilityIcons = new Dictionary<StructureCapability, IconType>()
		{
			{StructureCapability.Harvest, IconType.Harvesting},
			{StructureCapability.RushedHarvest, IconType.RushedHarvesting},
			{StructureCapability.Fell, IconType.Felling},
			{StructureCapability.RushedFell, IconType.RushedFelling},
			{StructureCapability.Mine, IconType.Mining},
			{StructureCapability.ModifyWalls, IconType.WallBuild},
			{StructureCapability.ConnectPath, IconType.ConnectPath},
			{StructureCapability.ShearSheep, IconType.Shearing},
			{StructureCapability.ButcherSheep, IconType.Butchering},
			{StructureCapability.SkinCattle, IconType.Skinning},
			{StructureCapability.TradeCattle, IconType.Trading},
			{StructureCapability.Track, IconType.Tracking}
		};
	}
}
