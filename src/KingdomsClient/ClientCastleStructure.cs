/*
 * Shows popups when a castle's worker and skilled-worker pools change. It compares each frame's
 * pool sizes with the sizes recorded on the previous frame. Increases are always shown, but
 * decreases are shown only while the cell is being cursed. The same update fades the "Cursed"
 * particle effect by the curse's remaining time. CreateDisplay picks the gate model that matches
 * the level of neighbour 4 and adds or removes the curse effect. Initialise seeds the recorded
 * counts on the first realm state, so that loading does not report every existing worker as new.
 */
using System;
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
{
	public class ClientCastleStructure : ClientStructure
	{
		/// <summary>
		/// Pool sizes as seen at the end of the last processed frame, used as the baseline for the
		/// popup deltas.
		/// </summary>
		private int m_lastWorkerCount;
		private int m_lastSkilledWorkerCount;

		public ClientCastleStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell)
		{
		}

		public int AvailableWorkers
		{
			get
			{
				return TownCastle.WorkerPool;
			}
		}

		public int AvailableSkilledWorkers
		{
			get
			{
				return TownCastle.SkilledWorkerPool;
			}
		}

        // To handle savegame loading properly, we need to know the allocated worker counts from the world at load time without
        // triggering reactions to allocation changes. We do this by setting the initial counts for the client irrespective of the
        // current state.
        public override void Initialise()
        {
            base.Initialise();

            if (ClientRealmState.IsFirstRealmState)
            {
                m_lastWorkerCount = AvailableWorkers;
                m_lastSkilledWorkerCount = AvailableSkilledWorkers;
            }
        }

        public override void FrameStepUpdate()
		{
			base.FrameStepUpdate();

			// While camera instructions run, the baseline is left untouched, so any changes build
			// up and are shown as one delta afterwards.
			if (ClientRealmState.CameraInstructor.IsProcessingInstructions)
			{
				return;
			}

			int deltaWorkers = AvailableWorkers - m_lastWorkerCount;
			int deltaSkilledWorkers = AvailableSkilledWorkers - m_lastSkilledWorkerCount;

			// Drops outside a curse are discarded, and because the baseline is still updated
			// below, they are never shown later; for example, 10 falling to 7 uncursed shows
			// nothing.
			if (deltaWorkers < 0 && !GridCell.IsBeingCursed)
			{
				deltaWorkers = 0;
			}

			if (deltaSkilledWorkers < 0 && !GridCell.IsBeingCursed)
			{
				deltaSkilledWorkers = 0;
			}

			if (deltaWorkers != 0)
			{
                // The index gives each popup its own slot: an increase uses 0 and a decrease uses
                // 1.
                int index = deltaWorkers < 0 ? 1 : 0;
                ClientRealmState.ShowWorkerAdjustment(ClientGridCell, false, deltaWorkers, index);
            }

			if (deltaSkilledWorkers != 0)
			{
				int index = deltaSkilledWorkers < 0 ? 1 : 0;
				// When a worker popup is also showing, the skilled popup moves down one slot; for
				// example, workers +2 and skilled -1 give indices 0 and 2.
				if (deltaWorkers != 0)
				{
					index++;
				}
                ClientRealmState.ShowWorkerAdjustment(ClientGridCell, true, deltaSkilledWorkers, index);
            }

			m_lastWorkerCount = AvailableWorkers;
			m_lastSkilledWorkerCount = AvailableSkilledWorkers;

			if (Model != null)
			{
				CellAction curse = GridCell.MostRecentCurseAction;
				Transform cursed = TransformHelpers.FindIncludingInactive(Model.transform, "Cursed");
				if (cursed != null)
				{
					// TimeRemaining is clamped to 1, so the particles stay opaque until the last
					// second of the curse and then fade out; 0.5 seconds left gives 127, and no
					// curse gives 0.
					byte alpha = (byte)(255 * ((curse != null ? Mathf.Min(1.0F, curse.TimeRemaining) : 0.0F)));

					ParticleSystem particleEmitter = cursed.GetComponent<ParticleSystem>();
					if (particleEmitter != null)
					{
						// The buffer is sized to the current live particle count, so that every
						// live particle has its alpha rewritten.
						var particles = new ParticleSystem.Particle[ particleEmitter.particleCount ];

						particleEmitter.GetParticles(particles);
						for (int i = 0; i < particles.Length; i++)
						{
							Color32 oldColour = particles[i].color;
							oldColour.a = alpha;
							particles[i].color = oldColour;
						}
						particleEmitter.SetParticles(particles, particles.Length);
					}
				}
			}
		}

		public override void CreateDisplay()
		{
			base.CreateDisplay();

			// Neighbour index 4 is the cell whose level decides the gate: a higher neighbour
			// selects the high gate, and a missing or lower one selects the mid gate.
			GridCell gridCell = ClientGridCell.Neighbours[4];
			bool gateLevelHigher = gridCell != null && gridCell.Level > ClientGridCell.Level;

			// The model must contain both gate children, because exactly one of them is made
			// active.
			Model.transform.FindChild("RE_keep_gate_high").gameObject.SetActive(gateLevelHigher);
			Model.transform.FindChild("RE_keep_gate_mid").gameObject.SetActive(!gateLevelHigher);

			ShowCursedEffect();
		}

		/// <summary>
		/// Adds the effect only if one is not already attached and removes it only once the curse
		/// has ended, so that repeated display rebuilds do not stack effects.
		/// </summary>
		private void ShowCursedEffect()
		{
			Transform cursedExisting = TransformHelpers.FindIncludingInactive(Model.transform, "Cursed");
			if (GridCell.IsBeingCursed && cursedExisting == null)
			{
				GameObject cursedEffect = UnityEngine.Object.Instantiate(ClientRealm.ParticleSettings.PlagueParticleEffect);
				cursedEffect.name = "Cursed";
				cursedEffect.transform.parent = Model.transform;
				cursedEffect.transform.position = ClientGridCell.Position;
			}
			else if (!GridCell.IsBeingCursed && cursedExisting != null)
			{
				UnityEngine.Object.Destroy(cursedExisting.gameObject);
			}
		}
	}
}
