/*
 * Shows up to eight action buttons for a selected grazer cell and turns button presses into server
 * orders. GetCapabilities asks PlayerActionEvaluator which capabilities the cell supports,
 * SetupButtons fills one slot per capability from the static details table, and hides the
 * remaining slots. A press goes through OnButtonClicked to IssueServerGrazerOrder, which sends a
 * semicolon-separated order, stores the returned ack ID and refreshes the enabled states.
 * PostRealmDeserialization clears that pending ack when the matching message arrives, then
 * rebuilds the buttons. m_selectedCell, m_secondaryCell and m_activeCapability are shared between
 * the click handlers and the order code.
 */
using System.Linq;
using System.Collections.Generic;
using KingdomsRealm;
using System;
using UnityEngine;

namespace KingdomsClient
{
	public class GrazerOptionsPanel : SelectionOptionsPanel
	{
		/// <summary>
		/// Per-capability button settings. ButtonType and ButtonLabel are fixed in the table below,
		/// while GetCapabilityButtonDetails overwrites ButtonCount and ButtonSound on every lookup.
		/// </summary>
		private class GrazerButtonDetails
		{
			public SelectionOptionsButtonType ButtonType {get; set;}
			public LocalizedStringID ButtonLabel {get; set;}
			public int ButtonCount {get; set;}
			public string ButtonSound {get; set;}
		}
		
		/// <summary>
		/// Capability last passed to ShowCapabilityActionCells. None means no capability is waiting
		/// for a second cell, and SetupAndShow checks it to decide whether to keep the current
		/// panel state.
		/// </summary>
		private GrazerCapability m_activeCapability;

		/// <summary>
		/// Maps capabilities to button appearance. A capability absent from this table gets null
		/// details, so its button is shown without its label, type or count being set. The entries
		/// are static and shared by every panel instance.
		/// </summary>
		private static readonly Dictionary<GrazerCapability, GrazerButtonDetails> CapabilityButtonDetails
			= new Dictionary<GrazerCapability, GrazerButtonDetails>
			{
				{ GrazerCapability.Clear, new GrazerButtonDetails{ ButtonType = SelectionOptionsButtonType.Clear, ButtonLabel = LocalizedStringID.Structure_Action_Clear } },
				{ GrazerCapability.Complete, new GrazerButtonDetails{ ButtonType = SelectionOptionsButtonType.Complete, ButtonLabel = LocalizedStringID.Structure_Action_SpeedupConstruction } },
				{ GrazerCapability.CancelClear, new GrazerButtonDetails{ ButtonType = SelectionOptionsButtonType.Cancel, ButtonLabel = LocalizedStringID.Structure_Action_Cancel } },
				{ GrazerCapability.CancelShearing, new GrazerButtonDetails{ ButtonType = SelectionOptionsButtonType.Cancel, ButtonLabel = LocalizedStringID.Structure_Action_Cancel } },
				{ GrazerCapability.CancelButchering, new GrazerButtonDetails{ ButtonType = SelectionOptionsButtonType.Cancel, ButtonLabel = LocalizedStringID.Structure_Action_Cancel } },
				{ GrazerCapability.CancelSkinning, new GrazerButtonDetails{ ButtonType = SelectionOptionsButtonType.Cancel, ButtonLabel = LocalizedStringID.Structure_Action_Cancel } },
				{ GrazerCapability.CancelTrading, new GrazerButtonDetails{ ButtonType = SelectionOptionsButtonType.Cancel, ButtonLabel = LocalizedStringID.Structure_Action_Cancel } },
			};

		public GrazerOptionsPanel(GamePanelManager panelManager) : base (panelManager, GamePanelType.GrazerOptionsPanel)
		{			
			// The grid is found even if inactive, and its first child serves as the template for
			// every button.
			Transform widget = TransformHelpers.FindIncludingInactive(Transform, "GrazerOptionsPanel");
		
			m_buttonGrid = widget.GetComponent<UIGridExtended>();
		
			m_optionsButtons.Clear();

			GameObject buttonPrefab = widget.GetChild(0).gameObject;
			// Slot 0 reuses the template itself and slots 1 to 7 are clones added under the same
			// grid, so the grid ends with MaxOptions (8) buttons named "0" to "7". All slots start
			// inactive, and both click callbacks route back here so FindOptionsButton can map the
			// GameObject to its slot.
			for(int i = 0;i < MaxOptions; i++)
			{
				GameObject button = (i > 0) ? NGUITools.AddChild(widget.gameObject, buttonPrefab) : buttonPrefab;
				button.name = i.ToString();
				
				SelectedCellOptionsButton cellButton = new SelectedCellOptionsButton(this, button);
				cellButton.Active = false;
				cellButton.GameObject.GetComponent<UIButtonClick>().OnClicked = OnButtonClicked;
				cellButton.GameObject.GetComponent<UIButtonClick>().OnClickedDisabled = OnButtonClickedDisabled;

				m_optionsButtons.Add(cellButton);
			}
		}

