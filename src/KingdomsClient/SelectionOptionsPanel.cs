/*
 * Base for selection option panels. It holds the button slots, the selected, secondary and last
 * selected cells, the panel state, and the ack ID of the last order still awaiting the server. It
 * also manages the set of cells showing action icons: ShowActionCells clears the old icons before
 * drawing new ones, and Hide resets the state, moves the selection into m_lastSelectedCell and
 * clears the icons.
 */
using KingdomsRealm;
using System.Collections.Generic;

namespace KingdomsClient
{
	public abstract class SelectionOptionsPanel : GamePanel
	{
		protected const int MaxOptions = 8;
		/// <summary>
		/// int.MinValue marks that no server acknowledgement is awaited.
		/// </summary>
		protected const int NotWaitingAck = -2147483648;
		protected UIGridExtended m_buttonGrid;
		protected HashSet<GridCell> m_activeActionCells = new HashSet<GridCell>();
		protected IconType m_actionCellsIconType;
		protected PanelState PanelState {get; set;}

		protected int m_waitingAckID = NotWaitingAck;
		protected readonly List<SelectedCellOptionsButton> m_optionsButtons = new List<SelectedCellOptionsButton>();
		
		protected ClientGridCell m_selectedCell;
		protected ClientGridCell m_secondaryCell;
		protected ClientGridCell m_lastSelectedCell;
		
		protected SelectionOptionsPanel(GamePanelManager panelManager, GamePanelType panelType) : base(panelManager, panelType)
		{
		}

		public virtual bool ShowCellHeights{
			get { return false; }
		}

		public GridCell Cell{
			get { return m_selectedCell; }
		}

		public bool IsShowingActionIcons {
			get {return m_activeActionCells.Count > 0;}
		}

		public bool IsShowingActionIconOnCell(GridCell cell)
		{
			return m_activeActionCells.Contains(cell);
		}

		public bool ChangeSelectionAllowed {
			get {return PanelState == PanelState.Main || PanelState == PanelState.Upgrade || PanelState == PanelState.Exchange;}
		}

		/// <summary>
		/// Entering a new state drops any secondary cell picked in the previous state and hides the
		/// construction popup.
		/// </summary>
		public void SetState(PanelState newState)
		{
			PanelState = newState;
			m_secondaryCell = null;
			GamePanelManager.ConstructionPopupPanel.Hide(false);
		}
		public abstract void SetupAndShow(ClientGridCell cell);

		public override void Hide(bool fade = false)
		{
			// Hiding an already hidden panel does nothing, so m_lastSelectedCell is not
			// overwritten.
			if(m_state != StateType.Hidden)
			{
				PanelState = PanelState.Main;
				if(m_selectedCell != null)
				{
					m_lastSelectedCell = m_selectedCell;
					m_selectedCell = null;
				}
				
				ShowActionCells(false);
				GamePanelManager.ConstructionPopupPanel.Hide(false);

				base.Hide(fade);
			}
		}
		
		public abstract bool CanHandle(GridCell cell);

		public abstract bool OnGridCellClicked(ClientGridCell cell);
		
		public abstract bool OnGridCellIconClicked(ClientGridCell cell);

		protected int ShowActionCells(bool show, IconType actionIcon = IconType.None, HashSet<GridCell> cells = null)
		{
			// A request to show icons with no selection returns 0 and leaves the existing icons in
			// place.
			if(m_selectedCell == null && show)
				return 0;

			// erase the previous action cells
			ClearActionIcons();
				
			if(show)
			{
				// New cells are adopted only when the selected cell has a structure. Otherwise the
				// set stays empty after clearing, and the count returned is 0.
				if(m_selectedCell.HasStructure)
				{
					m_activeActionCells = cells;
					m_actionCellsIconType = actionIcon;
					ShowActionIcons();
				}
			}
			else
			{
				// remove action icon state
				m_actionCellsIconType = IconType.None;
			}
			
			return m_activeActionCells != null ? m_activeActionCells.Count : 0;
		}

		protected virtual void ShowActionIcons()
		{
			foreach(GridCell cell in m_activeActionCells)
			{
				// ConnectPath icons are drawn as arrows from the selected cell to each target;
				// other types place a plain icon on the target cell.
				if(m_actionCellsIconType == IconType.ConnectPath)
				{
					ClientRealmState.ShowArrowIcon(m_selectedCell, cell, IconTypeInfo.GetIconSpriteName(m_actionCellsIconType));
				}
				else
				{
					GamePanelManager.UIManager.ShowCellActionIcon((ClientGridCell)cell, m_actionCellsIconType);
				}
			}
		}

		protected virtual void ClearActionIcons()
		{
			// Icons are removed by the sprite name of the current icon type, so this must run
			// before m_actionCellsIconType changes, as it does in ShowActionCells.
			foreach(ClientGridCell cell in m_activeActionCells)
			{
				GamePanelManager.UIManager.TryRemoveGridCellIcon(cell, IconTypeInfo.GetIconSpriteName(m_actionCellsIconType));
			}

			m_activeActionCells.Clear();
		}
	}
}
