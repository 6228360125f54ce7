/*
 * Supplies the client-side animals for a hunting ground of wolves, on the same hooks as the boar
 * version. The group cap is four, and each animal is a clone of the first wolf model. The nested
 * animal type caches the lengths of two clips, "Breathe" and "EatingGrass", and starts both at
 * random points. On ChangeAnim it cross-fades to one of them at random and sets
 * m_targetIdleInterval to that clip's length.
 */
using System.Collections.Generic;
using UnityEngine;
namespace KingdomsClient {

	public class ClientHuntingWolvesStructure : ClientHuntingAnimalStructure
	{
		public ClientHuntingWolvesStructure(ClientRealmState realmState, ClientGridCell cell)
			: base(realmState, cell)
		{
		}

		protected override int MaxGroupSize
		{
			// Upper bound on the wolf group, applied by the base class.
			get { return 4; }
		}

		protected override HuntingAnimal CreateAnimal()
		{
			// Only WolfModels[0] is used; the cast turns the Object returned by Instantiate into a
			// GameObject.
			var animal = (GameObject)Object.Instantiate(ClientRealm.HuntingSettings.WolfModels[0]);
			return new AnimatedHuntingWolf(ClientGridCell, animal, this, m_animals.Count, m_groupSize);
		}

		private class AnimatedHuntingWolf : HuntingAnimal
		{
			/// <summary>
			/// Count is never chosen, because ChangeAnim draws from Random.Range(0, 2).
			/// </summary>
			private enum WolfAnimType
			{
				Breathe,
				Eating,
				Count
			}

			private readonly Dictionary<WolfAnimType, float> m_animationLengths = new Dictionary<WolfAnimType, float>();
			private WolfAnimType m_animType;

			public AnimatedHuntingWolf(ClientGridCell cell, GameObject gameObject, ClientHuntingAnimalStructure structure, int animalIndex, int groupSize, HuntingAnimal previousState = null)
				: base(cell, gameObject, structure, animalIndex, groupSize, previousState)
			{
				// The model must carry "EatingGrass" and "Breathe" clips for these lookups to
				// work.
				m_animationLengths.Add(WolfAnimType.Eating, gameObject.transform.GetComponent<Animation>()["EatingGrass"].length);
				m_animationLengths.Add(WolfAnimType.Breathe, gameObject.transform.GetComponent<Animation>()["Breathe"].length);
				// Random start offsets keep wolves created together out of step.
				gameObject.transform.GetComponent<Animation>()["EatingGrass"].time = gameObject.transform.GetComponent<Animation>()["EatingGrass"].length * Random.Range(0f, 1f);
				gameObject.transform.GetComponent<Animation>()["Breathe"].time = gameObject.transform.GetComponent<Animation>()["Breathe"].length * Random.Range(0f, 1f);
			}

			protected override void ChangeAnim()
			{
				// Integer Range excludes 2, so this yields Breathe (0) or Eating (1) with equal
				// chance.
				m_animType = (WolfAnimType)Random.Range(0, 2);
				switch (m_animType)
				{
					case WolfAnimType.Breathe:
						m_gameObject.transform.GetComponent<Animation>().CrossFade("Breathe");
						m_gameObject.transform.GetComponent<Animation>()["Breathe"].wrapMode = WrapMode.Once;
						m_gameObject.transform.GetComponent<Animation>()["Breathe"].speed = 1.0f;
						// The idle interval is one play of the clip, matching WrapMode.Once.
						m_targetIdleInterval = m_animationLengths[WolfAnimType.Breathe] * 1.0f;
						break;
					case WolfAnimType.Eating:
						m_gameObject.transform.GetComponent<Animation>().CrossFade("EatingGrass");
						m_gameObject.transform.GetComponent<Animation>()["EatingGrass"].wrapMode = WrapMode.Once;
						m_gameObject.transform.GetComponent<Animation>()["EatingGrass"].speed = 1.0f;
						m_targetIdleInterval = m_animationLengths[WolfAnimType.Eating] * 1.0f;
						break;
				}
			}
		}
	}
}