		public override bool CanHandle(GridCell cell)
		{
			// Evaluating with GrazerCapability.None asks only whether the cell is a grazer target
			// at all, without checking any particular action.
			return PlayerActionEvaluator.EvaluateGrazerAction(ClientRealmState, cell, GrazerCapability.None).Capable;
		}

		public override void PostRealmDeserialization(int messageID)
		{
			// The pending-ack marker is cleared when nothing was pending or when this message
			// acknowledges the last order; an unrelated message leaves it set. The buttons are
			// rebuilt in every case so they follow the new realm state.
			if(m_waitingAckID == NotWaitingAck || m_waitingAckID == messageID)
			{
				m_waitingAckID = NotWaitingAck;
			}

			SetupButtons();
		}

		public override bool OnGridCellClicked(ClientGridCell clickedCell)
		{		
			// This panel does not consume plain cell clicks; it only reacts to icon clicks.
			return false;
		}

		public override bool OnGridCellIconClicked(ClientGridCell clickedCell)
		{
			// don't allow selection of same cell
			if(clickedCell == m_selectedCell)
				return false;

			bool res = false;

			// must be over the cell where the icon is showing
			m_secondaryCell = clickedCell;
			// An order is issued only when the tapped cell carries one of the action icons.
			// m_secondaryCell is updated either way, so it holds the last tapped cell.
			if(m_activeActionCells.Contains(clickedCell))
			{
				IssueServerGrazerOrder(m_activeCapability, m_selectedCell, m_secondaryCell);
				res = true;
			}

			// whenever we touch a selected cell (with, or without an action icon) - consume the following finger-up even
			ClientRealmState.DismissNextFingerUp = false;
			
			return res;
		}

		public override void SetupAndShow(ClientGridCell cell)
		{
			// check capability
			bool closeMenu = true;
			// Reopening on the same visible cell while a capability is active keeps the current
			// state if ShowCapabilityActionCells reports target cells. Any other call resets the
			// panel to the main state.
			if(IsVisible && m_selectedCell == cell && m_activeCapability != GrazerCapability.None)
			{
				// close the menu if there are no valid targets for the capability
				closeMenu = (ShowCapabilityActionCells(m_activeCapability) <= 0);
			}

			// reset panel back to its initial state
			if(closeMenu)
			{
				PanelState = PanelState.Main;
				ShowCapabilityActionCells(GrazerCapability.None);	// cancel capability
				GamePanelManager.ConstructionPopupPanel.Hide(false);
			}
			
			// show options
			Show(false);
			// m_selectedCell is assigned before SetupButtons because every capability evaluation
			// reads it.
			m_selectedCell = cell;
			SetupButtons();
		}

		private void UpdateButtonStates()
		{
			// Only refreshes the Enabled flags of slots that have a capability. Labels, types and
			// counts stay as SetupButtons left them, the grid is not repositioned, and slots
			// beyond the capability list are hidden.
			List<GrazerCapability> capabilities = GetCapabilities();
			for (int i = 0; i < m_optionsButtons.Count; i++)
			{
				bool existingButton = (i < capabilities.Count);
				if(existingButton)
				{
					m_optionsButtons[i].Enabled = !ClientRealmState.UIManager.IsButtonDisabled(m_optionsButtons[i].UIButton.gameObject)
												&& PlayerActionEvaluator.EvaluateGrazerAction(ClientRealmState, m_selectedCell, capabilities[i]).CanPerform;
				}
				else
					m_optionsButtons[i].Active = false;
			}
		}

