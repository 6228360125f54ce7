/*
 * Supplies the client-side animals for a hunting ground of boars, by overriding the hooks of
 * ClientHuntingAnimalStructure and HuntingAnimal. The structure sets a group cap of twelve.
 * CreateAnimal clones the first boar model from the hunting settings and wraps it in a nested
 * animal type. That wrapper caches the lengths of three idle clips and starts each clip at a
 * random point. Each ChangeAnim call cross-fades to one clip chosen at random and sets
 * m_targetIdleInterval to that clip's length.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
	public class ClientHuntingBoarsStructure : ClientHuntingAnimalStructure
	{
		public ClientHuntingBoarsStructure(ClientRealmState realmState, ClientGridCell cell)
			: base(realmState, cell)
		{
		}

		protected override int MaxGroupSize
		{
			// Upper bound on the boar group; how the base class applies it is decided there.
			get { return 12; }
		}

		protected override HuntingAnimal CreateAnimal()
		{
			// Only the first entry of BoarModels is ever used, so every boar shares one model; the
			// cast is needed because Instantiate returns a plain Object.
			var animal = (GameObject)Object.Instantiate(ClientRealm.HuntingSettings.BoarModels[0]);
			// m_animals.Count at call time becomes the new animal's index, e.g. with three boars
			// already held the next one gets index 3.
			return new AnimatedHuntingBoar(ClientGridCell, animal, this, m_animals.Count, m_groupSize);
		}

		private class AnimatedHuntingBoar : HuntingAnimal
		{
			/// <summary>
			/// Count is never picked by ChangeAnim, because Random.Range(0, 3) on ints excludes 3.
			/// </summary>
			private enum BoarAnimType
			{
				Bleat,
				Breathe,
				Eating,
				Count
			}

			/// <summary>
			/// Filled once in the constructor and read by ChangeAnim; each enum value used there
			/// must have an entry, or the lookup throws KeyNotFoundException.
			/// </summary>
			private readonly Dictionary<BoarAnimType, float> m_animationLengths = new Dictionary<BoarAnimType, float>();
			private BoarAnimType m_animType;

			public AnimatedHuntingBoar(ClientGridCell cell, GameObject gameObject, ClientHuntingAnimalStructure structure, int animalIndex, int groupSize, HuntingAnimal previousState = null)
				: base(cell, gameObject, structure, animalIndex, groupSize, previousState)
			{
				// The clip names "Bleat", "Breathe" and "EatingGrass" must exist on the model's
				// Animation component; a missing name gives a null state here.
				m_animationLengths.Add(BoarAnimType.Bleat, gameObject.transform.GetComponent<Animation>()["Bleat"].length);
				m_animationLengths.Add(BoarAnimType.Breathe, gameObject.transform.GetComponent<Animation>()["Breathe"].length);
				m_animationLengths.Add(BoarAnimType.Eating, gameObject.transform.GetComponent<Animation>()["EatingGrass"].length);
				// A random start point between 0 and the clip length keeps boars cloned together
				// from playing in step.
				gameObject.transform.GetComponent<Animation>()["Bleat"].time = gameObject.transform.GetComponent<Animation>()["Bleat"].length * Random.Range(0f, 1f);
				gameObject.transform.GetComponent<Animation>()["Breathe"].time = gameObject.transform.GetComponent<Animation>()["Breathe"].length * Random.Range(0f, 1f);
				gameObject.transform.GetComponent<Animation>()["EatingGrass"].time = gameObject.transform.GetComponent<Animation>()["EatingGrass"].length * Random.Range(0f, 1f);
			}

			protected override void ChangeAnim()
			{
				// Picks 0, 1 or 2 with equal chance, which map to Bleat, Breathe and Eating.
				m_animType = (BoarAnimType)Random.Range(0, 3);
				switch (m_animType)
				{
					case BoarAnimType.Bleat:
						m_gameObject.transform.GetComponent<Animation>().CrossFade("Bleat");
						// WrapMode.Once plays the clip a single time at normal speed.
						m_gameObject.transform.GetComponent<Animation>()["Bleat"].wrapMode = WrapMode.Once;
						m_gameObject.transform.GetComponent<Animation>()["Bleat"].speed = 1.0f;
						// The idle interval equals one play of the clip, e.g. a 2.5 s bleat gives
						// 2.5.
						m_targetIdleInterval = m_animationLengths[BoarAnimType.Bleat] * 1.0f;
						break;
					case BoarAnimType.Breathe:
						m_gameObject.transform.GetComponent<Animation>().CrossFade("Breathe");
						m_gameObject.transform.GetComponent<Animation>()["Breathe"].wrapMode = WrapMode.Once;
						m_gameObject.transform.GetComponent<Animation>()["Breathe"].speed = 1.0f;
						m_targetIdleInterval = m_animationLengths[BoarAnimType.Breathe] * 1.0f;
						break;
					case BoarAnimType.Eating:
						m_gameObject.transform.GetComponent<Animation>().CrossFade("EatingGrass");
						m_gameObject.transform.GetComponent<Animation>()["EatingGrass"].wrapMode = WrapMode.Once;
						m_gameObject.transform.GetComponent<Animation>()["EatingGrass"].speed = 1.0f;
						m_targetIdleInterval = m_animationLengths[BoarAnimType.Eating] * 1.0f;
						break;
				}
			}
		}
	}
}
