/*
 * Tracks a producer's rank, rank cap, produced resource and base acceleration cost, saved as four
 * words in that order. On load, setup values replace the saved cap, resource and cost. A saved
 * rank is rescaled when the cap has changed.
 */
using System;
using System.IO;
namespace KingdomsRealm
{
	public class ProducerState
	{
		public float Rank { get; set; }

		public float MaxRank { get; private set; }

		public ResourceType ProducedResource { get; private set; }

		public int BaseAccelerationCost { get; set; }

		public void Initialise(GridCell cell, TextReader textReader, ProducerSetup setup)
		{
			float savedRank = (textReader != null) ? float.Parse(ParsingHelpers.ReadWord(textReader)) : 0f;
			float savedMaxRank = (textReader != null) ? float.Parse(ParsingHelpers.ReadWord(textReader)) : 0f;
			// Without a reader, the resource stays at its current value.
			ResourceType resourceType = (textReader != null) ? ((ResourceType)Enum.Parse(typeof(ResourceType), ParsingHelpers.ReadWord(textReader))) : this.ProducedResource;
			int accelerationCost = (textReader != null) ? int.Parse(ParsingHelpers.ReadWord(textReader)) : 0;
			this.MaxRank = ((setup != null) ? setup.MaximumRank : savedMaxRank);
			// The saved rank is clamped to the current cap; any rescale works from the saved rank.
			this.Rank = Math.Min(savedRank, this.MaxRank);
			if (textReader != null && setup != null)
			{
				float maximumRank = setup.MaximumRank;
				// Only the integer parts of the caps are compared. Example: a saved rank of 3 out
				// of 4 with a new cap of 8 becomes (int)(3 / 4 * 8) = 6, and fractions are
				// truncated.
				if ((int)savedMaxRank != (int)maximumRank)
				{
					this.Rank = (int)(savedRank / savedMaxRank * maximumRank);
				}
			}
			this.ProducedResource = ((setup != null) ? setup.ProducedResource : resourceType);
			this.BaseAccelerationCost = ((setup != null) ? setup.CollectionAccelerationCost : accelerationCost);
		}

		public string Serialize(bool serverSave)
		{
			string arg = this.Rank + " " + this.MaxRank + " " + this.ProducedResource + " ";
			arg = arg + this.BaseAccelerationCost + " ";
			return arg;
		}
	}
}