		private void SetupButtons()
		{
			// Slot i gets the i-th entry from GetCapabilities, so buttons appear in the numeric
			// order of the capability values. For example, if only values 2 and 5 are capable,
			// slot 0 shows 2, slot 1 shows 5, and slots 2 to 7 are hidden.
			List<GrazerCapability> capabilities = GetCapabilities();
			for (int i = 0; i < m_optionsButtons.Count; i++)
			{
				bool existingButton = (i < capabilities.Count);
				if(existingButton)
				{
					InitialiseButton(m_optionsButtons[i], capabilities[i]);
				}
				else
					m_optionsButtons[i].Active = false;
			}

			// Lays the grid out again after slots were shown or hidden, so inactive buttons leave
			// no gaps.
			m_buttonGrid.Reposition();		
		}

		private List<GrazerCapability> GetCapabilities()
		{			
			List<GrazerCapability> visibleCapabilities = new List<GrazerCapability>();
			// Evaluates the capability values 0 to 6 in ascending order and keeps those the
			// evaluator reports as Capable. The list is rebuilt on every call, and only its first
			// MaxOptions entries get a button.
			int capabilitiesCount = 7;
			for (int i = 0; i < capabilitiesCount; i++)
			{
				if(PlayerActionEvaluator.EvaluateGrazerAction(ClientRealmState, m_selectedCell, (GrazerCapability)i).Capable)
				{
					visibleCapabilities.Add((GrazerCapability)i);
				}
			}

			return visibleCapabilities;
		}

		private void InitialiseButton(SelectedCellOptionsButton button, GrazerCapability capability)
		{
			// The capability is stored on the button as an int, and the click handlers cast it
			// back.
			button.Capability = (int)capability;
			PlayerActionEvaluatorResult capabilityEvaluatorResult = PlayerActionEvaluator.EvaluateGrazerAction(ClientRealmState, m_selectedCell, capability);

			// Active must be set before Enabled, because the Active setter resets Enabled to false
			// whenever visibility changes and would undo an earlier Enabled assignment.
			button.Active = capabilityEvaluatorResult.Capable;
			if(button.Active)
			{
				GrazerButtonDetails buttonDetails = GetCapabilityButtonDetails(ClientRealmState, capability);
				if(buttonDetails != null)
				{
					button.Name = LanguageManager.GetLocalizedString(buttonDetails.ButtonLabel);
					button.ButtonType = buttonDetails.ButtonType;
					button.Count = buttonDetails.ButtonCount;
					// A button can be pressed only if the UI manager has not disabled its
					// GameObject and the evaluator says the action can be performed now. A capable
					// but unperformable action stays visible but disabled, and presses on it go to
					// OnButtonClickedDisabled.
					button.Enabled = !ClientRealmState.UIManager.IsButtonDisabled(button.UIButton.gameObject)
									 && capabilityEvaluatorResult.CanPerform;
				}
			}
		}

		private void OnButtonClicked(GameObject button)
		{
			SelectedCellOptionsButton cellButton = FindOptionsButton(button);

			if(cellButton != null)
			{
				// A press is first offered to ProcessCapabilityLocalAction. Only if that declines
				// does it become a server order, sent either at once or after switching to a state
				// that waits for a second cell through OnGridCellIconClicked.
				GrazerCapability capability = (GrazerCapability)cellButton.Capability;

				//are we requesting a server action, or a local-state change ?
				if(!ProcessCapabilityLocalAction(capability))
				{
					PanelState nextPanelState = CapabilitiesActivePanelState(capability);
					if(nextPanelState != PanelState.Main)
					{
						// does the capability require second selection  - don't issue server order until then
						PanelState = nextPanelState;
						ShowCapabilityActionCells(capability);
					}
					else
					{
						IssueServerGrazerOrder(capability, m_selectedCell, m_secondaryCell);
					}
				}
			}
		}

		/// <summary>
		/// Records the capability so later icon clicks can use it, and returns 0 as the number of
		/// target cells shown.
		/// </summary>
		private int ShowCapabilityActionCells(GrazerCapability capability)
		{
			m_activeCapability = capability;
			return 0;
		}
		
		private void OnButtonClickedDisabled(GameObject button)
		{
			SelectedCellOptionsButton cellButton = FindOptionsButton(button);

			if(cellButton != null)
			{
				// Re-evaluates the capability to explain why it cannot be performed. The first
				// error is shown as a message, and any blocking cells named by the evaluator are
				// highlighted, with BlockingLower passed through to the UI manager.
				PlayerActionEvaluatorResult capabilityEvaluatorResult = PlayerActionEvaluator.EvaluateGrazerAction(ClientRealmState, m_selectedCell, (GrazerCapability)cellButton.Capability);
				ClientRealmState.ShowMessage(capabilityEvaluatorResult.FirstError, false, 0f, true);

				if(capabilityEvaluatorResult.BlockingCells != null && capabilityEvaluatorResult.BlockingCells.Count > 0)
				{
					m_uiManager.SetTerrainChangeBlockingCells(capabilityEvaluatorResult.BlockingCells, capabilityEvaluatorResult.BlockingLower, true);
				}
			}
		}

