/*
 * Shows up to five bears on a hunting cell. CreateAnimal instantiates the first bear model and
 * wraps it in AnimatedHuntingBear, giving it the current animal count as its index, so indices run
 * from 0 in order of creation. When a bear reaches its target, ChangeAnim picks one of three
 * looping idle clips at random and sets the idle timer to that clip's length.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace KingdomsClient
{
    public class ClientHuntingBearsStructure : ClientHuntingAnimalStructure
    {

        public ClientHuntingBearsStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
        }

        protected override int MaxGroupSize
        {
            // Upper bound that the base class scales by the remaining resource fraction.
            get { return 5; }
        }

        protected override HuntingAnimal CreateAnimal()
        {
            var prefab = UnityEngine.Object.Instantiate(ClientRealm.HuntingSettings.BearModels[0]);
            // Passing the count before the add gives the new bear the next free index.
            return new AnimatedHuntingBear(ClientGridCell, prefab, this, m_animals.Count, m_groupSize);
        }

        private class AnimatedHuntingBear : HuntingAnimal
        {
            private enum BearAnimType
            {
                Grizzle = 0,
                Breathe = 1,
                Eating = 2,
                /// <summary>
                /// Count equals the number of idle kinds and is never chosen by ChangeAnim.
                /// </summary>
                Count = 3
            }
            /// <summary>
            /// Clip lengths in seconds, read once in the constructor and used to time each idle.
            /// </summary>
            private readonly Dictionary<BearAnimType, float> m_animationLengths = new Dictionary<BearAnimType, float>();

            /// <summary>
            /// The display animation of an animal.
            /// </summary>
            private BearAnimType m_animType;

            public AnimatedHuntingBear(ClientGridCell cell, GameObject gameObject, ClientHuntingAnimalStructure structure, int animalIndex, int groupSize, HuntingAnimal previousState = null)
                : base(cell, gameObject, structure, animalIndex, groupSize, previousState)
            {
                // Expects the model's Animation component to hold clips named "grizzling",
                // "Breathe" and "EatingGrass".
                m_animationLengths.Add(BearAnimType.Grizzle, gameObject.transform.GetComponent<Animation>()["grizzling"].length);
                m_animationLengths.Add(BearAnimType.Breathe, gameObject.transform.GetComponent<Animation>()["Breathe"].length);
                m_animationLengths.Add(BearAnimType.Eating, gameObject.transform.GetComponent<Animation>()["EatingGrass"].length);

                // Initial animation playtime randomization
                gameObject.transform.GetComponent<Animation>()["grizzling"].time = gameObject.transform.GetComponent<Animation>()["grizzling"].length * Random.Range(0f, 1f);
                gameObject.transform.GetComponent<Animation>()["Breathe"].time = gameObject.transform.GetComponent<Animation>()["Breathe"].length * Random.Range(0f, 1f);
                gameObject.transform.GetComponent<Animation>()["EatingGrass"].time = gameObject.transform.GetComponent<Animation>()["EatingGrass"].length * Random.Range(0f, 1f);
            }

            /// <summary>
            /// Handles shift from one animation to another.
            /// </summary>
            protected override void ChangeAnim()
            {
                // Integer Random.Range excludes the upper bound, so values 0 to 2 map to Grizzle,
                // Breathe and Eating.
                m_animType = (BearAnimType)Random.Range(0, 3);
                switch (m_animType)
                {
                    case BearAnimType.Grizzle:
                        m_gameObject.transform.GetComponent<Animation>().CrossFade("grizzling");
                        m_gameObject.transform.GetComponent<Animation>()["grizzling"].wrapMode = WrapMode.Loop;
                        m_gameObject.transform.GetComponent<Animation>()["grizzling"].speed = 1;
                        // The idle lasts one full loop of the clip; after that, the base class may
                        // pick another.
                        m_targetIdleInterval = m_animationLengths[BearAnimType.Grizzle] * 1;
                        break;
                    case BearAnimType.Breathe:
                        m_gameObject.transform.GetComponent<Animation>().CrossFade("Breathe");
                        m_gameObject.transform.GetComponent<Animation>()["Breathe"].wrapMode = WrapMode.Loop;
                        m_gameObject.transform.GetComponent<Animation>()["Breathe"].speed = 1;
                        m_targetIdleInterval = m_animationLengths[BearAnimType.Breathe] * 1;
                        break;
                    case BearAnimType.Eating:
                        m_gameObject.transform.GetComponent<Animation>().CrossFade("EatingGrass");
                        m_gameObject.transform.GetComponent<Animation>()["EatingGrass"].wrapMode = WrapMode.Loop;
                        m_gameObject.transform.GetComponent<Animation>()["EatingGrass"].speed = 1;
                        m_targetIdleInterval = m_animationLengths[BearAnimType.Eating] * 1;
                        break;
                }
            }
        }
    }
}
