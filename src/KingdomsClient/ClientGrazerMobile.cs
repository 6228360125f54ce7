/*
 * Draws a grazing herd as a group of separately animated models spread around the mobile's cell.
 * CreateDisplay rebuilds the group with one unit for each of Grazer.GroupSize slots. Each unit
 * gets its prefab from a seed produced by the same noise function that later places it. Every
 * frame step, the mobile updates each unit. Standing units drift to noise-driven points and
 * headings around the cell centre. During a Migrating action, units turn toward the new cell,
 * walk, and then turn to their resting heading, and their height is snapped to the terrain at the
 * end. Subclasses provide the prefab choice from the seed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using KingdomsRealm;
using UnityEngine;
using Random = UnityEngine.Random;

namespace KingdomsClient
{
	public abstract class ClientGrazerMobile : ClientMobile
	{
		/// <summary>
		/// The mobile owns these units, and they are destroyed and cleared both on DestroySelf and
		/// before each display rebuild.
		/// </summary>
		private readonly List<GrazerUnit> m_grazers = new List<GrazerUnit>();

		protected ClientGrazerMobile(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell)
		{
		}

		/// <summary>
		/// One animal model within the herd, whose index fixes its angular slot around the cell and
		/// its noise inputs.
		/// </summary>
		private class GrazerUnit
		{
			private GameObject m_model;

			private readonly int m_index;
			private readonly int m_groupSize;
			private readonly ClientGrazerMobile m_mobile;

			public GrazerUnit(ClientGrazerMobile mobile, GameObject prefab, int index, int groupSize)
			{
				m_mobile = mobile;

				m_index = index;
				m_groupSize = groupSize;

				m_model = UnityEngine.Object.Instantiate(prefab);
				// Models are parented under the shared mobiles node rather than the cell, so they
				// can be moved freely between cells.
				m_model.transform.parent = mobile.ClientRealmState.ClientRealm.MobilesGroupNode;
			}

			/// <summary>
			/// Uses the bounds of the first SkinnedMeshRenderer found in the model, which Contains
			/// merges across all units.
			/// </summary>
			public Bounds Bounds
			{
				get
				{
					return m_model.GetComponentInChildren<SkinnedMeshRenderer>().bounds;
				}
			}

			public void Destroy()
			{
				if (m_model != null)
				{
					UnityEngine.Object.Destroy(m_model);
					m_model = null;
				}
			}

			public void FrameStepUpdate()
			{
				// Unscaled real time drives both the idle drift and the migration poses.
				float time = Time.realtimeSinceStartup;

				CellAction migratingAction = m_mobile.ClientRealmState.GetCellAction(m_mobile.GridCell, CellActionType.Migrating);
				// The migration path needs the previous cell as its source; without one, the unit
				// is posed as standing even while an action exists.
				if (migratingAction != null && m_mobile.Common.PreviousCell != null)
				{
					// currently migrating
					float progress = Easing.Function(Easing.Equation.SinInOut, migratingAction.Progress, 0.0f, 1.0f, 1.0f);
					// The eased progress runs from 0 to 1 with slow ends, and the start time is
					// taken as now minus the action timer's SecondsPassed.
					AnimateMigration(progress, time - migratingAction.EventTimer.SecondsPassed, time);
				}
				else
				{
					// standing still
					Vector3 targetPosition;
					Quaternion targetRotation;
					// The target pose is recomputed from the current time, so idle animals slowly
					// wander as the noise input changes.
					GetTargetPositionAndRotation(m_mobile.ClientGridCell, time, out targetPosition, out targetRotation);

					m_model.transform.position = targetPosition;
					m_model.transform.rotation = targetRotation;
					TryStartIdleAnimation();
				}

				Vector3 position = m_model.transform.position;
				// The height is overwritten last, after either branch, so every pose follows the
				// terrain under its x and z position.
				position.y = TerrainHeight(position, m_mobile.ClientGridCell);
				m_model.transform.position = position;
			}

			private enum MigrationStage
			{
				TurnToHeading,
				Walking,
				TurnToOrientation
			}

			private void AnimateMigration(float migrationProgress, float startTime, float time)
			{
				// Splits eased progress into three stages: up to 0.1 turns, 0.9 and above turns to
				// the final orientation, and anything between walks, so 0.5 walks.
				MigrationStage stage = (migrationProgress <= 0.1F ? MigrationStage.TurnToHeading : (migrationProgress >= 0.9F ? MigrationStage.TurnToOrientation : MigrationStage.Walking));

				Vector3 sourcePosition;
				Quaternion sourceRotation;
				// The source pose is evaluated at startTime rather than now, so it stays fixed
				// while the target pose keeps drifting with time.
				GetTargetPositionAndRotation((ClientGridCell)m_mobile.Common.PreviousCell, startTime, out sourcePosition, out sourceRotation);

				Vector3 targetPosition;
				Quaternion targetRotation;
				GetTargetPositionAndRotation(m_mobile.ClientGridCell, time, out targetPosition, out targetRotation);

				switch (stage)
				{
					case MigrationStage.TurnToHeading:
						{
							// Remaps 0 to 0.1 onto 0 to 1, so that 0.05 becomes 0.5 before SinOut
							// easing.
							float progress = Easing.Function(Easing.Equation.SinOut, Mathf.Min(migrationProgress / 0.1F, 1.0F), 0.0F, 1.0F, 1.0F);
							Vector3 posDiff = targetPosition - sourcePosition;
							// A yaw of 90 minus atan2(dz, dx) in degrees faces Unity's forward +z
							// along the travel direction: moving toward +z gives 0, and moving
							// toward +x gives 90.
							Quaternion rotToPos = new Quaternion { eulerAngles = new Vector3(0.0F, -Mathf.Rad2Deg * Mathf.Atan2(posDiff.z, posDiff.x) + 90.0F, 0.0F) };
							m_model.transform.rotation = Quaternion.Lerp(sourceRotation, rotToPos, progress);
							m_model.transform.position = sourcePosition;

							TryStartWalkingAnimation();
						}
						break;

					case MigrationStage.Walking:
						// Remaps 0.1 to 0.9 onto 0 to 1; for example, 0.3 gives 0.25.
						float realProgress = (migrationProgress - 0.1F) / (0.9F - 0.1F);
						Vector3 newPosition = Vector3.Lerp(sourcePosition, targetPosition, realProgress);
						// The heading comes from this frame's step, so the animal faces the way it
						// is actually moving along the line.
						Vector3 orientVector = newPosition - m_model.transform.position;

						Quaternion newRotation = new Quaternion { eulerAngles = new Vector3(0.0F, -Mathf.Rad2Deg * Mathf.Atan2(orientVector.z, orientVector.x) + 90.0F, 0.0F) };

						m_model.transform.rotation = newRotation;
						m_model.transform.position = newPosition;

						TryStartWalkingAnimation();
						break;


					case MigrationStage.TurnToOrientation:
						{
							Vector3 posDiff = targetPosition - sourcePosition;
							Quaternion rotToPos = new Quaternion { eulerAngles = new Vector3(0.0F, -Mathf.Rad2Deg * Mathf.Atan2(posDiff.z, posDiff.x) + 90.0F, 0.0F) };
							// Remaps 0.9 to 1 onto 0 to 1, easing from the travel heading to the
							// unit's resting yaw at the target.
							float progress = Easing.Function(Easing.Equation.SinOut, Mathf.Max(migrationProgress - 0.9F, 0.0F) / 0.1F, 0.0F, 1.0F, 1.0F);
							m_model.transform.rotation = Quaternion.Lerp(rotToPos, targetRotation, progress);
							m_model.transform.position = targetPosition;

							TryStartIdleAnimation();
						}
						break;
				}
			}

			/// <summary>
			/// Plays Walk only if the clip exists and is not already playing, so the clip is not
			/// restarted on every frame.
			/// </summary>
			private void TryStartWalkingAnimation()
			{
				if (m_model.transform.GetComponent<Animation>()["Walk"] != null)
				{
					if (!m_model.transform.GetComponent<Animation>().IsPlaying("Walk"))
					{
						m_model.transform.GetComponent<Animation>().Play("Walk");
					}
				}
			}

			private void TryStartIdleAnimation()
			{
				// A new idle clip is chosen only after all four idle clips have stopped;
				// Random.Range with ints excludes 3, so it picks 0, 1 or 2.
				if (!m_model.transform.GetComponent<Animation>().IsPlaying("Breathe") &&
					!m_model.transform.GetComponent<Animation>().IsPlaying("Moo") &&
					!m_model.transform.GetComponent<Animation>().IsPlaying("Bleat") &&
					!m_model.transform.GetComponent<Animation>().IsPlaying("EatingGrass"))
				{
					switch (Random.Range(0, 3))
					{
						case 0:
							if (m_model.transform.GetComponent<Animation>()["Breathe"] != null)
							{
								m_model.transform.GetComponent<Animation>().Play("Breathe");
							}
							break;

						// Case 1 prefers Moo and falls back to Bleat; if the picked clip is
						// missing, nothing plays and another pick happens on the next frame.
						case 1:
							if (m_model.transform.GetComponent<Animation>()["Moo"] != null)
							{
								m_model.transform.GetComponent<Animation>().Play("Moo");
							}
							else if (m_model.transform.GetComponent<Animation>()["Bleat"] != null)
							{
								m_model.transform.GetComponent<Animation>().Play("Bleat");
							}
							break;

						case 2:
							if (m_model.transform.GetComponent<Animation>()["EatingGrass"] != null)
							{
								m_model.transform.GetComponent<Animation>().Play("EatingGrass");
							}
							break;
					}
				}
			}

			private void GetTargetPositionAndRotation(ClientGridCell cell, float time, out Vector3 targetPosition, out Quaternion targetRotation)
			{
				int nextRandomSeed;
				// A single noise value drives both spread and heading, and Lerp clamps it to 0 to
				// 1.
				float positionRandomScale = GetPositionNoiseWithNextRandomSeed(cell, m_index, time, out nextRandomSeed);
				float cellRadius = ClientRealm.TerrainSettings.CellRadius;
				// The radius lies between 10% and 80% of the cell radius; a noise value of 0.5
				// gives 45%.
				float groupRadius = Mathf.Lerp(cellRadius * 0.1F, cellRadius * 0.8F, positionRandomScale);
				// Units are spaced evenly by index; a group of 4 sits at 0, 90, 180 and 270
				// degrees.
				float posAngle = 360.0F / m_groupSize * m_index;
				// Sine feeds x and cosine feeds z, so angle 0 places the unit toward +z from the
				// cell centre.
				Vector3 posOffset = new Vector3(Mathf.Sin(Mathf.Deg2Rad * posAngle), 0.0F, Mathf.Cos(Mathf.Deg2Rad * posAngle)) * groupRadius;
				float rotAngle = Mathf.Lerp(-180.0F, 180.0F, positionRandomScale);

				targetPosition = cell.Position + posOffset;
				targetRotation = new Quaternion { eulerAngles = new Vector3(0.0F, rotAngle, 0.0F) };
			}

			/// <summary>
			/// Samples Perlin noise at a point that circles once every 100000 seconds. The circle's
			/// radius is offset by the cell coordinates and the unit index, so each unit and cell
			/// gets its own track. The method also outputs a seed packed from the same values.
			/// </summary>
			public static float GetPositionNoiseWithNextRandomSeed(ClientGridCell cell, int index, float time, out int generatedSeed)
			{
				// handle null cells
				if (cell == null)
				{
					generatedSeed = 0;
					return 0;
				}

				// perlin noise
				float perlinTime = (time % 100000.0F) / 100000.0F;
				// The indices are offset by whole grid widths per unit; for example, X 2, unit 0
				// and a width of 50 give 52.
				int index1 = cell.X + (index + 1) * cell.HexGrid.CellCountX;
				int index2 = cell.Y + (index + 1) * cell.HexGrid.CellCountY;
				float perlinCoord1 = index1 * Mathf.Sin(2.0F * Mathf.PI * (perlinTime));
				float perlinCoord2 = index2 * Mathf.Cos(2.0F * Mathf.PI * (perlinTime));
				// The seed puts the time-scaled index1 in the upper 16 bits and ORs in the
				// time-scaled index2, so the seed depends on the cell, the slot and the time.
				generatedSeed = (((int)(index1 * (perlinTime + 1.0F))) << 16) | (int)(index2 * (perlinTime + 1.0F));
				return Mathf.PerlinNoise(perlinCoord1, perlinCoord2);
			}
		}

		public override Vector3 Position
		{
			get { return ClientGridCell.Position; }
		}

		public override bool MovingBetweenCells
		{
			get { return ClientRealmState.GetCellAction(GridCell, CellActionType.Migrating) != null; }
		}

		public override bool Contains(Vector3 groundPosition)
		{
			// The list must already hold units, which CreateDisplay supplies, because indexing
			// starts from the first unit.
			Bounds grazerBounds = m_grazers[0].Bounds;
			for (int i = 1; i < m_grazers.Count; i++)
			{
				grazerBounds.Encapsulate(m_grazers[i].Bounds);
			}
			// Moving the box centre to the ground height makes the test depend on x and z only.
			grazerBounds.center = new Vector3(grazerBounds.center.x, groundPosition.y, grazerBounds.center.z);
			return grazerBounds.Contains(groundPosition);
		}

		public override void DestroySelf()
		{
			base.DestroySelf();

			DestroyGrazerDisplay();
		}

		public override void FrameStepUpdate(float deltaRealtime)
		{
			base.FrameStepUpdate(deltaRealtime);

			foreach (GrazerUnit unit in m_grazers)
			{
				unit.FrameStepUpdate();
			}
		}

		public override void CreateDisplay()
		{
			base.CreateDisplay();

			// The old units are cleared first, so that repeated CreateDisplay calls do not leave
			// stray models behind.
			DestroyGrazerDisplay();
			CreateGrazerUnit();
		}

		private void CreateGrazerUnit()
		{
			for (int i = 0; i < Grazer.GroupSize; i++)
			{
				int seed;
				// Only the seed is used here: it ties the prefab choice to the cell, the slot and
				// the creation time.
				GrazerUnit.GetPositionNoiseWithNextRandomSeed(ClientGridCell, i, Time.realtimeSinceStartup, out seed);
				GameObject prefab = GetGrazerPrefab(seed);
				m_grazers.Add(new GrazerUnit(this, prefab, i, Grazer.GroupSize));
			}
		}

		private void DestroyGrazerDisplay()
		{
			foreach (GrazerUnit unit in m_grazers)
			{
				unit.Destroy();
			}
			m_grazers.Clear();
		}

		protected abstract GameObject GetGrazerPrefab(int randomSeed);
	}
}