		private PanelState CapabilitiesActivePanelState(GrazerCapability capability)
		{
			// Main means the order needs no second cell and is sent at once.
			PanelState panelState = PanelState.Main;
			
			switch(capability)
			{
				default:
					panelState = PanelState.Main;
				break;
			}
			
			return panelState;
		}

		private SelectedCellOptionsButton FindOptionsButton(GameObject button)
		{
			// Linear search over the slots by GameObject identity. It returns null for an object
			// that is not one of this panel's buttons, and the callers then ignore the click.
			foreach(SelectedCellOptionsButton cellButton in m_optionsButtons)
			{
				if(cellButton.GameObject == button)
				{
					return cellButton;
				}
			}
			
			return null;
		}

		private void IssueServerGrazerOrder(GrazerCapability capability, GridCell primaryCell, GridCell secondaryCell = null)
		{
			// The order fields are joined with semicolons: order type, capability, primary X and
			// Y, then secondary X and Y, or -1 for each when there is no secondary cell. For
			// example, a primary cell at (3,5) with no secondary cell ends the string with
			// 3;5;-1;-1.
			string orderString = string.Format("{0};{1};{2};{3};{4};{5}", RealmClientOrderType.GrazerAction, capability, primaryCell.X, primaryCell.Y, 
				(secondaryCell != null) ? secondaryCell.X : -1,
				(secondaryCell != null) ? secondaryCell.Y : -1);
			
			// The ack ID returned for this message is stored so PostRealmDeserialization can tell
			// when the server has answered this order.
			int lastAckID = ClientRealmState.ClientRealm.SendClientMessage(orderString);
			BeginWaitingForServerUpdate(lastAckID);

			GrazerButtonDetails buttonDetails = GetCapabilityButtonDetails(ClientRealmState, capability);
			// A sound plays only when the sound engine returned a name for this capability.
			if(!string.IsNullOrEmpty(buttonDetails.ButtonSound))
				SoundEngine.TriggerUISound(buttonDetails.ButtonSound);

			// Straight after sending, re-evaluates the enabled state of each button that has a
			// capability against the current client state.
			UpdateButtonStates();
		}

		private void BeginWaitingForServerUpdate(int ackIDToWaitFor) {
			m_waitingAckID = ackIDToWaitFor;
		}

		private void HideOptionsButtons()
		{
			// Each Active change here also disables the button.
			foreach(SelectedCellOptionsButton cellButton in m_optionsButtons)
			{
				cellButton.Active = false;
			}
		}

		private bool ProcessCapabilityLocalAction(GrazerCapability capability)
		{
			// Returns true when the capability was handled on the client, which stops
			// OnButtonClicked from sending an order.
			bool localAction = false;
			switch(capability)
			{
				default:
					break;
			}

			return localAction;
		}

		private GrazerButtonDetails GetCapabilityButtonDetails(ClientRealmState realmState, GrazerCapability capability)
		{
			// Returns null for capabilities absent from the table. For present ones, the shared
			// static entry is updated in place with the current count and sound before it is
			// returned, so its values belong to the most recent lookup.
			if(!CapabilityButtonDetails.ContainsKey(capability))
				return null;

			GrazerButtonDetails buttonDetails = CapabilityButtonDetails[capability];
			buttonDetails.ButtonCount = GetCapabilityButtonCount(capability);
			buttonDetails.ButtonSound = SoundEngine.GetGrazerActionButtonSound(capability.ToString());
			return buttonDetails;
		}

		private int GetCapabilityButtonCount(GrazerCapability capability)
		{
			switch(capability)
			{
				// Only Complete shows a count, taken from the selected cell's SpeedupCost; a cost
				// of 25 puts "25" on the button. Every other capability returns 0, which hides the
				// count label.
				case GrazerCapability.Complete:
					return m_selectedCell.SpeedupCost;
				default:
					break;
			}
			return 0;
		}
	}
}
