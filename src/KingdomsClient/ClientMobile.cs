/*
 * Gives client-side mobiles typed access to the realm state and cell, a factory, and a progress
 * bar. The factory maps a MobileType to a concrete mobile. The progress bar appears while the
 * mobile is being processed and follows its exclusive cell action. CreateDisplay and each frame
 * step refresh the bar, and DestroySelf removes it. InitialiseStates reads token-tagged state
 * blocks from text until an end or unknown token.
 */
using System;
using System.IO;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public abstract class ClientMobile : SharedMobile
	{
		private GridCellProgressBar m_progressDisplay;

		protected ClientMobile(RealmState realmState, GridCell gridCell) : base(realmState, gridCell)
		{
		}

		public ClientRealmState ClientRealmState
		{
			get { return RealmState as ClientRealmState; }
		}

		public ClientGridCell ClientGridCell
		{
			get { return GridCell as ClientGridCell; }
		}

		public bool IsGrowingWool
		{
			get { return ClientRealmState.CellHasActiveAction(GridCell, CellActionType.ProducingWool); }
		}

		public abstract MobileType Type { get; }

		public abstract bool MovingBetweenCells { get; }

		/// <summary>
		/// Only the progress bar is cleaned up here; subclasses call this and then tear down their
		/// own models.
		/// </summary>
		public override void DestroySelf()
		{
			RemoveProgressDisplay();
		}

		public virtual void CreateDisplay()
		{
			UpdateProgressDisplay();
		}

		public static float TerrainHeight(Vector3 position, ClientGridCell cell)
		{
			// The probe starts 10 units above the given position before HeightCorrect sets its y
			// to the terrain height.
			Vector3 sourcePosition = position + Vector3.up * 10.0F;
			RealmWorldRendering.HeightCorrect(ref sourcePosition);

			return sourcePosition.y;
		}

		/// <summary>
		/// Returns null for any type other than Sheep or Cattle.
		/// </summary>
		public static ClientMobile Create(ClientGridCell cell, MobileType type, ClientRealmState realmState)
		{
			switch (type)
			{
				case MobileType.Sheep:
					return new ClientSheepMobile(realmState, cell);

				case MobileType.Cattle:
					return new ClientCattleMobile(realmState, cell);

				default:
					return null;
			}
		}

		public void UpdateProgressBarPosition()
		{
			if (m_progressDisplay != null)
			{
				Vector3 gridCellPosition = ClientGridCell.NGUIPosition(UIAnchor.Side.Center);
				m_progressDisplay.Position = gridCellPosition;
			}
		}

		public abstract Vector3 Position { get; }

		public virtual void FrameStepUpdate(float deltaRealtime)
		{
			UpdateProgressDisplay();
		}

		public abstract bool Contains(Vector3 groundPosition);

		/// <summary>
		/// Each token selects a block: Common reinitialises the existing state, and Grazer replaces
		/// the state with a fresh one. StatesEnd or any unrecognised token stops reading and
		/// returns true.
		/// </summary>
		protected override bool InitialiseStates(RealmState realmState, GridCell cell, TextReader reader)
		{
			while (true)
			{
				Token token = (Token)ParsingHelpers.ReadTokenChar<Token>(reader);
				switch (token)
				{
					case Token.Common:
						m_commonState.Initialise(realmState, reader, null);
						break;

					case Token.Grazer:
						m_grazerState = new GrazerState();
						m_grazerState.Initialise(realmState, reader, null);
						break;
					case Token.StatesEnd:
						return true;

					default:
						return true;
				}
			}
		}

		/// <summary>
		/// While processing, the bar tracks the exclusive action on the cell; otherwise it is
		/// destroyed, so it is recreated when processing starts again.
		/// </summary>
		private void UpdateProgressDisplay()
		{
			if (IsBeingProcessed)
			{
				CellAction cellAction = RealmState.GetExclusiveCellAction(GridCell, CellActionType.None);
				SetProgressDisplay(cellAction);
			}
			else
			{
				RemoveProgressDisplay();
			}
		}

		private void RemoveProgressDisplay()
		{
			if (m_progressDisplay != null)
			{
				m_progressDisplay.Destroy();
				m_progressDisplay = null;
			}
		}

		private void SetProgressDisplay(CellAction cellAction)
		{
			float progress = cellAction.Progress;
			float timeRemaining = cellAction.TimeRemaining;

			ClientRealmUISetup uiSettings = ClientRealm.RealmUISettings;

			if (m_progressDisplay == null)
			{
				// The bar is created once, named after the first action's type, and then reused
				// for later updates.
				m_progressDisplay = new GridCellProgressBar("Mobile Progress for " + cellAction.CellActionType);
			}

			m_progressDisplay.PixelWidth = uiSettings.UIConstructionProgressBarWidth;
			// The fill is kept at least 4 pixels wide; with a width of 200, the minimum value is
			// 0.02.
			m_progressDisplay.Value = Mathf.Max(4.0F / (float)uiSettings.UIConstructionProgressBarWidth, progress);
			Color color = uiSettings.UIConstructionProgressBarColourInfinite;

			const float SecondsInHour = 60 * 60;
			float hoursRemaining = timeRemaining / SecondsInHour;

			// Picks the colour for the smallest bracket the remaining time fits: 5 hours uses the
			// 8-hour colour, and anything over 24 hours keeps the infinite colour.
			if (hoursRemaining <= 1.0F)
			{
				color = uiSettings.UIConstructionProgressBarColourUpto1Hour;
			}
			else if (hoursRemaining <= 8.0F)
			{
				color = uiSettings.UIConstructionProgressBarColourUpto8Hours;
			}
			else if (hoursRemaining <= 24.0F)
			{
				color = uiSettings.UIConstructionProgressBarColourUpto1Day;
			}

			m_progressDisplay.Colour = color;

			UpdateProgressBarPosition();
		}
	}
}
