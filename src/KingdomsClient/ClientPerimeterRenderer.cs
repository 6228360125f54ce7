/*
 * Creates and destroys Unity models for walls on the edge between two hex cells, and joint pieces
 * at the corners where three cells meet. Walls are keyed by HexGrid's two-cell index and joints by
 * its three-cell index, and these two dictionaries are the only record of which models exist. A
 * joint is placed only when at least one of its three walls is already recorded, so
 * UpdatePerimeterModel must run for a wall before UpdateJoint can give it corners.
 * DestroyPerimeterModel removes a wall together with both joints at its ends.
 */
using System.Collections.Generic;
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
{
	public class ClientPerimeterRenderer
	{
		/// <summary>
		/// Keeps the perimeter type with the instance so that AddJointModel can refuse to replace a
		/// joint with one of lower type.
		/// </summary>
		private class JointModel
		{
			public readonly PerimeterType Type;
			public readonly GameObject Model;

			public JointModel(PerimeterType type, GameObject model)
			{
				Type = type;
				Model = model;
			}
		}

		private readonly HexGrid m_hexGrid;
		private readonly Dictionary<ulong, JointModel> m_jointModels = new Dictionary<ulong, JointModel>();
		private readonly Dictionary<uint, GameObject> m_wallModels = new Dictionary<uint, GameObject>();

		public ClientPerimeterRenderer(HexGrid hexGrid)
		{
			m_hexGrid = hexGrid;
		}

		public void UpdatePerimeterModel(ClientGridCell cellA, ClientGridCell cellB)
		{
			if (cellA == null || cellB == null)
				return;

			// The perimeter type is read from cellA's side facing cellB.
			PerimeterType type = cellA.GetPerimeter(cellA.DirectionTo(cellB, true));
			if (type == PerimeterType.None)
				return;

			// Slopes that touch a river cell get no model.
			if ((cellA.IsRiver || cellB.IsRiver) && type == PerimeterType.Slope)
				return;

			AddPerimeterModel(type, cellA, cellB);
		}

		public void UpdateJoint(uint wallIndex)
		{
			AddJoint(wallIndex);
		}

		public void DestroyPerimeterModel(uint index)
		{
			if (m_wallModels.ContainsKey(index))
			{
				GridCell cellA, cellB;
				m_hexGrid.GetCellPairFromPerimeterIndex(index, out cellA, out cellB);

				// The two end joints are removed only when a direction is found (d >= 0), but the
				// wall model is destroyed in either case.
				int d = cellA.DirectionTo(cellB, true);
				if (d >= 0)
				{
					// The neighbours at d-1 and d+1 (for example 5 and 1 when d is 0) each meet
					// cellA and cellB at one end of the shared edge, so they name the two joints.
					GridCell cellL = cellA.NeighboursIncludingHardLocked[(d + 5) % 6];
					GridCell cellR = cellA.NeighboursIncludingHardLocked[(d + 1) % 6];
					ulong leftJoint = HexGrid.GetUniqueIndexOfCells(cellA, cellB, cellL);
					ulong rightJoint = HexGrid.GetUniqueIndexOfCells(cellA, cellB, cellR);
					RemoveJoint(leftJoint);
					RemoveJoint(rightJoint);
				}

				UnityEngine.Object.Destroy(m_wallModels[index]);
				m_wallModels.Remove(index);
			}
		}

		public GameObject GetWallModel(uint index)
		{
			return m_wallModels.ContainsKey(index) ? m_wallModels[index] : null;
		}

		private void RemoveJoint(ulong jointIndex)
		{
			if (m_jointModels.ContainsKey(jointIndex))
			{
				UnityEngine.Object.Destroy(m_jointModels[jointIndex].Model);
				m_jointModels.Remove(jointIndex);
			}
		}

		private void AddPerimeterModel(PerimeterType type, GridCell cellA, GridCell cellB)
		{
			if (cellA == null || cellB == null || (type == PerimeterType.None))
				return;

			int d;
			ClientGridCell cellC;
			// Picks the anchor cell cellC and the direction d from it to the other cell: the
			// higher level for slopes, the larger Invader value for barricades, and otherwise the
			// town side, falling back to cellB when both or neither are towns.
			switch (type)
			{
				case PerimeterType.Slope:
					if (cellA.Level > cellB.Level)
					{
						cellC = (ClientGridCell)cellA;
						d = cellA.DirectionTo(cellB, true);
					}
					else
					{
						cellC = (ClientGridCell)cellB;
						d = cellB.DirectionTo(cellA, true);
					}
					break;

				case PerimeterType.BarricadeWall:
					if (cellA.Invader > cellB.Invader)
					{
						cellC = (ClientGridCell)cellA;
						d = cellA.DirectionTo(cellB, true);
					}
					else
					{
						cellC = (ClientGridCell)cellB;
						d = cellB.DirectionTo(cellA, true);
					}
					break;

				default:
					if (cellA.IsTown && !cellB.IsTown)
					{
						cellC = (ClientGridCell)cellA;
						d = cellA.DirectionTo(cellB, true);
					}
					else
					{
						cellC = (ClientGridCell)cellB;
						d = cellB.DirectionTo(cellA, true);
					}
					break;
			}

			if (d >= 0)
			{
				// An edge that already has a model is left alone, so repeated updates create
				// nothing new.
				uint index = HexGrid.GetUniqueIndexOfCells(cellA, cellB);
				if (m_wallModels.ContainsKey(index))
					return;

				// Castle takes precedence over harbour, and harbour over bridge; anything else
				// stays Random.
				PerimeterVariation variation = PerimeterVariation.Random;
				if (cellA.IsCastle || cellB.IsCastle)
					variation = PerimeterVariation.Castle;
				else if (cellA.IsHarbour && cellB.DirectionTo(cellA, true) == cellA.StructureOrientation
					|| cellB.IsHarbour && cellA.DirectionTo(cellB, true) == cellB.StructureOrientation)
					variation = PerimeterVariation.Harbour;
				else if (IsBridgeEnd(cellA, cellB))
					variation = PerimeterVariation.Bridge;

				GameObject model = ClientRealm.PerimeterSettings.GetPerimeterModel(type, d, (int)index, variation);
				if (model != null)
				{
					// The model is always parented to cellA's group node, even when it is anchored
					// on cellB.
					model.transform.parent = ((ClientGridCell)cellA).GroupNode;
					// Placed on the shared edge: the anchor's position plus half a cell width
					// along d, with the height from GetWallHeightOffset.
					model.transform.position = cellC.Position2D + GetWallHeightOffset((ClientGridCell)cellA, (ClientGridCell)cellB, d, type);
					model.name += index;

					// On a gatehouse, only the low child is shown when the anchor is not a town,
					// and only the high child when it is.
					if (type == PerimeterType.GatehouseWall)
					{
						Transform lowGatehouse = TransformHelpers.FindIncludingInactive(model.transform, "RE_wall_gatehouse_low");
						if (lowGatehouse != null)
							lowGatehouse.gameObject.SetActive(!cellC.IsTown);
						Transform highGatehouse = TransformHelpers.FindIncludingInactive(model.transform, "RE_wall_gatehouse_high");
						if (highGatehouse != null)
							highGatehouse.gameObject.SetActive(cellC.IsTown);
					}

					if ((cellA.HasWater || cellB.HasWater) && (cellA.CanReflection(1) || cellB.CanReflection(1)))
						GameObjectHelpers.SetLayerRecursively(model, UnityEngine.LayerMask.NameToLayer("Reflection"));

					m_wallModels.Add(index, model);
				}
			}
		}

		/// <summary>
		/// True when one cell is a bridge and the other is a non-base town lying along the bridge's
		/// path direction or its opposite. If both cells are bridges, cellA counts as the bridge.
		/// </summary>
		private static bool IsBridgeEnd(GridCell cellA, GridCell cellB)
		{
			GridCell bridge = cellA.IsBridge ? cellA : cellB.IsBridge ? cellB : null;
			GridCell town = cellA.IsNonBaseTown ? cellA : cellB.IsNonBaseTown ? cellB : null;
			bool isEnd = bridge != null && town != null;
			return isEnd && (bridge.Neighbours[bridge.PathDirection] == town || bridge.Neighbours[HexDirection.Opposite(bridge.PathDirection)] == town);
		}

		static private Vector3 GetWallHeightOffset(ClientGridCell cellA, ClientGridCell cellB, int direction, PerimeterType type)
		{
			// Half the total cell width along the direction reaches the shared edge. The y value
			// is then replaced by the lower height for slopes and the higher height otherwise; for
			// example, heights 2 and 5 give 2 for a slope and 5 for a wall.
			Vector3 directionVector = ClientHexDirection.HexDirectionVector(direction) * ClientRealm.TerrainSettings.CellTotalWidth * 0.5f;
			switch (type)
			{
				case PerimeterType.Slope:
					directionVector.y = Mathf.Min(cellA.Height, cellB.Height);
					break;

				default:
					directionVector.y = Mathf.Max(cellA.Height, cellB.Height);
					break;
			}
			return directionVector;
		}

		private void AddJoint(uint wallIndex)
		{
			GridCell cellA, cellB;
			m_hexGrid.GetCellPairFromPerimeterIndex(wallIndex, out cellA, out cellB);

			PerimeterType perimeterType = m_hexGrid.GetPerimeter(cellA, cellB);
			if (perimeterType != PerimeterType.None)
			{
				// The cells are swapped only when cellB alone is a town, so afterwards cellA is
				// the town whenever either cell is one.
				if (!cellA.IsTown && cellB.IsTown)
				{
					GridCell temp = cellB;
					cellB = cellA;
					cellA = temp;
				}

				int d = cellA.DirectionTo(cellB, true);
				if (d >= 0)
				{
					int leftOffset = (d + 5) % 6;
					GridCell cellL = cellA.NeighboursIncludingHardLocked[leftOffset];
					if (cellL != null)
						AddJointModel(perimeterType, cellA, cellB, cellL);

					// The right joint passes cellB first. CreateJointModel rotates the
					// first-to-second direction by a fixed 30 degrees from the first cell, so
					// swapping the pair lands on the point-symmetric corner at the other end of
					// the edge.
					int rightOffset = (d + 1) % 6;
					GridCell cellR = cellA.NeighboursIncludingHardLocked[rightOffset];
					if (cellR != null)
						AddJointModel(perimeterType, cellB, cellA, cellR);
				}
			}
		}

		private void AddJointModel(PerimeterType type, GridCell cellA, GridCell cellB, GridCell cellC)
		{
			// Slope joints are skipped when any two of the three cells differ in level and both
			// hold water.
			if (type == PerimeterType.Slope && (cellA.Level != cellB.Level && cellA.HasWater && cellB.HasWater
				|| cellB.Level != cellC.Level && cellB.HasWater && cellC.HasWater
				|| cellA.Level != cellC.Level && cellA.HasWater && cellC.HasWater))
				return;

			// Outer and gatehouse wall joints are skipped next to any castle cell that has
			// finished construction.
			if ((type == PerimeterType.OuterWall || type == PerimeterType.GatehouseWall)
				&& (cellA.IsCastle && !cellA.IsBeingConstructed
				|| cellB.IsCastle && !cellB.IsBeingConstructed
				|| cellC.IsCastle && !cellC.IsBeingConstructed))
				return;

			uint abIndex = HexGrid.GetUniqueIndexOfCells(cellA, cellB);
			uint acIndex = HexGrid.GetUniqueIndexOfCells(cellA, cellC);
			uint bcIndex = HexGrid.GetUniqueIndexOfCells(cellB, cellC);
			// At least one of the three edges meeting at this corner must already have a wall
			// model.
			if (!m_wallModels.ContainsKey(abIndex) && !m_wallModels.ContainsKey(acIndex) && !m_wallModels.ContainsKey(bcIndex))
				return;

			ulong jointIndex = HexGrid.GetUniqueIndexOfCells(cellA, cellB, cellC);
			if (m_jointModels.ContainsKey(jointIndex))
			{
				// An existing joint survives only when the new type sorts lower in the enum; an
				// equal or higher type replaces it.
				if (type < m_jointModels[jointIndex].Type)
					return;

				RemoveJoint(jointIndex);
			}

			CreateJointModel(type, (ClientGridCell)cellA, (ClientGridCell)cellB, (ClientGridCell)cellC);
		}

		private void CreateJointModel(PerimeterType towerType, ClientGridCell cellA, ClientGridCell cellB, ClientGridCell cellC)
		{
			int sideD = cellA.DirectionTo(cellB, true);
			bool isSlope = towerType == PerimeterType.Slope;
			Vector3 jointOffset = ClientHexDirection.HexDirectionVector(sideD);
			Quaternion rotation = new Quaternion();
			// A 30-degree yaw turns the edge direction toward a corner of the first cell.
			rotation.eulerAngles = new Vector3(0, 30.0f, 0);
			jointOffset = rotation * jointOffset * ClientRealm.TerrainSettings.CellRadius;

			// The branches below find which cell's level differs from the other two. When all
			// three are equal, the first branch runs with its "higher" test false. When all three
			// differ, no branch runs, so sideDirection stays zero and jointOffset.y keeps its
			// rotated value.
			int[] levels = new int[] { cellA.Level, cellB.Level, cellC.Level };
			Vector3 sideDirection = new Vector3();
			bool hasWater = false;

			if (levels[0] == levels[1])
			{ // levels[2] is the odd one out
				sideDirection = cellA.Position2D - cellB.Position2D;
				sideDirection.Normalize();
				// Crossing with up gives the horizontal normal of the equal pair's edge. It is
				// kept or negated depending on whether the pair stands above or below the odd
				// cell.
				sideDirection = Vector3.Cross(sideDirection, Vector3.up);
				sideDirection = levels[0] > levels[2] ? sideDirection : -sideDirection;
				// Slopes take the height of the lower-level cell and other types take the height
				// of the higher-level one, matching the min/max rule used for walls.
				jointOffset.y = levels[0] > levels[2] ? (isSlope ? cellC.Height : cellA.Height) : (isSlope ? cellA.Height : cellC.Height);
				// hasWater is set only when the pair stands above the odd cell, and it affects
				// only the slope prefab choice.
				hasWater = levels[0] > levels[2];
			}
			else if (levels[0] == levels[2])
			{ // levels[1] is the odd one out
				sideDirection = cellC.Position2D - cellA.Position2D;
				sideDirection.Normalize();
				sideDirection = Vector3.Cross(sideDirection, Vector3.up);
				sideDirection = levels[0] > levels[1] ? sideDirection : -sideDirection;
				jointOffset.y = levels[0] > levels[1] ? (isSlope ? cellB.Height : cellA.Height) : (isSlope ? cellA.Height : cellB.Height);
				hasWater = levels[0] > levels[1];
			}
			else if (levels[1] == levels[2])
			{ // levels[0] is the odd one out
				sideDirection = cellB.Position2D - cellC.Position2D;
				sideDirection.Normalize();
				sideDirection = Vector3.Cross(sideDirection, Vector3.up);
				sideDirection = levels[1] > levels[0] ? sideDirection : -sideDirection;
				jointOffset.y = levels[1] > levels[0] ? (isSlope ? cellA.Height : cellB.Height) : (isSlope ? cellB.Height : cellA.Height);
				hasWater = levels[1] > levels[0];
			}

			// The sum of the three cell keys, cast to int, is passed as the last argument.
			GameObject prefab = ClientRealm.PerimeterSettings.GetPerimeterJointPrefab(towerType, isSlope && hasWater, (int)(cellA.Key + cellB.Key + cellC.Key));
			// With no prefab, an empty GameObject is still created and recorded, so RemoveJoint
			// has something to destroy.
			GameObject instance = (prefab != null) ? (GameObject)UnityEngine.Object.Instantiate(prefab) : new GameObject();
			instance.transform.parent = cellA.GroupNode;
			ulong key = HexGrid.GetUniqueIndexOfCells(cellA, cellB, cellC);
			m_jointModels[key] = new JointModel(towerType, instance);

			instance.transform.position = cellA.Position2D + jointOffset;
			// Barricade joints keep their default rotation.
			if (towerType != PerimeterType.BarricadeWall)
			{
				instance.transform.LookAt(instance.transform.position + sideDirection);
			}

			// Any water cell beside one that passes CanReflection(1) moves the joint onto the
			// Reflection layer, the same rule used for walls.
			if ((cellA.HasWater || cellB.HasWater || cellC.HasWater) && (cellA.CanReflection(1) || cellB.CanReflection(1) || cellC.CanReflection(1)))
				GameObjectHelpers.SetLayerRecursively(instance, UnityEngine.LayerMask.NameToLayer("Reflection"));
		}
	}
}
