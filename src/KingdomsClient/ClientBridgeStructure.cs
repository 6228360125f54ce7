/*
 * Chooses and places a bridge model for a cell from its bridge piece type and path direction. It
 * rebuilds the model only when the piece type or the cached rotation changes. When the display is
 * created, each neighbouring bridge lying on the same path axis is asked to re-evaluate its own
 * piece, because its piece type is worked out from its surroundings. On destroy, the bridge
 * connections are removed and the cache is reset, so a later display rebuild starts fresh.
 */
using System;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public class ClientBridgeStructure : ClientStructure
	{
		private BridgePiece m_currentBridgePiece;
		/// <summary>
		/// -1 never matches a real direction, so the first TrySetModel call always builds a model.
		/// </summary>
		private int m_currentModelRotation = -1;

		public ClientBridgeStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell)
		{
		}

		public override void CreateDisplay()
		{
			base.CreateDisplay();

			TrySetModel(GridCell.PathDirection);

			foreach (GridCell neighbor in GridCell.Neighbours)
			{
				if (neighbor.IsBridge)
				{
					int direction = neighbor.PathDirection;
					if (direction == GridCell.PathDirection || direction == HexDirection.Opposite(GridCell.PathDirection))
					{
						((ClientBridgeStructure)neighbor.Structure).TrySetModel(neighbor.PathDirection);
					}
				}
			}
		}

		public override void DestroySelf()
		{
			ClientRealmState.RemoveAllBridgeConnection(ClientGridCell);
			// Resetting the cache forces the next TrySetModel to instantiate a model again instead
			// of treating the old one as current.
			m_currentBridgePiece = BridgePiece.None;
			m_currentModelRotation = -1;

			base.DestroySelf();
		}

		public override void PositionModel()
		{
			if (Model != null)
			{
				Vector3 position = ((ClientGridCell)GridCell).Position;
				// The height is pinned to one cell level rather than the cell's own height, so
				// every bridge deck sits at the same height.
				position.y = ClientRealm.TerrainSettings.CellLevelHeight * 1.0F;
				Model.transform.position = position + m_modelOffset;
			}
		}

		private bool TrySetModel(int direction)
		{
			BridgePiece bridgePiece = DetermineBridgePieceType(GridCell, direction);

			if (bridgePiece != m_currentBridgePiece || GridCell.PathDirection != m_currentModelRotation)
			{
				GameObject prefab = ClientRealm.PathSettingsQuality.GetBridgePrefab(bridgePiece);
				if (prefab == null)
				{
					return false;
				}

				ChangeModel(UnityEngine.Object.Instantiate(prefab));
				Model.transform.parent = ClientGridCell.GroupNode;

				// C# % keeps the sign, so a Unity angle below 90 gives a negative yaw; for
				// example, 30 becomes -60, which Unity accepts as an equivalent rotation.
				int angleDeg = (HexDirection.ToUnityDegrees(GridCell.PathDirection) - 90) % 360;
				Model.transform.rotation = new Quaternion { eulerAngles = new Vector3(0.0F, angleDeg % 360, 0.0F) };

				// The scaffolding is turned to match the new model, so that construction visuals
				// line up with it.
				if (m_scaffolding != null)
				{
					m_scaffolding.transform.rotation = Model.transform.rotation;
				}

				PositionModel();

				// Tower updates receive the newly positioned model, so this call has to follow
				// PositionModel.
				ClientRealmState.UpdateBridgeTowers(ClientGridCell, Model);

				m_currentBridgePiece = bridgePiece;
				m_currentModelRotation = GridCell.StructureOrientation;

				// A replaced model loses any earlier darkening, so it is applied again while the
				// cell is still under construction.
				if (GridCell.IsBeingConstructed)
				{
					SetDarkenedLook(true);
				}

				return true;
			}
			return false;
		}
	}
}
