/*
 * Shows and animates a group of six deer models spread around one grid cell. CreateDisplay
 * rebuilds the group only when the season differs from the one it last built for. A rebuild
 * destroys the old models and seeds Unity's random generator per deer from the cell seed, so the
 * model choice is repeatable. Each deer is placed on a ring around the cell centre.
 * FrameStepUpdate then runs UpdateLocalPosition on every deer each frame. That method counts down
 * the timers, now and then picks a new spot to walk to, and otherwise starts an idle clip through
 * StartGrazing. DestroySelf removes all models.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient 
{
	public class ClientNaturalFoodStructure : ClientStructure 
	{
		private enum IdleStateType 
		{
			Bleat,
			Breathe,
			Eating,
			Count,
		}

		/// <summary>
		/// Per-deer state; Position holds where the model stood on the previous update and is used
		/// only to measure walking speed.
		/// </summary>
		private class Deer 
		{
			public int                                        Index;
			public IdleStateType                         IdleState;
			public bool                                       IsMoving;
			public GameObject                                 Model;
			public readonly Dictionary<IdleStateType, float>   AnimationLengths = new Dictionary<IdleStateType, float>();
			public Vector3                                    TargetPosition;
			public Quaternion                                 TargetRotation;
			public Vector3                                    Position;
			public float                                      TargetIdleInterval;
			public float                                      TargetMovingInterval;
		}

		/// <summary>
		/// Fixed at 6 in the constructor; it sets both how many deer are built and the angular
		/// spacing in GetTargetPosition.
		/// </summary>
		private readonly int m_groupSize;

		private readonly List<Deer> m_deer = new List<Deer>();
		/// <summary>
		/// Starts as None, so the first CreateDisplay builds the group unless the current season is
		/// also None.
		/// </summary>
		private SeasonType m_season = SeasonType.None;

		public ClientNaturalFoodStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell)
		{
			m_groupSize = 6;
		}

		public override void CreateDisplay()
		{
			// Calls in the same season do nothing; a season change throws away and rebuilds every
			// deer.
			if (ClientRealmState.Season != m_season)
			{
				foreach (Deer deer in m_deer)
				{
					UnityEngine.Object.Destroy(deer.Model);
				}

				m_deer.Clear();

				for (int i = 0; i < m_groupSize; i++)
				{
					// Seeding with cell seed plus index makes each deer's model choice repeatable
					// for the cell; the ring distance in GetTargetPosition comes from a fresh
					// System.Random and is not covered by this seed.
					UnityEngine.Random.seed = GridCell.RandomSeed + i;
					// The integer overload excludes the upper bound, so the index always falls
					// inside DeerModels.
					var deerIndex = UnityEngine.Random.Range(0, ClientRealm.ClientNaturalFoodSettings.DeerModels.Length);
					GameObject deerModel = ClientRealm.ClientNaturalFoodSettings.DeerModels[deerIndex];
					var deer = new Deer
					{
						Index = i,
						Model = (GameObject)Object.Instantiate(deerModel),
						TargetPosition = GetTargetPosition(i, ClientGridCell),
						TargetRotation = GetTargetRotation(),
						TargetIdleInterval = 0.0f
					};
					// Parented under the cell's group node; position and rotation are then set in
					// world space.
					deer.Model.transform.parent = ClientGridCell.GroupNode.transform;
					deer.Model.transform.position = deer.TargetPosition;
					deer.Model.transform.rotation = deer.TargetRotation;
					deer.AnimationLengths.Clear();
					// The deer clips are named "Moo", "breathe" and "eating_grass", which differ
					// from the hunting animals' names; lengths are read from the prefab deerModel.
					deer.AnimationLengths.Add(IdleStateType.Bleat, deerModel.transform.GetComponent<Animation>()["Moo"].length);
					deer.AnimationLengths.Add(IdleStateType.Breathe, deerModel.transform.GetComponent<Animation>()["breathe"].length);
					deer.AnimationLengths.Add(IdleStateType.Eating, deerModel.transform.GetComponent<Animation>()["eating_grass"].length);
					// Random start points are written to the clip states of the prefab deerModel.
					deerModel.transform.GetComponent<Animation>()["Moo"].time = deerModel.transform.GetComponent<Animation>()["Moo"].length * UnityEngine.Random.Range(0f, 1f);
					deerModel.transform.GetComponent<Animation>()["breathe"].time = deerModel.transform.GetComponent<Animation>()["breathe"].length * UnityEngine.Random.Range(0f, 1f);
					deerModel.transform.GetComponent<Animation>()["eating_grass"].time = deerModel.transform.GetComponent<Animation>()["eating_grass"].length * UnityEngine.Random.Range(0f, 1f);
					// An idle clip is chosen before the first position update so each deer starts
					// animated.
					StartGrazing(deer);
					UpdateLocalPosition(deer);
					m_deer.Add(deer);
				}

				// Recording the season here is what keeps later calls from rebuilding.
				m_season = ClientRealmState.Season;
			}
		}

		public override void DestroySelf()
		{
			base.DestroySelf();
			if (m_deer != null)
			{
				foreach (Deer deer in m_deer)
				{
					UnityEngine.Object.Destroy(deer.Model);
				}

				m_deer.Clear();
			}
		}

		private void UpdateLocalPosition(Deer deer)
		{
			// A zero deltaTime, e.g. while paused, would divide by zero in the velocity below, so
			// the update is skipped and the timers do not advance.
			if (Time.deltaTime <= 0.0f)
			{
				return;
			}

			deer.TargetIdleInterval -= Time.deltaTime;
			deer.TargetMovingInterval -= Time.deltaTime;

			Vector3 distanceDif = deer.TargetPosition - deer.Model.transform.position;
			float distance = Mathf.Abs(distanceDif.magnitude);
			float angleDif = Quaternion.Angle(deer.TargetRotation, deer.Model.transform.rotation);
			float angle = Mathf.Abs(angleDif);

			// Speed from the distance moved since the last update, e.g. 0.05 units over 0.02 s
			// gives 2.5, which later scales the walk clip.
			float velocity = (deer.Model.transform.position - deer.Position).magnitude / Time.deltaTime;
			deer.Position = deer.Model.transform.position;

			// With the move timer run out and the deer within 2 units of its target, the deer
			// rolls every frame; roughly one roll in ten starts a walk, the rest restart an idle
			// clip.
			if (deer.TargetMovingInterval <= 0.0f && distance < 2.0f)
			{
				// Setting -1 lets the turning check below fire at once if the new target lies off
				// to the side.
				deer.TargetIdleInterval = -1;
				deer.IsMoving = Random.Range(0f, 1f) < 0.1f;
				if (deer.IsMoving)
				{
					deer.TargetPosition = GetTargetPosition(deer.Index, ClientGridCell);
					Vector3 direction = (deer.TargetPosition - deer.Model.transform.position).normalized;
					deer.TargetRotation = Quaternion.LookRotation(direction, Vector3.up);
					// The integer overload gives 5 to 19 seconds before the next roll.
					deer.TargetMovingInterval = UnityEngine.Random.Range(5, 20);
				}
				else
				{
					StartGrazing(deer);
				}
			}

			// While the deer still faces 15 degrees or more away from its target and the idle
			// timer has run out, a new idle clip plays as it turns in place.
			if (deer.TargetIdleInterval <= 0.0f && angle >= 15.0f)
			{
				StartGrazing(deer);
			}

			// Walking happens only when more than 2 units away and already within 15 degrees of
			// the target heading, and it turns ten times faster than the idle turn.
			if (deer.IsMoving && distance > 2.0f && angle < 15.0f)
			{
				UpdatePosition(deer);
				UpdateRotation(deer, ClientRealm.ClientNaturalFoodSettings.RotationVelocity * 10.0f);
				deer.Model.transform.GetComponent<Animation>().CrossFade("Walk");
				// The walk clip speeds up with the measured velocity, so faster movement plays the
				// walk faster.
				deer.Model.transform.GetComponent<Animation>()["Walk"].speed = velocity * ClientRealm.ClientNaturalFoodSettings.TranslationAnimationVelocity;
			}
			else
			{
				UpdateRotation(deer, ClientRealm.ClientNaturalFoodSettings.RotationVelocity);
			}
		}

		private void StartGrazing(Deer deer)
		{
			// Count is the upper bound and excluded, so one of the three idle states is chosen.
			deer.IdleState = (IdleStateType)Random.Range(0, (int)IdleStateType.Count);
			switch (deer.IdleState)
			{
				case IdleStateType.Bleat:
					deer.Model.transform.GetComponent<Animation>().CrossFade("Moo");
					deer.Model.transform.GetComponent<Animation>()["Moo"].wrapMode = WrapMode.Once;
					deer.Model.transform.GetComponent<Animation>()["Moo"].speed = 1.0f;
					// The interval is a whole number of clip lengths, e.g. a 1.2 s clip with
					// MaxBleatingLoops 3 gives 1.2, 2.4 or 3.6.
					deer.TargetIdleInterval = deer.AnimationLengths[IdleStateType.Bleat] * Random.Range(1, ClientRealm.ClientNaturalFoodSettings.MaxBleatingLoops + 1);
					break;
				case IdleStateType.Breathe:
					deer.Model.transform.GetComponent<Animation>().CrossFade("breathe");
					deer.Model.transform.GetComponent<Animation>()["breathe"].wrapMode = WrapMode.Once;
					deer.Model.transform.GetComponent<Animation>()["breathe"].speed = 1.0f;
					deer.TargetIdleInterval = deer.AnimationLengths[IdleStateType.Breathe] * Random.Range(1, ClientRealm.ClientNaturalFoodSettings.MaxBreathingLoops + 1);
					break;
				case IdleStateType.Eating:
					deer.Model.transform.GetComponent<Animation>().CrossFade("eating_grass");
					deer.Model.transform.GetComponent<Animation>()["eating_grass"].wrapMode = WrapMode.Once;
					deer.Model.transform.GetComponent<Animation>()["eating_grass"].speed = 1.0f;
					deer.TargetIdleInterval = deer.AnimationLengths[IdleStateType.Eating] * Random.Range(1, ClientRealm.ClientNaturalFoodSettings.MaxEatingLoops + 1);
					break;
			}
		}

		private Quaternion GetTargetRotation()
		{
			// Lerping 0 to 360 by a random fraction gives a random heading about the vertical
			// axis.
			float angle = Mathf.Lerp(0.0f, 360.0f, UnityEngine.Random.Range(0.0f, 1.0f));
			var rotation = new Quaternion { eulerAngles = new Vector3(0.0f, angle, 0.0f) };
			return rotation;
		}

		private Vector3 GetTargetPosition(int index, ClientGridCell cell)
		{
			// Distance from the centre lies between 20 and 70 percent of the cell radius, e.g. 2
			// to 7 for radius 10.
			float distanceToCenter = Mathf.Lerp(ClientRealm.TerrainSettings.CellRadius * 0.2f, ClientRealm.TerrainSettings.CellRadius * 0.7f, (float)new System.Random().NextDouble());
			// Each index gets its own slot on the circle, e.g. 6 deer are 60 degrees apart and
			// index 2 sits at 120.
			float angle = 360.0f / m_groupSize * (float)index;
			// Sine drives x and cosine drives z, so angle 0 points along +z.
			var localPosition = new Vector3(Mathf.Sin(Mathf.Deg2Rad * angle), 0.0f, Mathf.Cos(Mathf.Deg2Rad * angle)) * distanceToCenter;

			int randomDir = UnityEngine.Random.Range(0, 2);
			// Crossing with up or down gives a horizontal direction perpendicular to the radius,
			// pointing one way or the other at random.
			Vector3 crossVector = Vector3.Cross(localPosition.normalized, randomDir == 0 ? Vector3.up : Vector3.down);

			// Sideways jitter is up to 40 percent of the radial distance, e.g. up to 2 at distance
			// 5.
			float maxRandmomVariation = distanceToCenter * 0.4f;
			Vector3 positionGroup = cell.Position + localPosition + crossVector.normalized * UnityEngine.Random.Range(0.0f, maxRandmomVariation);
			return positionGroup;
		}

		private void UpdateRotation(Deer deer, float velocity)
		{
			// Each call covers the given fraction of the remaining turn toward TargetRotation.
			deer.Model.transform.rotation = Quaternion.Slerp(deer.Model.transform.rotation, deer.TargetRotation, velocity);
		}

		private void UpdatePosition(Deer deer)
		{
			// Slerp treats the positions as vectors from the world origin; the height is then
			// replaced so the deer stays on the terrain.
			Vector3 position = Vector3.Slerp(deer.Model.transform.position, deer.TargetPosition, ClientRealm.ClientNaturalFoodSettings.TranslationVelocity);
			position.y = ClientMobile.TerrainHeight(position, ClientGridCell);
			deer.Model.transform.position = position;
		}

		public override void FrameStepUpdate()
		{
			// The base update runs before the deer are moved.
			base.FrameStepUpdate();

			foreach (Deer deer in m_deer)
			{
				UpdateLocalPosition(deer);
			}
		}
	}
}
