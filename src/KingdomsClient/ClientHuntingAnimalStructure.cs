/*
 * Base for structures that show a group of wandering animals on a hunting cell, sized by how much
 * resource remains. CreateDisplay works out the group size, adds or removes animals at the end of
 * m_animals, and gives each the new size. FrameStepUpdate forwards each frame to every animal.
 * Each HuntingAnimal owns one game object and spreads around the cell by its index. It walks to
 * random target points near its slot and turns towards them. On arrival it plays idle animations
 * that the subclass picks through ChangeAnim.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public abstract class ClientHuntingAnimalStructure : ClientStructure
    {
        public abstract class HuntingAnimal
        {
            #region Handling animation

            /// <summary>
            /// The animal's instantiated model; null after Destroy.
            /// </summary>
            protected GameObject m_gameObject;

            /// <summary>
            /// Idle time - before we enter the mode of "circling"
            /// </summary>
            protected float m_targetIdleInterval;

            protected abstract void ChangeAnim();

            #endregion
            #region Handling movement
            /// <summary>
            /// Target point we are moving towards.
            /// </summary>
            private Vector3 m_targetPosition;

            private Quaternion m_targetRotation;

            private Vector3 m_position;

            /// <summary>
            /// Movement interval - we calculate a new target point on expiration of this timer.
            /// </summary>
            private float m_targetMovingInterval;

            /// <summary>
            /// Number of animals sharing the cell. Together with m_index it fixes each animal's
            /// angle slot, so it is updated whenever the group resizes.
            /// </summary>
            private int m_groupSize;

            private readonly ClientGridCell m_cell;
            private readonly int m_index;
            private readonly ClientHuntingAnimalStructure m_structure;

            #endregion

            #region Public interface

            protected HuntingAnimal(ClientGridCell cell, GameObject gameObject, ClientHuntingAnimalStructure structure, int animalIndex, int groupSize, HuntingAnimal previousState = null)
            {
                m_cell = cell;
                m_index = animalIndex;
                m_groupSize = groupSize;
                m_structure = structure;

                m_gameObject = gameObject;
                // Seeding with the cell's seed plus the index makes each animal's starting radius
                // and heading repeat between loads. It also resets Unity's shared random state.
                Random.seed = (int)GridCell.RandomSeed + animalIndex;

                float length = Mathf.Lerp(ClientRealm.TerrainSettings.CellRadius * 0.2f, ClientRealm.TerrainSettings.CellRadius * 0.7f, Random.Range(0f, 1f));

                // Calculating very initial position
                float angle = (360f / m_groupSize * animalIndex);
                // The slot angle is 360 / group size * index. With four animals, index 1 sits at
                // 90 degrees (sin 1, cos 0), so it starts along +x at between 0.2 and 0.7 of the
                // cell radius.
                Vector3 position = new Vector3(Mathf.Sin(Mathf.Deg2Rad * angle), 0.0f, Mathf.Cos(Mathf.Deg2Rad * angle)) * length;
                
                Vector3 newPosition = ((ClientGridCell) GridCell).Position + position;

                RealmWorldRendering.HeightCorrect(ref newPosition);

                m_gameObject.transform.position = newPosition;

                // Calculating very initial rotation
                int rotation = Random.Range(0, 360);
                m_gameObject.transform.localRotation = new Quaternion { eulerAngles = new Vector3(0, rotation, 0) };

                // Calculating good movement target
                m_targetPosition = GetTargetPosition();
                m_targetRotation = GetTargetRotation();
                // m_targetMovingInterval starts at zero, so the first FrameStepUpdate picks a new
                // target straight away.
                m_targetIdleInterval = 0f;
            }

            public int GroupSize
            {
                set { m_groupSize = value; }
            }

            public void Destroy()
            {
                Object.Destroy(m_gameObject);
                m_gameObject = null;
            }

            public void FrameStepUpdate()
            {
                // Skips paused frames and avoids dividing by zero in the speed calculation below.
                if (Time.deltaTime <= 0.0f)
                {
                    return;
                }

                m_targetIdleInterval -= Time.deltaTime;

                m_targetMovingInterval -= Time.deltaTime;
             
                float angleDeviation = Quaternion.Angle(m_targetRotation, m_gameObject.transform.rotation);
                float angleDeviationAbs = Mathf.Abs(angleDeviation)%180;
                // Distance moved since the previous frame divided by frame time, used to scale the
                // walk animation; m_position is then stored for the next frame.
                float angularVelocity = (m_gameObject.transform.position - m_position).magnitude / Time.deltaTime;
                m_position = m_gameObject.transform.position;

                // When the moving timer runs out, a new target is chosen, the animal is aimed at
                // it and the idle timer is cleared. The next retarget comes after 5 to 19 seconds,
                // since integer Random.Range excludes 20.
                if (m_targetMovingInterval <= 0)
                {
                    m_targetIdleInterval = -1f;

                    m_targetPosition = GetTargetPosition();
                    Vector3 direction = (m_targetPosition - m_gameObject.transform.position).normalized;
                    m_targetRotation = Quaternion.LookRotation(direction, Vector3.up);
                    m_targetMovingInterval = Random.Range(5, 20);
                }

                Vector3 positionDelta = m_targetPosition - m_gameObject.transform.position;
                float positionDeviation = Mathf.Abs(positionDelta.magnitude);
                // True within 2 units of the target, meaning the animal has arrived.
                bool withError = positionDeviation <= 2;

                // k1 scales walking speed from 1 when facing the target down to 0 at 90 degrees or
                // more off, so the animal turns before it walks; k2 keeps turning at half speed or
                // more. At 45 degrees off, k1 = 0.5 and k2 = max(0.5, 0.25) = 0.5.
                var k1 = 1.0f - Mathf.Min(90, angleDeviationAbs) / 90.0f;
                var k2 = Mathf.Max(0.5f, angleDeviationAbs / 180);

                UpdatePosition(ClientRealm.ClientNaturalFoodSettings.TranslationVelocity * k1);

                if (!withError)
                {
                    Animation animation = m_gameObject.transform.GetComponent<Animation>();
                    animation.CrossFade("Walk");
                    animation["Walk"].speed = angularVelocity * k1 * ClientRealm.ClientNaturalFoodSettings.TranslationAnimationVelocity;
                }
                else if (m_targetIdleInterval <= 0 || m_gameObject.transform.GetComponent<Animation>().IsPlaying("Walk"))
                {
                    // On arrival a new idle animation is picked once the last one's time is up, or
                    // at once if the walk is still playing.
                    ChangeAnim();
                }
                UpdateRotation(ClientRealm.ClientNaturalFoodSettings.RotationVelocity * 4 * k2);
                
            }

            #endregion

            /// <summary>
            /// Determines where the next target point of an animal is.
            /// </summary>
            /// <returns>The next target point of an animal.</returns>
            private Vector3 GetTargetPosition()
            {
                // The radius comes from a new System.Random instance rather than the seeded Unity
                // generator, so it does not repeat between loads.
                float length = Mathf.Lerp(ClientRealm.TerrainSettings.CellRadius * 0.2f, ClientRealm.TerrainSettings.CellRadius * 0.7f,
                    (float)new System.Random().NextDouble());
                // Targets stay in the animal's own angle slot, which keeps group members apart.
                float angle = (360f / m_groupSize * m_index);

                /* Simple calculation of a new target point of an animal. */
                var targetPosition = new Vector3(Mathf.Sin(Mathf.Deg2Rad * angle), 0.0f, Mathf.Cos(Mathf.Deg2Rad * angle)) * length;
                
                int outer = Random.Range(0, 2);
                // The cross product with up or down gives a sideways direction, chosen at random.
                // The target is shifted along it by up to 0.4 of the radius.
                Vector3 speedOfRotation = Vector3.Cross(targetPosition.normalized, outer == 0 ? Vector3.up : Vector3.down);
                float outerVariation = length * 0.4f;

                return m_cell.Position + targetPosition + speedOfRotation.normalized * Random.Range(0f, outerVariation);
            }

            #region Rotations and Positions

            private void UpdateRotation(float velocity)
            {
                // velocity is a blend factor, so each frame closes that fraction of the remaining
                // angle.
                m_gameObject.transform.rotation = Quaternion.Slerp(m_gameObject.transform.rotation, m_targetRotation, velocity);
            }

            private void UpdatePosition(float velocity)
            {
                // Calculating new positions in a linear way, adopted for the terrain height.
                Vector3 position = Vector3.Slerp(m_gameObject.transform.position, m_targetPosition, velocity);
                // The height is replaced with the terrain height so the animal stays on the
                // ground.
                position.y = ClientMobile.TerrainHeight(position, m_cell);
                m_gameObject.transform.position = position;
            }

            private Quaternion GetTargetRotation()
            {
                // Random heading, used only as the first target rotation.
                float y = Mathf.Lerp(0, 360, Random.Range(0f, 1f));
                return new Quaternion { eulerAngles = new Vector3(0, y, 0) };
            }

            private KingdomsRealm.GridCell GridCell 
            {
                get { return m_structure.GridCell; }
            }

            #endregion
        }

        protected int m_groupSize;

        protected abstract int MaxGroupSize { get; }

        protected abstract HuntingAnimal CreateAnimal();

        protected readonly List<HuntingAnimal> m_animals = new List<HuntingAnimal>();

        protected ClientHuntingAnimalStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell)
        {
        }

        #region Overrides of ClientStructure

        public override void CreateDisplay()
        {
            float resourcePercentage = (float)Extractable.ExtractableResourceValue / Extractable.MaxExtractableResourceValue;

            // The group is MaxGroupSize scaled by the remaining resource fraction, rounded up and
            // never below one. With MaxGroupSize 5 and 3 of 10 remaining, 5 * 0.3 = 1.5 gives 2;
            // an empty deposit still shows 1.
            m_groupSize = Mathf.Max(1, Mathf.CeilToInt(MaxGroupSize * resourcePercentage));

            int animalCount = Mathf.Max(0, m_groupSize - m_animals.Count);

            if (animalCount == 0)
            {
                // Removing from the end keeps the remaining animals' indices at 0 to n-1, matching
                // their angle slots.
                while (m_animals.Count > m_groupSize)
                {
                    var animal = m_animals[m_animals.Count - 1];
                    m_animals.RemoveAt(m_animals.Count - 1);
                    animal.Destroy();
                }
            }
            else
            {
                for (int i = 0; i < animalCount; i++)
                {
                    m_animals.Add(CreateAnimal());
                }
            }
            foreach (var animal in m_animals)
            {
                // Existing animals get the new size so their target slots spread evenly around the
                // resized group.
                animal.GroupSize = m_groupSize;
            }
        }

        public override void FrameStepUpdate()
        {
            base.FrameStepUpdate();
            foreach (var animal in m_animals)
            {
                animal.FrameStepUpdate();
            }
        }

        public override void DestroySelf()
        {
            base.DestroySelf();
            // Each animal destroys its own game object.
            foreach (var hb in m_animals)
            {
                hb.Destroy();
            }
            m_animals.Clear();
        }

        #endregion
    }
}
